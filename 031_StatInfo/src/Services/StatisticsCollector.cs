/*
 * Records each method call in a shared statistics store, grouped first by method name and then by
 * call result type. For each name and result pair it keeps a call count and a running average
 * duration in whole milliseconds. A call creates any missing entries, folds the new duration into
 * the average, raises the count and then asks the saver to persist the store. Any exception is
 * logged and not rethrown, so recording a call never fails for the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Models.MethodStatistics;

namespace StatInfo.Services
{
    /// <inheritdoc />
    public class StatisticsCollector : IStatisticsCollector
    {
        private readonly ILogger<StatisticsCollector> _logger;
        private readonly IMethodStatistics _methodStatistics;
        private readonly IStatisticsSaver _statisticsSaver;

        public StatisticsCollector(ILogger<StatisticsCollector> logger, IMethodStatistics methodStatistics, IStatisticsSaver statisticsSaver)
        {
            _logger = logger;
            _methodStatistics = methodStatistics;
            _statisticsSaver = statisticsSaver;
        }

        public void AddMethod(string methodName, TimeSpan elapsedTime, MethodCallResultType methodCallResultType)
        {
            try
            {
                // A null or empty name is ignored: nothing is recorded and nothing is saved.
                if (string.IsNullOrEmpty(methodName))
                    return;

                // TryAdd leaves an existing inner dictionary alone, so only the first call for a
                // name creates it and later calls keep their accumulated data.
                _methodStatistics.TryAdd(methodName, new Dictionary<MethodCallResultType, IMethodInfo>());

                // The same rule applies one level down: a zeroed entry for this result type is
                // created only once.
                _methodStatistics[methodName].TryAdd(methodCallResultType, new MethodInfo()
                {
                    Name = methodName,
                    CallResultType = methodCallResultType,
                    CallCount = 0,
                    AvgTimeMs = 0
                });

                ulong currentAvgTimeMs = _methodStatistics[methodName][methodCallResultType].AvgTimeMs;
                ulong currentCallCount = _methodStatistics[methodName][methodCallResultType].CallCount;

                // Rebuilds the old total from the old average times the old count, adds the new
                // duration and divides by the new count, truncating. For example, an average of 10
                // over 3 calls plus a 15 ms call gives (30+15)/4 = 11.
                _methodStatistics[methodName][methodCallResultType].AvgTimeMs =
                    (currentAvgTimeMs * currentCallCount + Convert.ToUInt64(elapsedTime.TotalMilliseconds)) /
                    (currentCallCount + 1);
                // The count must rise after the average is computed, because the formula above
                // needs the old count.
                _methodStatistics[methodName][methodCallResultType].CallCount++;

                // The store is persisted after every recorded call.
                _statisticsSaver.SaveMethodStatistics();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при добавлении статистики по вызванному методу");
            }
        }
    }
}
