using System.Net;
using System.Net.Http.Json;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface;
using BelsaNia.Interfaces.SystemInfo;
using IxdeTro.Interface.Base;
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
using TA.Services.Interfaces.Http;
using TA.SW.Controllers.DI;
using TA.SW.Services;

namespace AgentSoftware.Tests;

/// <summary>The software controllers as the agent serves them: an application part of a loopback Kestrel host.</summary>
[Collection("crypto provider stand-in")]
public sealed class SwControllersTests : IAsyncLifetime
{
    // The token driver check has no implementation yet; the routes used here do not reach it.
    private sealed class NoTokenDriverCheck : ITokenDriverService
    {
        public bool ValidateTokenDriver(CryptoProviderType cryptoProvider) => throw new NotSupportedException();
    }

    private readonly DirectoryInfo _home = Directory.CreateTempSubdirectory("sw-tests");
    private readonly TestAgent _agent = new();
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        CryptoProviderStandIn.Install(_home.FullName);
        IxdeTroFactory.Initialize();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // What the host gives the software module from other groups, then the module as the host adds it.
        builder.Services.AddSingleton<IIxdeTro>(IxdeTroFactory.Create(new SwCryptoServiceTests.Settings())).AddTxSystemData()
            .AddSingleton<IFileSystemAssistant, FileSystemAssistant>()
            .AddSingleton<ITokenDriverService, NoTokenDriverCheck>()
            .AddSingleton<IHttpClientCreator, PlainHttpClientCreator>()
            .AddSingleton<ICommonInfo>(_agent).AddSingleton<IAgentVersionInfo>(_agent);
        builder.Services.AddSwServices().AddLinuxSwServices();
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
        _agent.Dispose();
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

    [Fact]
    public async Task Crypto_provider_info_answers_the_installed_version_without_an_active_licence()
    {
        var csp = _app.Services.GetRequiredService<IIxdeTro>().GetCspVersion(CspType.CryptoPro);

        var info = await _client.GetFromJsonAsync<CryptoProviderInfo>("api/v1/system/software/cryptoprovider/info");

        Assert.Equal((csp.MajorVer.ToString(), csp.MinorVer.ToString(), csp.BuildVer.ToString()), (info!.Major, info.Minor, info.Build));
        Assert.False(info.IsActive);
    }

    [Fact]
    public async Task Install_over_an_installed_provider_is_refused_with_its_version()
    {
        using var response = await _client.PostAsJsonAsync("api/v1/system/software/cryptoprovider/install",
            new CryptoProviderSetupDescription { CryptoProviderType = CryptoProviderType.CryptoPro, SetupUrl = "http://127.0.0.1:9/cp.msi" });

        Assert.Equal(HttpStatusCode.Conflict, response.StatusCode);
        Assert.Equal(CryptoProviderType.CryptoPro, (await response.Content.ReadFromJsonAsync<CryptoProviderVersionInfo>())!.Type);
    }

    [Fact]
    public async Task Licence_routes_answer_their_documented_errors_and_activation_is_refused()
    {
        using var license = await _client.GetAsync("api/v1/system/software/cryptoprovider/license");
        using var level = await _client.GetAsync("api/v1/system/software/cryptoprovider/LicenseErrorLevel");
        using var activate = await _client.PostAsJsonAsync("api/v1/system/software/cryptoprovider/activateCSP",
            new CryptoProviderActivateInfo { Serial = "40400-00000-11111-22222-33333" });

        // The licence key cannot be read (403); the licence tool of the provider is not installed here (409).
        Assert.Equal(HttpStatusCode.Forbidden, license.StatusCode);
        Assert.NotEmpty((await license.Content.ReadFromJsonAsync<ErrorDescription>())!.Message);
        Assert.Equal(HttpStatusCode.Conflict, level.StatusCode);
        Assert.Contains("не найден", (await level.Content.ReadFromJsonAsync<ErrorDescription>())!.Message);
        Assert.Equal(HttpStatusCode.InternalServerError, activate.StatusCode);
    }
}
