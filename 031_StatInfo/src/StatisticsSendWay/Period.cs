/*
 * Sends statistics on a fixed cycle. Each pass waits until the configured period has elapsed since
 * the store's last check time. It then passes the statistics handler's result to the shared
 * save-or-send action. Cancellation leaves the loop by rethrowing, while any other error is logged
 * and the loop goes on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Interfaces.StatisticsSendWay;

namespace StatInfo.StatisticsSendWay;

/// <summary>
/// Класс статистики который отправляет данные в определенное время через конфигурацию
/// </summary>
public class Period : IStatisticsSendWay
{
    private readonly ILogger<Period> _logger;
    private readonly IMainConfiguration _mainConfiguration;
    private readonly IMethodStatistics _methodStatistics;
    private readonly IStatisticsSendWayCommonActions _commonActions;
    private readonly IStatisticsHandler _statisticsHandler;

    public Period(ILogger<Period> logger, IMainConfiguration mainConfiguration, IMethodStatistics methodStatistics,
        IStatisticsSendWayCommonActions commonActions, IStatisticsHandler statisticsHandler)
    {
        _logger = logger;
        _mainConfiguration = mainConfiguration;
        _methodStatistics = methodStatistics;
        _commonActions = commonActions;
        _statisticsHandler = statisticsHandler;
    }

    /// <inheritdoc />
    public StatisticsSendWayType SupportStatisticsSendWayType => StatisticsSendWayType.Period;

    /// <inheritdoc />
    public async Task Send(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // Time left until the next check. For example, a last check 3 minutes ago and a
                // 5-minute period give a 2-minute wait.
                TimeSpan wakeUpPeriod = _methodStatistics.LastCheckDateTime + _mainConfiguration.CheckStatsPeriod - DateTime.Now;
                // An overdue check makes the span negative, which Task.Delay rejects, so the full
                // period is used instead.
                await Task.Delay(wakeUpPeriod.TotalMilliseconds >= 0 ? wakeUpPeriod : _mainConfiguration.CheckStatsPeriod, stoppingToken);

                // Handle is called fresh on each cycle, before SaveOrSend receives its result.
                await _commonActions.SaveOrSend(_statisticsHandler.Handle(), stoppingToken);
            }
            catch (TaskCanceledException)
            {
                // Rethrowing stops the general catch from swallowing cancellation, so it reaches
                // the caller.
                throw;
            }
            catch (Exception ex)
            {
                // After a logged error the next pass recomputes the wait from the last check time.
                _logger.LogError(ex, $"Ошибка статистики типа [{SupportStatisticsSendWayType}]");
            }
        }
    }
}
