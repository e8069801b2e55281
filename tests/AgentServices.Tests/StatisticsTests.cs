using Helpers.SystemInfo;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using StatInfo.Di;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Variables;
using StatSender;
using StatSender.Interfaces;
using Stubs.StatisticsServer;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Proxy;
using TA.Services.Proxy;

namespace AgentServices.Tests;

/// <summary>Shares statinfo.json beside the program, so its tests run one after another.</summary>
public class StatisticsTests
{
    /// <summary>The first calls are recorded before the worker starts, so its first send finds them however slow the machine.</summary>
    private static async Task<(ServiceProvider, IHostedService)> StartWorker(Dictionary<string, string?> settings, Action<IStatisticsCollector> firstCalls)
    {
        File.Delete(CommonVariables.StatInfoPath);
        settings["TaBackgroundService:UseDelay"] = "false";
        var provider = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build())
            .AddSingleton<IInitialProxy, FakeInitialProxy>()
            .AddSingleton<IHttpClientCreator, HttpClientCreator>()
            .AddSingleton<Telbenix.SystemData.Abstractions.IDataCollector, FakeSystemData>()
            .AddSingleton<Telbenix.SystemData.Abstractions.CryptoAdapter.ICryptoProInfoAdapter, FakeCryptoPro>()
            .AddSingleton<BelsaNia.Interfaces.SystemInfo.ICommonInfo>(new FakeCommonInfo("3.2.7.1"))
            .AddSingleton<FakeAgentRecords>()
            .AddSingleton<TA.SW.Abstractions.Services.Common.IIdSourceFileWorker>(x => x.GetRequiredService<FakeAgentRecords>())
            .AddSingleton<TA.OS.Abstractions.Interfaces.Services.IOrgStatDbAdapter>(x => x.GetRequiredService<FakeAgentRecords>())
            .AddStatInfo()
            .BuildServiceProvider();
        firstCalls(provider.GetRequiredService<IStatisticsCollector>());
        var worker = provider.GetServices<IHostedService>().Single();
        await worker.StartAsync(CancellationToken.None);
        return (provider, worker);
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
    }

    [Fact]
    public async Task Period_sends_averages_per_method_each_period_and_starts_afresh()
    {
        await using var server = await StatisticsServerHost.StartAsync(TcpPortHelper.GetRandomPortNumber());
        var (provider, worker) = await StartWorker(new()
        {
            ["Statistics:ServerAddress"] = server.Address,
            ["Statistics:StatisticsSendWayType"] = "Period",
            ["Statistics:CheckStatsPeriodInSeconds"] = "1.5"
        }, collector =>
        {
            foreach (var ms in new[] { 10, 10, 10, 20 })
                collector.AddMethod("SignData", TimeSpan.FromMilliseconds(ms), MethodCallResultType.Success);
            collector.AddMethod("Decrypt", TimeSpan.FromMilliseconds(5), MethodCallResultType.Failure);
        });
        Assert.True(File.Exists(CommonVariables.StatInfoPath));

        // The sender clears the statistics once the server has answered: wait for that too.
        var statistics = provider.GetRequiredService<IMethodStatistics>();
        await WaitFor(() => !server.Reports.IsEmpty && statistics.Count == 0);
        await worker.StopAsync(CancellationToken.None);

        var report = server.Reports.First();
        Assert.Equal("txa_0003", report.Attribute("format")?.Value);
        Assert.Equal("installer-7", report.Element("InstallerId")?.Value);
        Assert.Equal("3.2.7.1", report.Element("Common")!.Element("TAVer")!.Value);
        Assert.Equal("machine-1_DOMAIN\\user1", report.Element("MachineIdentification")!.Element("FullIdentify")!.Value);
        var sign = report.Element("methods")!.Element("Success")!.Element("SignData")!;
        Assert.Equal("4", sign.FirstNode!.ToString());
        Assert.Equal("12", sign.Element("AvgTimeMs")!.Value);
        Assert.NotNull(report.Element("methods")!.Element("Failure")!.Element("Decrypt"));
        Assert.Equal("7701000001", report.Element("AutoImportUsages")!.Element("AutoImportUsage")!.Element("INNOfOrg")!.Value);
        Assert.Empty(statistics);
    }

    [Fact]
    public async Task SmartPeriod_sends_a_failure_at_once_and_successes_only_past_the_call_counter()
    {
        await using var server = await StatisticsServerHost.StartAsync(TcpPortHelper.GetRandomPortNumber());
        var (provider, worker) = await StartWorker(new()
        {
            ["Statistics:ServerAddress"] = server.Address,
            ["Statistics:StatisticsSendWayType"] = "SmartPeriod",
            ["Statistics:NotSucceededSendPeriod:MinSeconds"] = "0.1",
            ["Statistics:NotSucceededSendPeriod:MaxSeconds"] = "0.2",
            ["Statistics:WakeUpPeriodInSeconds"] = "0.2",
            ["Statistics:MethodCallCounter"] = "3"
        }, collector => collector.AddMethod("Decrypt", TimeSpan.FromMilliseconds(5), MethodCallResultType.Failure));
        var collector = provider.GetRequiredService<IStatisticsCollector>();
        var statistics = provider.GetRequiredService<IMethodStatistics>();

        // Calls added before the sender has cleared the sent statistics would be cleared with them.
        await WaitFor(() => server.Reports.Count == 1 && statistics.Count == 0);
        Assert.Single(server.Reports);

        for (int i = 0; i < 3; i++) collector.AddMethod("SignData", TimeSpan.FromMilliseconds(5), MethodCallResultType.Success);
        await Task.Delay(1000);
        Assert.Single(server.Reports);

        collector.AddMethod("SignData", TimeSpan.FromMilliseconds(5), MethodCallResultType.Success);
        await WaitFor(() => server.Reports.Count == 2);
        await worker.StopAsync(CancellationToken.None);

        Assert.Equal(2, server.Reports.Count);
        Assert.Equal("4", server.Reports.Last().Element("methods")!.Element("Success")!.Element("SignData")!.FirstNode!.ToString());
    }

    [Fact]
    public async Task Http_clients_go_through_the_proxy_kept_in_the_database()
    {
        // The statistics stand-in plays the proxy: it gets the request for a host that does not resolve.
        await using var proxy = await StatisticsServerHost.StartAsync(TcpPortHelper.GetRandomPortNumber());
        var services = new ServiceCollection().AddLogging();
        string dbPath = TA.DB.DbInitialization.AddSqliteContext(services, $"services-{Guid.NewGuid():N}.db");
        TA.DB.DbInitialization.AddSqliteRepositories(services);
        TA.Services.Infrastructure.DeployLinux(services);
        using (var provider = services.BuildServiceProvider())
        {
            using (var scope = provider.CreateScope())
            {
                var proxies = scope.ServiceProvider.GetRequiredService<TA.DB.Abstractions.Repositories.IRepository<TA.DB.Abstractions.Models.ProxyParams>>();
                proxies.Insert(new() { ConnectionProtocolType = TA.DB.Abstractions.Enums.ConnectionProtocolType.Http, Address = "127.0.0.1", Port = proxy.Port, Login = "agent", Password = "secret" });
                proxies.Save();
            }
            Assert.Equal("agent", provider.GetRequiredService<IInitialProxy>().RawSettings.AuthData.Login);

            using var client = provider.GetRequiredService<IHttpClientCreator>().Create(TA.Services.Interfaces.Http.Enums.HttpClientType.Statistics);
            using var answer = await client.PostAsync("http://statistics.invalid/stat", new StringContent("<stat format=\"txa_0003\" />"));

            answer.EnsureSuccessStatusCode();
            Assert.Equal("txa_0003", Assert.Single(proxy.Reports).Attribute("format")?.Value);
        }
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(dbPath);
    }
}
