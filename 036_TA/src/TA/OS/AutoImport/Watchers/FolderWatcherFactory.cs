/*
 * Base class for folder watchers. Subclasses create the actual watcher and pass each file event to
 * HandleFile. HandleFile checks that the file exists, has an .xml or .txt extension and is within
 * the configured size limit. It skips paths the files manager already knows, finds the import
 * params from the file's folder and sends the file for upload. Errors are logged and never passed
 * back to the watcher.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Models.Parameters;

namespace TA.OS.AutoImport.Watchers;

/// <inheritdoc cref="IFolderWatcherFactory"/>
public abstract class FolderWatcherFactory : IFolderWatcherFactory
{
    /// <inheritdoc cref="ILogger{TCategoryName}"/>
    private readonly ILogger<FolderWatcherFactory> _logger;
    /// <inheritdoc cref="IOSAutoImportConfig"/>
    private readonly IOSAutoImportConfig _osAutoImportConfig;
    /// <inheritdoc cref="IOSImportParamsAdapter"/>
    private readonly IOSImportParamsAdapter _importParamsAdapter;
    /// <inheritdoc cref="IAutoImportQueueAdapter"/>
    private readonly IAutoImportQueueAdapter _fileImportHandler;
    /// <inheritdoc cref="IImportFilesManager"/>
    private readonly IImportFilesManager _importFilesManager;

    /// <summary>
    /// Блокировка потока обработки файла watcher'ом
    /// </summary>
    private readonly object _locker;
    
    /// <summary>
    /// Регулярка для проверки обрабатываем ли мы файл
    /// </summary>
    private readonly Regex _acceptFileRegex;

    /// <param name="logger"><inheritdoc cref="ILogger{TCategoryName}"/></param>
    /// <param name="osAutoImportConfig"><inheritdoc cref="IOSAutoImportConfig"/></param>
    /// <param name="importParamsAdapter"><inheritdoc cref="IOSImportParamsAdapter"/></param>
    /// <param name="fileImportHandler"><inheritdoc cref="IAutoImportQueueAdapter"/></param>
    /// <param name="importFilesManager"><inheritdoc cref="IImportFilesManager"/></param>
    protected FolderWatcherFactory(ILogger<FolderWatcherFactory> logger, IOSAutoImportConfig osAutoImportConfig,
        IOSImportParamsAdapter importParamsAdapter, IAutoImportQueueAdapter fileImportHandler,
        IImportFilesManager importFilesManager)
    {
        _logger = logger;
        _osAutoImportConfig = osAutoImportConfig;
        _importParamsAdapter = importParamsAdapter;
        _fileImportHandler = fileImportHandler;
        _importFilesManager = importFilesManager;
        // One lock per factory instance. The existence check and the upload for one event finish
        // before the next event handled by this instance is checked.
        _locker = new object();
        // The path must end in .xml or .txt, in any letter case. "a.XML" and "b.Txt" match, while
        // "a.xml.bak" and "a.xmlx" do not.
        _acceptFileRegex = new Regex(@".*\.((?i)xml|(?i)txt)$");
    }

    /// <inheritdoc />
    public abstract Task CreateWatcher(string dirPath, CancellationToken cancellationToken);

    /// <summary>
    /// Обработать файл
    /// </summary>
    /// <param name="pathToFile">Путь к файлу</param>
    /// <param name="cancellationToken">Отмена</param>
    protected void HandleFile(string pathToFile, CancellationToken cancellationToken)
    {
        // Any exception, including from the params lookup or the upload, is logged here and does
        // not reach the watcher.
        try
        {
            lock (_locker)
            {
                // The file can be gone, have the wrong type or be too large by the time the event
                // is handled. In those cases it is skipped silently, apart from the warning log.
                var canWork = CheckFileCanBeWork(pathToFile);
                if (!canWork)
                {
                    return;
                }

                // если обработчик уже есть, то ничего не делаем, так как увидели повтор события
                if (_importFilesManager.CheckThatFileExist(pathToFile))
                {
                    return;
                }

                var importParams = _importParamsAdapter.GetParamsForFileInDirectory(pathToFile);

                // Unlike the re-queue path, no file id is set. The upload starts from the path
                // alone.
                _fileImportHandler.UploadDocument(new OSFileParams()
                {
                    CancellationToken = cancellationToken,
                    ImportParams = importParams,
                    PathToFile = pathToFile
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при обработке файла: [" + pathToFile + "]");
        }
    }

    /// <summary>
    /// Проверить, можно ли отправлять файл в работу
    /// </summary>
    /// <param name="pathToFile">Путь к файлу</param>
    /// <returns>true - да, false - нет</returns>
    private bool CheckFileCanBeWork(string pathToFile)
    {
        try
        {
            // File.Exists is false for missing files, for directories and for paths it cannot
            // access.
            if (!File.Exists(pathToFile))
            {
                _logger.LogWarning("Передана информация о файле, которого нет на диске. [" + pathToFile + "]");
                return false;
            }

            if (!_acceptFileRegex.IsMatch(pathToFile))
            {
                _logger.LogWarning("Файл [" + pathToFile + "] не проходит по требованию имени файла [только xml и txt]");
                return false;
            }

            var fileInfo = new FileInfo(pathToFile);
            // Length is in bytes. If the file disappears after the existence check, the exception
            // is caught below and the file is rejected.
            var size = fileInfo.Length;

            // Only a size strictly above the limit is rejected. With a limit of 1048576, a file of
            // 1048577 bytes is rejected and one of exactly 1048576 bytes is accepted.
            if (_osAutoImportConfig.MaxFileSizeInBytes < size)
            {
                _logger.LogWarning(
                    $"Файл [{pathToFile}] не будет обработан. Его размер [{size}] больше [{_osAutoImportConfig.MaxFileSizeInBytes}]!");

                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            // Any error during the checks counts as "cannot be processed", so the file is skipped.
            _logger.LogCritical(ex, "Ошибка при попытке проверить файл на возможность работы [" + pathToFile + "]!");
            
            return false;
        }
    }
}
