using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TA.DB;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;
using IIxdeTro = IxdeTro.Interface.Base.IIxdeTro;
using Telbenix.SystemData;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services;
using TA.SW.Abstractions.Exceptions.AutoSign;
using TA.SW.Abstractions.Models.AutoSign.Input;
using TA.SW.Abstractions.Models.Base;
using TA.SW.Abstractions.Services.AutoSign;
using Keys = TA.Constants.TempDataStorage.Keys;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.Services.Interfaces.Support;
using TA.Services.ServiceProviderAdapter;
using TA.Services.Support;
using Helpers.FileSystem;
using Helpers.Interfaces;
using TA.OS.AutoImport;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.SW.Abstractions.Exceptions.AutoImport;
using TA.SW.Abstractions.Models.AutoImport;
using AuthData = TA.SW.Abstractions.Models.AutoImport.AuthData;
using ProxyAuthData = TA.SW.Abstractions.Models.Proxy.AuthData;
using TA.SW.Abstractions.Services.AutoImport;
using AutoImportOrgData = TA.OS.AutoImport.Abstractions.Models.DB.OrgData;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.OS.Configs;
using TA.SW.Abstractions.Exceptions.Proxy;
using TA.SW.Abstractions.Models.Proxy;
using TA.SW.Abstractions.Services.Proxy;
using TA.SW.Services;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;
using Updater;
using Updater.Interfaces;

namespace AgentSoftware.Tests;

/// <summary>
/// The services over the agent's SQLite database: proxy settings checked through a loopback HTTP proxy,
/// auto-sign and auto-import settings of organisations.
/// </summary>
[Collection("crypto provider stand-in")]
public sealed class SwDbServicesTests : IAsyncLifetime
{
    private sealed class CollectorSettings : ITxCollectorDesktopSettings
    {
        public string ApiBaseAddress => "http://collect.example";
        public IProxySettings ProxySettings => null;
    }

