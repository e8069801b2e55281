using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TA.Services.Interfaces.Http;
using Updater.Interfaces;

namespace Updater
{
    /// <summary>
    /// The update server over HTTP: GET status, version and package under its base address.
    /// </summary>
    public class HttpTransport : ITransport
    {
        private readonly IHttpClientCreator _httpClientCreator;
        private readonly IUpdaterConfig _config;

        public HttpTransport(IHttpClientCreator httpClientCreator, IUpdaterConfig config)
        {
            _httpClientCreator = httpClientCreator;
            _config = config;
        }

        public async Task<bool> CheckServerIsEnabled()
        {
            using var client = CreateClient();
            using var res = await client.GetAsync("status");
            return res.IsSuccessStatusCode;
        }

        public async Task<string> GetVersionAsync()
        {
            using var client = CreateClient();
            return (await client.GetStringAsync("version")).Trim();
        }

        public async Task<Stream> GetPackageAsync()
        {
            using var client = CreateClient();
            return new MemoryStream(await client.GetByteArrayAsync("package"));
        }

        private HttpClient CreateClient()
        {
            var client = _httpClientCreator.Create();
            client.BaseAddress = new Uri(_config.UpdateServerAddress.TrimEnd('/') + "/");
            return client;
        }
    }
}
