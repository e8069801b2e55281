/*
 * Runs as a background service that keeps handing old error files to the old-file handler while
 * auto import is enabled in config. Each pass first waits RetryCheckDelay, then calls the handler
 * only if auto import is active. Otherwise it logs at trace level and waits for the next pass.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BackgroundAgentTask;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;

namespace TA.OS.AutoImport.BackgroundServices;

public class CheckOldFiles : TaBackgroundService
{
    private readonly IOSAutoImportConfig _config;
    private readonly IOldErrorFileHandler _oldErrorFileHandler;
    private readonly IAutoImport _autoImport;

    public CheckOldFiles(IConfiguration config,
        ILogger<CheckOldFiles> logger,
        IOSAutoImportConfig autoImportConfig,
        IOldErrorFileHandler oldErrorFileHandler,
        IAutoImport autoImport)
        : base(config, logger)
    {
        _config = autoImportConfig;
        _oldErrorFileHandler = oldErrorFileHandler;
        _autoImport = autoImport;
    }

    protected override TimeSpan Delay => TimeSpan.FromSeconds(90);

    protected override async Task ExecuteLogicAsync(CancellationToken stoppingToken)
    {
        // With auto import turned off in config, the method returns at once and the loop never
        // starts.
        if (!_config.IsEnabled)
        {
            Logger.LogInformation($"Остановка сервиса повторной обработки ибо автоимпорт не включен в конфиге!");
            return;
        }

        while (!stoppingToken.IsCancellationRequested)
        {
            // The wait comes before the check, so the first handling happens one full
            // RetryCheckDelay after start (3 minutes by default). Cancellation during the wait
            // ends the method with a TaskCanceledException.
            await Task.Delay(_config.RetryOldOperation.RetryCheckDelay, stoppingToken);

            if (!_autoImport.IsAutoImportActive)
            {
                Logger.LogTrace($"Нет настроенных для автоимпорта организаций. " +
                                $"Проверка старых файлов будет сделана через [{_config.RetryOldOperation.RetryCheckDelay}]");
                continue;
            }

            // Runs once per pass; the loop then goes back to waiting until the token is cancelled.
            _oldErrorFileHandler.HandleFiles(stoppingToken);
        }
    }
}
