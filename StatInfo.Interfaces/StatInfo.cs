using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.StatisticsSendWay;
using StatSender.Interfaces;

namespace StatInfo.Interfaces.Enums
{
    public enum MethodCallResultType
    {
        Success,
        Failure,
        Canceled,
        Unsupported
    }

    public enum StatisticsSendWayType
    {
        Period,
        SmartPeriod
    }
}

namespace StatInfo.Interfaces.MethodStatistics
{
    public interface IMethodInfo
    {
        string Name { get; }
        MethodCallResultType CallResultType { get; }
        ulong CallCount { get; set; }
        ulong AvgTimeMs { get; set; }
    }

    /// <summary>
    /// Calls per method name and call result, since the last sending (LastCheckDateTime).
    /// </summary>
    public interface IMethodStatistics : IDictionary<string, Dictionary<MethodCallResultType, IMethodInfo>>
    {
        DateTime LastCheckDateTime { get; set; }
    }
}

namespace StatInfo.Interfaces.Configurations
{
    public interface ITimeRange
    {
        TimeSpan MinTime { get; }
        TimeSpan MaxTime { get; }
    }

    /// <summary>
    /// The "Statistics" settings.
    /// </summary>
    public interface IMainConfiguration
    {
        string ServerAddress { get; }
        StatisticsSendWayType StatisticsSendWayType { get; }
        TimeSpan CheckStatsPeriod { get; }
        TimeSpan WakeUpPeriod { get; }
        ulong MethodCallCounter { get; }
        ITimeRange SucceededSendPeriod { get; }
        ITimeRange NotSucceededSendPeriod { get; }
    }
}

namespace StatInfo.Interfaces.Services
{
    public interface IStatisticsCollector
    {
        void AddMethod(string methodName, TimeSpan elapsedTime, MethodCallResultType methodCallResultType);
    }

    public interface IStatisticsHandler
    {
        IStatData Handle();
    }

    public interface IStatisticsSaver
    {
        void SaveMethodStatistics();
    }

    public interface IStatisticsSendWayCommonActions
    {
        bool IsMethodStatisticsOnlySucceeded();

        /// <summary>
        /// Sends the report; when sent, the method statistics start afresh, else they are kept.
        /// </summary>
        Task SaveOrSend(IStatData statData, CancellationToken stoppingToken);
    }
}

namespace StatInfo.Interfaces.StatisticsSendWay
{
    public interface IStatisticsSendWay
    {
        StatisticsSendWayType SupportStatisticsSendWayType { get; }
        Task Send(CancellationToken stoppingToken);
    }
}

namespace StatInfo.Interfaces.Factories
{
    public interface IStatisticsSendWayFactory
    {
        IStatisticsSendWay GetStatisticsSendWay();
    }
}
