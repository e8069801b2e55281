using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Support;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Telbenix.SystemData;
using TA.Api.Abstractions.Models;
using Helpers.FileSystem;
using Helpers.Interfaces;
using IxdeTro.Interface.Enums;
using TA.Domain.Enums.Crypto;
using TA.Services.Interfaces.TokenOperations;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Services.Common;
using TA.SW.Abstractions.Services.Software.Crypto;
using TA.SW.Controllers.DI;
using TA.SW.Services.Impls.Common;
using TA.SW.Services.Impls.Software.Crypto;

namespace AgentSoftware.Tests;

/// <summary>The software controllers as the agent serves them: an application part of a loopback Kestrel host.</summary>
[Collection("crypto provider stand-in")]
public sealed class SwControllersTests : IAsyncLifetime
{
    private sealed class Settings : ICrossCryptoSettings
    {
        public string TspServerAddress => "http://127.0.0.1:9/tsp";
        public StoreLocation? StoreLocationDefault => StoreLocation.CurrentUser;
        public int? MaxFileSizeInMemory => 1 << 20;
        public string TempFilePath => Path.GetTempPath();
        public bool? DisableCheckPrivateKeyDateValidity => true;
        public IProxySettings ProxySettings => null;
    }

    // The token driver check has no implementation yet; the routes used here do not reach it.
    private sealed class NoTokenDriverCheck : ITokenDriverService
    {
        public bool ValidateTokenDriver(CryptoProviderType cryptoProvider) => throw new NotSupportedException();
    }

    private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("sw-tests");
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        CryptoProviderStandIn.Install(_home.FullName);
        IxdeTroFactory.Initialize();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSingleton<IIxdeTro>(IxdeTroFactory.Create(new Settings())).AddTxSystemData()
            .AddSingleton<IFileSystemAssistant, FileSystemAssistant>()
            .AddSingleton<IFileDownloader>(new FileDownloader(null!))
            .AddSingleton<ITokenDriverService, NoTokenDriverCheck>()
            .AddScoped<ICryptoService, LinuxCryptoService>();
        builder.Services.AddApiVersioning().AddMvc();
        builder.Services.AddSwControllers();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _client = new HttpClient { BaseAddress = new Uri(address) };
    }

    public async Task DisposeAsync()
    {
        _client.Dispose();
        await _app.DisposeAsync();
        IxdeTroFactory.DeInitialize();
        _home.Delete(true);
    }

    [Fact]
    public async Task Rutoken_version_answers_an_error_description_off_Windows()
    {
        using var response = await _client.GetAsync("api/v1/system/software/driver/rutoken/version");

        Assert.Equal(HttpStatusCode.NotImplemented, response.StatusCode);
        var error = await response.Content.ReadFromJsonAsync<ErrorDescription>();
        Assert.Contains("not supported", error!.Message);
    }

    [Fact]
    public async Task Crypto_provider_version_answers_the_installed_version()
    {
        var csp = _app.Services.GetRequiredService<IIxdeTro>().GetCspVersion(CspType.CryptoPro);

        var info = await _client.GetFromJsonAsync<CryptoProviderVersionInfo>("api/v1/system/software/cryptoprovider/version");

        Assert.Equal(CryptoProviderType.CryptoPro, info!.Type);
        Assert.Equal($"{csp.MajorVer}.{csp.MinorVer}.{csp.BuildVer}", info.Version);
    }
}
