using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TA.DB;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;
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

/// <summary>Proxy settings kept in the agent's SQLite database and checked through a loopback HTTP proxy.</summary>
public sealed class SwProxyServiceTests : IAsyncLifetime
{
    private sealed class CollectorSettings : ITxCollectorDesktopSettings
    {
        public string ApiBaseAddress => "http://collect.example";
        public IProxySettings ProxySettings => null;
    }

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
        }).Build();
        var services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(config)
            .AddSingleton<IOSIntegrationConfig, OSIntegrationConfig>()
            .AddSingleton<IUpdaterConfig>(new UpdaterConfig(config, _agent))
            .AddSingleton<ITxCollectorDesktopSettings, CollectorSettings>();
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

    private ProxySettings Http(int port, AuthData? auth = null) =>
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
            service.CheckConnection(Http(_proxyPort, new AuthData { Login = "u", Password = "p" }), CancellationToken.None));
        Assert.Empty(_proxied);
        await Assert.ThrowsAsync<BadProxySettingsException>(() => service.CheckConnection(Http(closedPort), CancellationToken.None));
        _proxyAnswer = 407;
        await Assert.ThrowsAsync<ProxyAuthenticationRequiredException>(() => service.CheckConnection(Http(_proxyPort), CancellationToken.None));
    }
}
