/*
 * Base class for the agent's hosted services. ExecuteAsync is sealed: it always waits one second,
 * then waits the subclass's Delay when the TaBackgroundService:UseDelay setting is true (its
 * default), and only then calls ExecuteLogicAsync once.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BackgroundAgentTask
{
    public abstract class TaBackgroundService : BackgroundService
    {
        private readonly bool _useDelay;

        protected TaBackgroundService(IConfiguration config, ILogger logger)
        {
            Logger = logger;
            // Read once at construction. Setting UseDelay to false skips the per-service Delay but
            // not the one-second wait.
            _useDelay = config.GetSection("TaBackgroundService").GetValue("UseDelay", defaultValue: true);
        }

        protected readonly ILogger Logger;

        protected abstract TimeSpan Delay { get; }

        protected sealed override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Stopping the host during either wait makes Task.Delay throw, so ExecuteLogicAsync
            // never runs.
            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);

            if (_useDelay)
            {
                Logger.LogTrace($"Начинаем запуск сервиса! Задержка перед запуском: [{Delay}].");
                await Task.Delay(Delay, stoppingToken);
            }
            else
            {
                Logger.LogTrace("Начинаем запуск сервиса! Задержка перед запуском отсутствует.");
            }

            await ExecuteLogicAsync(stoppingToken);
        }

        protected abstract Task ExecuteLogicAsync(CancellationToken stoppingToken);
    }
}
