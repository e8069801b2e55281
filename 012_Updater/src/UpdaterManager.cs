using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.LifeTimeControlling;
using Updater.Interfaces;
using Updater.Internal.Interfaces;

namespace Updater
{
    /// <summary>
    /// Checks for an update once every CheckUpdatePeriod, or at once when signalled (the master
    /// agent answers 409); a downloaded update restarts the agent through its launcher.
    /// </summary>
    internal class UpdaterManager : BackgroundService, IUpdaterManager
    {
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0, 1);
        private readonly IUpdateDownloader _downloader;
        private readonly IUpdaterConfig _config;
        private readonly IRestartAgentService _restartAgentService;
        private readonly ILogger<UpdaterManager> _logger;

        public UpdaterManager(IUpdateDownloader downloader, IUpdaterConfig config,
            IRestartAgentService restartAgentService, ILogger<UpdaterManager> logger)
        {
            _downloader = downloader;
            _config = config;
            _restartAgentService = restartAgentService;
            _logger = logger;
        }

        public void SignalUpdate()
        {
            _logger.LogInformation("Получен сигнал на обновление");
            if (_signal.CurrentCount == 0)
            {
                _signal.Release();
            }
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                await _signal.WaitAsync(_config.CheckUpdatePeriod, stoppingToken);

                var info = await _downloader.DownloadUpdateAsync();
                if (!info.DownloadSuccess)
                {
                    continue;
                }

                _logger.LogInformation($"Обновление до версии {info.NewVersion} скачано в [{info.ExtractUpdateInfo.PathToNewVersionDir}]. Перезапускаем агент");
                try
                {
                    _restartAgentService.RestartAgentNow();
                    return;
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Не удалось перезапустить агент после обновления");
                }
            }
        }
    }
}