    // Records the organisations whose auto-signing is started.
    private sealed class AutoSign : IAutoSign
    {
        public readonly List<(Guid OrgId, string Token)> Started = new();
        public Task Start(CancellationToken cancellationToken) => Task.CompletedTask;
        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings, string token) => Started.Add((autoSignSettings.OrgId, token));
        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings) => Started.Add((autoSignSettings.OrgId, null!));
        public void StartAutoSignForOrg(OrgData orgData) => throw new NotSupportedException();
        public Task StopAutoSignForOrg(Guid orgId) => Task.CompletedTask;
        public Task StopAutoSignIfExist(Guid orgId) => Task.CompletedTask;
    }

    // Records the organisations whose auto-import is started.
    private sealed class AutoImport : IAutoImport
    {
        public readonly List<AutoImportOrgData> Started = new();
        public bool IsAutoImportActive => true;
        public void StartAllAutoImportForNormalOrg() { }
        public StartAutoImportResult StartAutoImport(AutoImportOrgData orgData) { Started.Add(orgData); return StartAutoImportResult.Success; }
        public void StopAllAutoImport() { }
        public void StopAutoImport(Guid orgId) { }
        public void StopAutoImportForever(Guid orgId, AutoImportProblem problem) { }
    }

    private readonly AutoSign _autoSign = new();
    private readonly AutoImport _autoImport = new();
    private readonly TestAgent _agent = new();
    private readonly List<string> _proxied = new();
    private int _proxyAnswer = 200;
    private WebApplication _proxy = null!;
    private int _proxyPort;
    private ServiceProvider _provider = null!;
    private string _dbPath = null!;

    public async Task InitializeAsync()
    {
        // An HTTP proxy gets the absolute address of each request; it records host and path.
        (_proxy, var address) = await LoopbackServer.Start(context =>
        {
            lock (_proxied) _proxied.Add(context.Request.Host + context.Request.Path);
            context.Response.StatusCode = _proxyAnswer;
            return Task.CompletedTask;
        });
        _proxyPort = address.Port;
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["OSIntegrationConfig:OSEndPointInfo:IntegrationApiAddress"] = "http://os.example",
            ["SwConfiguration:InstallationServiceUrlBackend"] = "http://install.example",
            ["SwConfiguration:PingUrlPath"] = "/ping",
            ["Updater:UpdateServerAddress"] = "http://update.example/update/",
            ["SwConfiguration:InstallationServiceUrl"] = "http://127.0.0.1:5000/setup",
        }).Build();
        var services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(config)
            .AddSingleton<IOSIntegrationConfig, OSIntegrationConfig>()
            .AddSingleton<IUpdaterConfig>(new UpdaterConfig(config, _agent))
            .AddSingleton<ITxCollectorDesktopSettings, CollectorSettings>()
            // The auto-sign test signature (the crypto library) is not reached here.
            .AddSingleton<IAutoSign>(_autoSign).AddSingleton<IAutoImport>(_autoImport)
            .AddSingleton<IServiceProviderAdapter, ServiceProviderAdapter>().AddScoped<ITempDataStorageAdapter, TempDataStorageAdapter>()
            .AddSingleton<IDirectoryPreparer, DirectoryPreparer>().AddSingleton<IFileSystemAssistant, FileSystemAssistant>().AddSingleton<IIxdeTro>(_ => null!).AddTxSystemData();
        _dbPath = services.AddSqliteContext($"sw-{Guid.NewGuid():N}.db");
        services.AddSqliteRepositories().AddSwServices().AddLinuxSwServices();
        _provider = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await _proxy.DisposeAsync();
        await _provider.DisposeAsync();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
        _agent.Dispose();
    }

    private ProxySettings Http(int port, ProxyAuthData? auth = null) =>
        new() { ConnectionProtocolType = ConnectionProtocolType.Http, Address = "127.0.0.1", Port = port, AuthData = auth };

    private T InScope<T>(Func<IServiceProvider, T> action)
    {
        using var scope = _provider.CreateScope();
        return action(scope.ServiceProvider);
    }

    [Fact]
    public async Task Settings_are_saved_as_one_record_and_the_check_reaches_every_server_through_the_proxy()
    {
        InScope(sp => { sp.GetRequiredService<IProxyService>().AddOrUpdateProxySettings(Http(1)); return 0; });
        InScope(sp => { sp.GetRequiredService<IProxyService>().AddOrUpdateProxySettings(Http(_proxyPort)); return 0; });
        var saved = InScope(sp => sp.GetRequiredService<IProxyService>().GetProxySettings());

        await InScope(sp => sp.GetRequiredService<IProxyService>().CheckConnection(saved, CancellationToken.None));

        Assert.Equal(1, InScope(sp => sp.GetRequiredService<IRepository<ProxyParams>>().All().Count()));
        Assert.Equal(["os.example/api/v1/monitor/ping", "install.example/ping", "update.example/update/version.json",
            "collect.example/api/v1/ping"], _proxied);
        Assert.True(InScope(sp => sp.GetRequiredService<IProxyService>().DeleteProxySettings()));
        Assert.Null(InScope(sp => sp.GetRequiredService<IProxyService>().GetProxySettings()));
    }

    [Fact]
    public async Task Check_tells_bad_settings_from_a_proxy_that_wants_authentication()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var service = _provider.CreateScope().ServiceProvider.GetRequiredService<IProxyService>();

        // Credentials on an HTTP proxy are refused before any request; a proxy nobody listens on is a bad setting.
        await Assert.ThrowsAsync<BadProxySettingsException>(() =>
            service.CheckConnection(Http(_proxyPort, new ProxyAuthData { Login = "u", Password = "p" }), CancellationToken.None));
        Assert.Empty(_proxied);
        await Assert.ThrowsAsync<BadProxySettingsException>(() => service.CheckConnection(Http(closedPort), CancellationToken.None));
        _proxyAnswer = 407;
        await Assert.ThrowsAsync<ProxyAuthenticationRequiredException>(() => service.CheckConnection(Http(_proxyPort), CancellationToken.None));
    }

    private static AutoSignSettingsDto Org(string inn, DateTime certExpDate) => new()
    {
        OrgAuthData = new OrgAuthData { AbonentId = Guid.NewGuid(), Name = "Romashka", Inn = inn, AccessToken = "token-" + inn },
        FpCertDataBase = new FpCertDataBase { CertThumbprint = "AB12" + inn, CertExpDate = certExpDate, CompanyInn = inn,
            CompanyName = "OOO Romashka", OwnerSurName = "Ivanov", OwnerGivenName = "Ivan", CertBody = "MII=" }
    };

    [Fact]
    public void Auto_sign_settings_are_stored_found_by_search_and_started_with_the_token()
    {
        var added = InScope(sp => sp.GetRequiredService<IAutoSignService>().AddNewSettings(Org("7701", DateTime.Now.AddYears(1))));

        var found = InScope(sp => sp.GetRequiredService<IAutoSignService>().GetAllOrgs("romashka").ToList());

        Assert.Equal(added.OrgId, Assert.Single(found).OrgId);
        Assert.Equal(("7701", "ab127701", true), (found[0].OrgData.Inn, found[0].FpCertData.CertThumbprint, found[0].IsEnabled));
        Assert.Equal([(added.OrgId, "token-7701")], _autoSign.Started);
    }

    [Fact]
    public void Auto_sign_refuses_an_expired_certificate_and_a_second_setting_for_the_same_org_and_certificate()
    {
        var org = Org("7702", DateTime.Now.AddYears(1));
        InScope(sp => sp.GetRequiredService<IAutoSignService>().AddNewSettings(org));

        Assert.Throws<WrongOrgParametersException>(() =>
            InScope(sp => sp.GetRequiredService<IAutoSignService>().AddNewSettings(Org("7703", DateTime.Now.AddDays(-1)))));
        Assert.Throws<OrgAlreadyExistException>(() => InScope(sp => sp.GetRequiredService<IAutoSignService>().AddNewSettings(org)));
        Assert.Single(InScope(sp => sp.GetRequiredService<IAutoSignService>().GetAllOrgs("").ToList()));
    }

    [Fact]
    public void Auto_import_org_is_stored_with_its_folder_started_and_its_folder_is_refused_to_another_org()
    {
        var folder = Path.Combine(_agent.HomeFolder, "import", "7701");
        var authData = new AuthData { AbonentId = Guid.NewGuid(), Name = "Romashka", Inn = "7701", AccessToken = "a",
            RefreshToken = "r", AccessTokenExpTime = DateTime.Now.AddHours(1), RefreshTokenExpTime = DateTime.Now.AddDays(1) };

        var added = InScope(sp => sp.GetRequiredService<IAutoImportService>().AddOrg(new InputOrg { OrgAuthData = authData, DirectoryPath = folder }));

        Assert.True(Directory.Exists(folder));
        Assert.Equal((added.OrgId, folder), (Assert.Single(_autoImport.Started).OrgId, _autoImport.Started[0].PathToFolder));
        var found = Assert.Single(InScope(sp => sp.GetRequiredService<IAutoImportService>().GetAllOrgs("romashka").ToList()));
        Assert.Equal(("7701", false, true), (found.SavedOrg.Inn, found.IsExpired, found.IsEnabled));
        Assert.True(InScope(sp => sp.GetRequiredService<IAutoImportService>().CheckOrgExist(authData.AbonentId)).Exist);
        Assert.Throws<DirectoryAlreadyInUseException>(() => InScope(sp => sp.GetRequiredService<IAutoImportService>().CheckDirectory(folder)));
        Assert.Throws<BadDirectoryException>(() => InScope(sp => sp.GetRequiredService<IAutoImportService>()
            .AddOrg(new InputOrg { OrgAuthData = authData, DirectoryPath = folder })));
    }

    [Fact]
    public async Task After_start_the_saved_page_opens_once_and_not_again_without_a_system_restart()
    {
        using var opener = new FakeOpener();
        InScope(sp => { sp.GetRequiredService<ITempDataStorageAdapter>().AppendNewOneTimeAccessData(Keys.AfterStartMnArguments, "/install?step=2"); return 0; });

        _provider.AfterStartAction()();
        InScope(sp => { sp.GetRequiredService<ITempDataStorageAdapter>().AppendNewOneTimeAccessData(Keys.AfterStartMnArguments, "/install?step=3"); return 0; });
        _provider.AfterStartAction()();

        Assert.Equal(["http://127.0.0.1:5000/setup/install?step=2"], await opener.Opened(2));
        Assert.True(InScope(sp => sp.GetRequiredService<ITempDataStorageAdapter>().CheckKeyExist(Keys.LastAgentStartup)));
    }
}
