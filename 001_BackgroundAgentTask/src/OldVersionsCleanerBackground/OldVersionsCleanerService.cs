/*
 * Runs the old-version cleanup once. After the base class startup delay it calls
 * IOldVersionsCleaner.Clean a single time and finishes, with no repeat loop.
 */
using BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BackgroundAgentTask.OldVersionsCleanerBackground
{
    /// <summary>
    /// Сервис, который работает за удаление старых версий Такском-Агент
    /// </summary>
    public class OldVersionsCleanerService : TaBackgroundService
    {
        private readonly ILogger _logger;
        private readonly IOldVersionsCleaner _cleaner;

        /// <summary>
        /// ctor
        /// </summary>
        public OldVersionsCleanerService(IOldVersionsCleaner cleaner,
            IConfiguration configuration, ILogger<OldVersionsCleanerService> logger)
            : base(configuration, logger)
        {
            _cleaner = cleaner;
            _logger = logger;
        }

        /// <summary>
        /// Задержка между попытками метода Execute
        /// </summary>
        protected override TimeSpan Delay => TimeSpan.FromMinutes(minutes: 10);

        /// <inheritdoc />
        protected override Task ExecuteLogicAsync(CancellationToken stoppingToken)
        {
            try
            {
                // Clean runs synchronously, so the cleanup is complete by the time the task below
                // is returned.
                _cleaner.Clean();
            }
            catch (Exception e)
            {
                // Any exception, including ServiceFailedException from the threshold, is logged as
                // an error and not rethrown. The service does no further work afterwards.
                _logger.LogError(e, "Возникла ошибка во время работы сервиса! Выключаем его!");
            }

            // Returning ends ExecuteAsync, so the hosted service is done after this single pass.
            return Task.CompletedTask;
        }
    }
}
