using System;
using Microsoft.Extensions.Configuration;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Enums;

namespace StatInfo.Configurations;

/// <summary>
/// The "Statistics" section; periods are in seconds.
/// </summary>
public class MainConfiguration : IMainConfiguration
{
    private readonly IConfigurationSection _section;

    public MainConfiguration(IConfiguration configuration)
    {
        _section = configuration.GetSection("Statistics");
    }

    public string ServerAddress => _section.GetValue("ServerAddress", "http://127.0.0.1:18031/stat");
    public StatisticsSendWayType StatisticsSendWayType => _section.GetValue("StatisticsSendWayType", StatisticsSendWayType.SmartPeriod);
    public TimeSpan CheckStatsPeriod => Seconds("CheckStatsPeriodInSeconds", 24 * 3600);
    public TimeSpan WakeUpPeriod => Seconds("WakeUpPeriodInSeconds", 3600);
    public ulong MethodCallCounter => _section.GetValue("MethodCallCounter", 100UL);
    public ITimeRange SucceededSendPeriod => new TimeRange(Seconds("SucceededSendPeriod:MinSeconds", 600), Seconds("SucceededSendPeriod:MaxSeconds", 3600));
    public ITimeRange NotSucceededSendPeriod => new TimeRange(Seconds("NotSucceededSendPeriod:MinSeconds", 60), Seconds("NotSucceededSendPeriod:MaxSeconds", 300));

    private TimeSpan Seconds(string key, double defaultValue) => TimeSpan.FromSeconds(_section.GetValue(key, defaultValue));

    private record TimeRange(TimeSpan MinTime, TimeSpan MaxTime) : ITimeRange;
}
