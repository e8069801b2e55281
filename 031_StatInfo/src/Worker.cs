/*
 * Runs as a background worker that gets the statistics send strategy from a factory and runs its
 * Send loop until stopped. Cancellation is treated as a normal end. The worker gives its base
 * class a Delay of two minutes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BackgroundAgentTask;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.Factories;
using StatInfo.Interfaces.StatisticsSendWay;

namespace StatInfo;

internal class Worker : TaBackgroundService
{
    private readonly IStatisticsSendWayFactory _statisticsSendWayFactory;

    public Worker(ILogger<Worker> logger, IStatisticsSendWayFactory statisticsSendWayFactory, IConfiguration configuration) : base(
        configuration,
        logger)
    {
        _statisticsSendWayFactory = statisticsSendWayFactory;
    }

    /// <inheritdoc />
    protected override TimeSpan Delay => TimeSpan.FromMinutes(2);

    protected override async Task ExecuteLogicAsync(CancellationToken stoppingToken)
    {
        // The strategy is resolved from the factory on each run of the logic.
        IStatisticsSendWay statisticsSendWay = _statisticsSendWayFactory.GetStatisticsSendWay();

        try
        {
            await statisticsSendWay.Send(stoppingToken);
        }
        catch (TaskCanceledException)
        {
            // Only TaskCanceledException is caught here, so any other exception from Send reaches
            // the base class.
            Logger.LogTrace("Окончание работы статистики");
        }
    }
}
