/*
 * Runs as a background service whose logic asks the auto-import starter to begin auto import and
 * then logs that it is leaving.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BackgroundAgentTask;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Interfaces;

namespace TA.OS.AutoImport.BackgroundServices;

public class AutoImportCommon : TaBackgroundService
{
    protected override TimeSpan Delay => TimeSpan.FromSeconds(60);
    private readonly IAutoImportStarter _autoImportStarter;

    public AutoImportCommon(ILogger<AutoImportCommon> logger,
        IAutoImportStarter autoImportStarter,
        IConfiguration configuration)
        : base(configuration, logger)
    {
        _autoImportStarter = autoImportStarter;
    }

    protected override Task ExecuteLogicAsync(CancellationToken stoppingToken)
    {
        // StartAutoImport is called without await, so this method reports completion as soon as
        // that call returns.
        _autoImportStarter.StartAutoImport(stoppingToken);
        Logger.LogInformation($"Выходим из сервиса старта автоимпорта!");
        return Task.CompletedTask;
    }
}
