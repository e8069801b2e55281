/*
 * Watches one directory, without its subdirectories, for newly created files through a
 * FileSystemWatcher, and passes each new file to the inherited HandleFile once the file can be
 * opened exclusively. CreateWatcher keeps the watcher alive by awaiting an endless delay.
 * Cancelling the token ends that delay and disposes the watcher, and the cancellation is logged at
 * trace level.
 */
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;

namespace TA.OS.AutoImport.Watchers;

/// <inheritdoc cref="IFolderWatcherFactory"/>
public class FsFolderWatcherFactory(
    ILogger<FsFolderWatcherFactory> logger,
    IOSAutoImportConfig autoImportConfig,
    IOSImportParamsAdapter importParamsAdapter, 
    IAutoImportQueueAdapter fileImportHandler,
    IImportFilesManager importFilesManager) 
    : FolderWatcherFactory(
        logger,
        autoImportConfig,
        importParamsAdapter, 
        fileImportHandler,
        importFilesManager)
{
    private readonly ILogger<FsFolderWatcherFactory> _logger = logger;
    private readonly IOSAutoImportConfig _autoImportConfig = autoImportConfig;

    /// <inheritdoc />
    public override async Task CreateWatcher(string dirPath, CancellationToken cancellationToken)
    {
        try
        {
            using var fsWatcher = new FileSystemWatcher(dirPath)
            {
                Filter = "*.*",
                EnableRaisingEvents = true,
                IncludeSubdirectories = false
            };

            fsWatcher.Created += (_, ev) =>
            {
                if (!File.Exists(ev.FullPath))
                    return;

                var waitCount = 0;
                var isCanImport = true;

                // Polls until the file can be opened. With MaxCountOfCheck at 3, waits happen at
                // counts 0 to 3 and the check at count 4 skips the file, so there are up to four
                // waits of TimeBetweenCheck.
                while (IsFileLocked(ev.FullPath))
                {
                    if (waitCount > _autoImportConfig.LockFileCheck.MaxCountOfCheck)
                    {
                        _logger.LogInformation($"Файл [{ev.FullPath}] будет пропущен ибо залочен!");

                        isCanImport = false;
                        break;
                    }

                    // Blocks the event thread; a cancelled token ends the wait and the file is
                    // skipped without throwing inside the handler.
                    if (cancellationToken.WaitHandle.WaitOne(_autoImportConfig.LockFileCheck.TimeBetweenCheck))
                        return;
                    waitCount++;
                }

                if (isCanImport)
                {
                    HandleFile(ev.FullPath, cancellationToken);
                }
            };

            // The infinite delay ends only by throwing OperationCanceledException, which is caught
            // below. Leaving the try block disposes the watcher and stops its events.
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(Timeout.Infinite, cancellationToken);
            }
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogTrace(ex, "Отмена выполнения метода в связи с CancellationToken'ом!");
        }
    }

    /// <summary>
    /// FileMode.Open without arguments asks for read and write access with no sharing, so an
    /// existing open handle makes the open fail with an IOException. FileNotFoundException is also
    /// an IOException, so a file deleted in the meantime counts as locked.
    /// </summary>
    private static bool IsFileLocked(string path)
    {
        try
        {
            using var _ = File.Open(path, FileMode.Open);
        }
        catch (IOException)
        {
            return true;
        }

        return false;
    }
}
