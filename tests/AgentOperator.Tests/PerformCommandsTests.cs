using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.OperatorApi;
using TA.DB;
using TA.OS;
using TA.OS.Abstractions.Exceptions;
using TA.OS.PerformCommands;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Proxy;
using TA.Services.Proxy;

namespace AgentOperator.Tests;

public sealed class PerformCommandsTests : IAsyncLifetime
{
    private readonly Guid _abonentId = Guid.NewGuid();
    private OperatorApiHost _api;
    private ServiceProvider _provider;
    private string _dbPath;

    public async Task InitializeAsync()
    {
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            _api = await OperatorApiHost.StartAsync(((IPEndPoint)listener.LocalEndpoint).Port is var port && Stop(listener) ? port : 0);
        }

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["OSIntegrationConfig:OSEndPointInfo:IntegrationApiAddress"] = _api.Address
        }).Build());
        _dbPath = services.AddSqliteContext($"operator-{Guid.NewGuid():N}.db");
        services.AddSqliteRepositories();
        services.AddSingleton<IInitialProxy, InitialProxy>();
        services.AddSingleton<IHttpClientCreator, HttpClientCreator>();
        Telbenix.Optimization.Infrastructure.Deploy(services);
        OSIntegrationInfrastructure.Deploy(services);
        PerformCommandsInfrastructure.Deploy(services);
        _provider = services.BuildServiceProvider();
    }

    private static bool Stop(TcpListener listener)
    {
        listener.Stop();
        return true;
    }

    public async Task DisposeAsync()
    {
        await _provider.DisposeAsync();
        await _api.DisposeAsync();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    /// <summary>The first token is stale; a refreshed one is a session the stand-in issued.</summary>
    private sealed class Args(OperatorApiHost api, Guid abonentId, bool refreshGivesGoodToken) : IPerformCommandsArgs
    {
        public List<bool> TokenRequests { get; } = new();
        public Guid OsAbonentId => abonentId;
        public Guid OrgId { get; } = Guid.NewGuid();
        public CancellationToken CancellationToken => CancellationToken.None;

        public Task<string> GetToken(bool refreshRequired)
        {
            TokenRequests.Add(refreshRequired);
            if (!refreshRequired || !refreshGivesGoodToken)
            {
                return Task.FromResult("stale");
            }

            api.Sessions["fresh"] = (abonentId, DateTime.UtcNow.AddMinutes(5));
            return Task.FromResult("fresh");
        }
    }

    [Fact]
    public async Task A_401_is_retried_once_with_a_refreshed_token()
    {
        var chain = Guid.NewGuid();
        _api.PendingPackageChains.Enqueue(chain);
        var args = new Args(_api, _abonentId, refreshGivesGoodToken: true);
        using var scope = _provider.CreateScope();

        var chains = await scope.ServiceProvider.GetRequiredService<IRequestClient>().GetPendingPackageChains(args);

        Assert.Equal(new[] { chain }, chains.PackageChainIds);
        Assert.Equal(new[] { false, true }, args.TokenRequests);
    }

    [Fact]
    public async Task A_second_401_after_the_refresh_is_an_auth_error()
    {
        var args = new Args(_api, _abonentId, refreshGivesGoodToken: false);
        using var scope = _provider.CreateScope();

        await Assert.ThrowsAsync<OSAuthException>(() =>
            scope.ServiceProvider.GetRequiredService<IRequestClient>().GetPendingPackageChains(args));
        Assert.Equal(new[] { false, true }, args.TokenRequests);
    }

    [Fact]
    public async Task A_401_with_api_code_1150_is_tariff_expired_without_retry()
    {
        _api.TariffExpiredAbonents[_abonentId] = true;
        _api.Sessions["current"] = (_abonentId, DateTime.UtcNow.AddMinutes(5));
        var args = new CurrentTokenArgs(_abonentId);
        using var scope = _provider.CreateScope();

        await Assert.ThrowsAsync<TariffExpiredException>(() =>
            scope.ServiceProvider.GetRequiredService<IRequestClient>().GetPendingPackageChains(args));
        Assert.Single(_api.Requests);
    }

    private sealed class CurrentTokenArgs(Guid abonentId) : IPerformCommandsArgs
    {
        public Guid OsAbonentId => abonentId;
        public Guid OrgId { get; } = Guid.NewGuid();
        public CancellationToken CancellationToken => CancellationToken.None;
        public Task<string> GetToken(bool refreshRequired) => Task.FromResult("current");
    }
}
