/*
 * Keeps pinging the master agent through IMasterAgentOperation. After the base class startup delay
 * it calls PingMaster, waits one minute and repeats until the host stops.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace BackgroundAgentTask.MasterAgentBackground
{
    /// <summary>
    /// Сервис пинговки мастера
    /// </summary>
    public class PingMasterAgentService : TaBackgroundService
    {
        private readonly IMasterAgentOperation _masterAgentOperation;
        /// <summary>
        /// Fixed interval between pings, not read from configuration.
        /// </summary>
        private readonly TimeSpan _timesBetweenPing = TimeSpan.FromMinutes(minutes: 1);

        public PingMasterAgentService(
            ILogger<PingMasterAgentService> logger,
            IMasterAgentOperation masterAgentOperation,
            IConfiguration configuration)
        : base(configuration, logger)
        {
            _masterAgentOperation = masterAgentOperation;
        }

        protected override TimeSpan Delay => TimeSpan.FromMinutes(minutes: 1);

        protected override async Task ExecuteLogicAsync(CancellationToken stoppingToken)
        {
            Logger.LogTrace("Запущен сервис пингования мастера!");

            while (!stoppingToken.IsCancellationRequested)
            {
                // Exceptions from PingMaster are not caught here, so one propagates out of
                // ExecuteLogicAsync and ends the loop.
                await _masterAgentOperation.PingMaster();

                await Task.Delay(_timesBetweenPing, stoppingToken);
            }
        }
    }
}
