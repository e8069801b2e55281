/*
 * Sends statistics in two phases. First comes a single send after a random delay, whose range
 * depends on whether the shared actions report only successful calls. After that a loop wakes at a
 * fixed interval. When the actions report anything other than success, it sends on every wake-up.
 * Otherwise it sends only once the total count of successful calls exceeds a configured threshold.
 * Cancellation propagates out of both phases, and other errors are logged.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helpers.DateTime;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Interfaces.StatisticsSendWay;

namespace StatInfo.StatisticsSendWay;

/// <summary>
/// Класс статистики который отправляет данные в определенное время через конфигурацию если кол-во успешных
/// вызовов превышает определенный порог, иначе отправляет сразу при первом определении изменений
/// </summary>
public class SmartPeriod : IStatisticsSendWay
{
    private readonly ILogger<SmartPeriod> _logger;
    private readonly IMainConfiguration _mainConfiguration;
    private readonly IMethodStatistics _methodStatistics;
    private readonly IStatisticsSendWayCommonActions _commonActions;
    private readonly IStatisticsHandler _statisticsHandler;

    public SmartPeriod(ILogger<SmartPeriod> logger, IMainConfiguration mainConfiguration,
        IMethodStatistics methodStatistics, IStatisticsSendWayCommonActions commonActions,
        IStatisticsHandler statisticsHandler)
    {
        _logger = logger;
        _mainConfiguration = mainConfiguration;
        _methodStatistics = methodStatistics;
        _commonActions = commonActions;
        _statisticsHandler = statisticsHandler;
    }

    /// <inheritdoc />
    public StatisticsSendWayType SupportStatisticsSendWayType => StatisticsSendWayType.SmartPeriod;

    /// <inheritdoc />
    public async Task Send(CancellationToken stoppingToken)
    {
        // PrimarySend finishes before the loop starts, and cancellation rethrown there skips
        // FurtherSend entirely.
        await PrimarySend(stoppingToken);

        await FurtherSend(stoppingToken);
    }

    private async Task PrimarySend(CancellationToken stoppingToken)
    {
        try
        {
            // Picks a random delay within the configured minimum and maximum, using one range when
            // only successes are reported and another range otherwise.
            TimeSpan sendingRandomPeriod = _commonActions.IsMethodStatisticsOnlySucceeded()
                ? DateTimeGenerator.GenerateRandomTimeSpanInRange(_mainConfiguration.SucceededSendPeriod.MinTime,
                    _mainConfiguration.SucceededSendPeriod.MaxTime)
                : DateTimeGenerator.GenerateRandomTimeSpanInRange(_mainConfiguration.NotSucceededSendPeriod.MinTime,
                    _mainConfiguration.NotSucceededSendPeriod.MaxTime);

            _logger.LogTrace($"Сгенерированное время задержки перед отправки [{sendingRandomPeriod}]");

            // Cancelling during this wait throws TaskCanceledException, which the catch below
            // rethrows.
            await Task.Delay(sendingRandomPeriod, stoppingToken);

            await _commonActions.SaveOrSend(_statisticsHandler.Handle(), stoppingToken);
        }
        catch (TaskCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // A failed first send is only logged, and control still moves on to FurtherSend.
            _logger.LogError(ex, $"Ошибка первичной статистики типа [{SupportStatisticsSendWayType}]");
        }
    }

    private async Task FurtherSend(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // The loop sleeps before each check, so the first check comes one wake-up period
                // after the primary send.
                await Task.Delay(_mainConfiguration.WakeUpPeriod, stoppingToken);

                _logger.LogTrace($"Проснулись для анализа проблем в статистике вызова методов");

                if (_commonActions.IsMethodStatisticsOnlySucceeded())
                {
                    // Adds up CallCount over every Success entry of every method. For example, 3
                    // successes for one method and 4 for another give 7. Seeding the sum with 0UL
                    // keeps it ulong.
                    ulong succeededMethodCallCounter = _methodStatistics.Values
                        .SelectMany(q => q.Values)
                        .Where(q => q.CallResultType == MethodCallResultType.Success)
                        .Aggregate(0UL, (currentSum, methodInfo) => currentSum + methodInfo.CallCount);

                    // The comparison is strict: with a threshold of 10, a total of 10 is skipped
                    // and 11 triggers a send.
                    if (succeededMethodCallCounter <= _mainConfiguration.MethodCallCounter)
                        continue;

                    // The continue after this send skips the unconditional send further down.
                    await _commonActions.SaveOrSend(_statisticsHandler.Handle(), stoppingToken);

                    continue;
                }

                // Reached only when the actions report calls other than successes, so a send
                // happens on every wake-up with no threshold.
                await _commonActions.SaveOrSend(_statisticsHandler.Handle(), stoppingToken);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The error is logged and the loop waits for the next wake-up.
                _logger.LogError(ex, $"Ошибка последующей статистики типа [{SupportStatisticsSendWayType}]");
            }
        }
    }
}
