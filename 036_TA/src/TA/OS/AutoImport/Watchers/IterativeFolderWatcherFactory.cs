/*
 * Polls one directory at a fixed interval and hands every top-level file found on each pass to the
 * inherited HandleFile. The loop runs until the token is cancelled, and a cancellation during the
 * delay is logged at trace level instead of being thrown.
 */
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;

namespace TA.OS.AutoImport.Watchers;

/// <inheritdoc cref="IFolderWatcherFactory"/>
public class IterativeFolderWatcherFactory(
    ILogger<FsFolderWatcherFactory> logger,
    IOSAutoImportConfig config,
    IOSImportParamsAdapter importParamsAdapter, 
    IAutoImportQueueAdapter fileImportHandler,
    IImportFilesManager importFilesManager) 
    : FolderWatcherFactory(
        logger,
        config,
        importParamsAdapter, 
        fileImportHandler,
        importFilesManager)
{
    private readonly ILogger<FsFolderWatcherFactory> _logger = logger;
    private readonly IOSAutoImportConfig _config = config;

    /// <inheritdoc />
    public override Task CreateWatcher(string dirPath, CancellationToken cancellationToken)
    {
        // The path is checked before any polling starts, so a missing directory throws straight
        // from CreateWatcher instead of faulting the returned task.
        if (!Directory.Exists(dirPath))
        {
            throw new ArgumentException($"Передан несуществующий путь: {dirPath}");
        }
        
        return CreateWatcherInternal(dirPath, cancellationToken);
    }

    private async Task CreateWatcherInternal(string dirPath, CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                HandleFiles(dirPath, cancellationToken);

                await Task.Delay(_config.SleepingTime, cancellationToken);
            }
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogTrace(ex, "Отмена выполнения метода в связи с CancellationToken'ом!");
        }
    }

    private void HandleFiles(string dirPath, CancellationToken cancellationToken)
    {
        // Only the top level is listed; subdirectories are not searched.
        var files = Directory.GetFiles(dirPath);
        
        // With no files, the pass only logs a message and the loop sleeps until the next pass.
        if (files.Length == 0)
        {
            _logger.LogInformation($"Нет файлов для импорта в директории: [{dirPath}].");
            
            return;
        }

        // No file is skipped or remembered here, so a file still present on the next pass is
        // handed to HandleFile again.
        foreach (var fileName in files)
        {
            HandleFile(fileName, cancellationToken);
        }
    }
}
