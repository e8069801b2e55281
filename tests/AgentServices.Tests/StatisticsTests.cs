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
    /// <summary>Reports each method's calls (test side of the report builder, which waits for 035/042).</summary>
    private sealed class MethodsReport(IMethodStatistics statistics) : IStatisticsHandler
    {
        public IStatData Handle()
        {
            var data = StatSenderHelper.CreateStatDataFormat("txa_0003");
            var methods = data.Add("methods");
            foreach (var method in statistics.Values.SelectMany(q => q.Values))
                methods.Add(method.Name, method.CallCount.ToString()).Add("AvgTimeMs", method.AvgTimeMs.ToString());
            return data;
        }
    }

    private static async Task<(ServiceProvider, IHostedService)> StartWorker(Dictionary<string, string?> settings)
    {
        File.Delete(CommonVariables.StatInfoPath);
        settings["TaBackgroundService:UseDelay"] = "false";
        var provider = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build())
            .AddSingleton<IInitialProxy, FakeInitialProxy>()
            .AddSingleton<IHttpClientCreator, HttpClientCreator>()
            .AddSingleton<IStatisticsHandler, MethodsReport>()
            .AddStatInfo()
            .BuildServiceProvider();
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
        });
        var collector = provider.GetRequiredService<IStatisticsCollector>();
        foreach (var ms in new[] { 10, 10, 10, 20 })
            collector.AddMethod("SignData", TimeSpan.FromMilliseconds(ms), MethodCallResultType.Success);
        collector.AddMethod("Decrypt", TimeSpan.FromMilliseconds(5), MethodCallResultType.Failure);
        Assert.True(File.Exists(CommonVariables.StatInfoPath));

        await WaitFor(() => !server.Reports.IsEmpty);
        await worker.StopAsync(CancellationToken.None);

        var report = Assert.Single(server.Reports);
        Assert.Equal("txa_0003", report.Attribute("format")?.Value);
        var sign = report.Element("methods")!.Element("SignData")!;
        Assert.Equal("4", sign.FirstNode!.ToString());
        Assert.Equal("12", sign.Element("AvgTimeMs")!.Value);
        Assert.Empty(provider.GetRequiredService<IMethodStatistics>());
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
        });
        var collector = provider.GetRequiredService<IStatisticsCollector>();
        collector.AddMethod("Decrypt", TimeSpan.FromMilliseconds(5), MethodCallResultType.Failure);

        await WaitFor(() => server.Reports.Count == 1);
        Assert.Single(server.Reports);

        for (int i = 0; i < 3; i++) collector.AddMethod("SignData", TimeSpan.FromMilliseconds(5), MethodCallResultType.Success);
        await Task.Delay(1000);
        Assert.Single(server.Reports);

        collector.AddMethod("SignData", TimeSpan.FromMilliseconds(5), MethodCallResultType.Success);
        await WaitFor(() => server.Reports.Count == 2);
        await worker.StopAsync(CancellationToken.None);

        Assert.Equal(2, server.Reports.Count);
        Assert.Equal("4", server.Reports.Last().Element("methods")!.Element("SignData")!.FirstNode!.ToString());
    }
}
