/*
 * Downloads a file over HTTP into a local path: the URL and the path must not be blank, the URL
 * must start with a fixed download prefix, and only a success response is streamed to disk. One
 * HTTP client is built through the creator on the first download and reused by every later call.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using TA.SW.Abstractions.Exceptions;
using TA.SW.Abstractions.Services.Common;

using static TA.Constants.Global;

namespace TA.SW.Services.Impls.Common
{

    /// <summary>
    /// Служба для загрузки файлов из интернета
    /// </summary>
    public class FileDownloader : IFileDownloader
    {
        private readonly Lazy<HttpClient> _httpClient;

        public FileDownloader(IHttpClientCreator httpClientCreator)
        {
            // The creator is not called here; the client is built on the first access to Value and
            // then shared by all later downloads.
            _httpClient = new Lazy<HttpClient>(() => httpClientCreator.Create(HttpClientType.File));
        }

        /// <inheritdoc/>
        public async Task Download(string url, string destPath)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("URL не должен быть пустым или равным null", nameof(url));
            }

            if (string.IsNullOrWhiteSpace(destPath))
            {
                throw new ArgumentException("Путь назначения загрузки не должен быть пустым или равным null", nameof(destPath));
            }

            // Only the URL is lowercased before the prefix comparison; a URL without the prefix
            // fails here, before any request is sent.
            if (!url.ToLower().StartsWith(ValidJalmevoDownloadUri))
            {
                throw new InvalidJalmevoUriException();
            }

            using var response = await _httpClient.Value.GetAsync(url);

            if (!response.IsSuccessStatusCode)
            {
                throw new StatusedHttpRequestException(response.ReasonPhrase, response.StatusCode);
            }

            // The file is opened only after a success status, so a failed response leaves an
            // existing file untouched; FileMode.Create truncates an existing file.
            var fs = new FileStream(destPath, FileMode.Create);
            await using (fs)
            {
                await response.Content.CopyToAsync(fs);
            }
        }
    }
}
