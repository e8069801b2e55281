using Microsoft.Extensions.DependencyInjection;
using StatInfo.Configurations;
using StatInfo.Factories;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Factories;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Interfaces.StatisticsSendWay;
using StatInfo.Models.MethodStatistics;
using StatInfo.Services;
using StatInfo.StatisticsSendWay;

namespace StatInfo.Di;

public static class StatInfoInfrastructure
{
    /// <summary>
    /// The statistics worker and what it uses, with the report builder (IStatisticsHandler).
    /// </summary>
    public static IServiceCollection AddStatInfo(this IServiceCollection services)
    {
        return services
            .AddSingleton<MethodStatistics>()
            .AddSingleton<IMethodStatistics>(x => x.GetRequiredService<MethodStatistics>())
            .AddSingleton<IStatisticsSaver>(x => x.GetRequiredService<MethodStatistics>())
            .AddSingleton<IMainConfiguration, MainConfiguration>()
            .AddSingleton<IStatisticsCollector, StatisticsCollector>()
            .AddSingleton<IStatisticsSendWayCommonActions, StatisticsSendWayCommonActions>()
            .AddSingleton<IStatisticsHandler, StatisticsHandler>()
            .AddSingleton<IStatisticsSendWay, Period>()
            .AddSingleton<IStatisticsSendWay, SmartPeriod>()
            .AddSingleton<IStatisticsSendWayFactory, StatisticsSendWayFactory>()
            .AddHostedService<Worker>();
    }
}
