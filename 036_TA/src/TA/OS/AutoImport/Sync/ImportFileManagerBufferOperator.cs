/*
 * Keeps the import file table, a concurrent dictionary keyed by file path, in a hidden JSON file
 * in the executable folder so the table outlasts a restart. LoadFromBufferFile reads and filters
 * that file at start. SaveToBufferFile overwrites the file, or deletes it when the table is empty.
 * IsSaveNowNeed tells the caller when the configured save interval has passed. The two share one
 * stopwatch: a successful save restarts it, and the first IsSaveNowNeed call on a stopped
 * stopwatch only starts it.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Const;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Models;
using BelsaNia.Interfaces.SystemInfo;

// ReSharper disable InvertIf

namespace TA.OS.AutoImport.Sync;

/// <inheritdoc />
public class ImportFileManagerBufferOperator : IImportFileManagerBufferOperator
{
    private readonly IOSAutoImportConfig _autoImportConfig;
    private readonly IOSImportParamsAdapter _importParamsAdapter;
    private readonly ILogger<ImportFileManagerBufferOperator> _logger;
    private readonly IImportFileStatusHandler _importFileStatusHandler;
    /// <summary>
    /// Measures the time since the last successful save and stays stopped until IsSaveNowNeed or
    /// SaveToBufferFile first starts it.
    /// </summary>
    private readonly Stopwatch _saveTimeStopwatch;
    private readonly string _pathToBufferFile;

    public ImportFileManagerBufferOperator(
        IOSAutoImportConfig autoImportConfig,
        IFolderInfo folderInfo,
        ILogger<ImportFileManagerBufferOperator> logger,
        IOSImportParamsAdapter importParamsAdapter, 
        IImportFileStatusHandler importFileStatusHandler)
    {
        _autoImportConfig = autoImportConfig;
        _logger = logger;
        _importParamsAdapter = importParamsAdapter;
        _importFileStatusHandler = importFileStatusHandler;

        _saveTimeStopwatch = new Stopwatch();

        _pathToBufferFile = Path.Combine(folderInfo.ExecutableFolder, OSAutoImportConstants.SaveFileName);
    }

    /// <inheritdoc />
    public ConcurrentDictionary<string, ImportFileInfo> LoadFromBufferFile()
    {
        // This table is returned in every case, so callers get an empty table when the file is
        // missing, empty or unreadable.
        var resultObject = new ConcurrentDictionary<string, ImportFileInfo>();

        if (!File.Exists(_pathToBufferFile))
        {
            return resultObject;
        }

        try
        {
            var currentFileInfo = File.ReadAllText(_pathToBufferFile);

            // An empty file is deleted, so later loads find no file instead of warning about it
            // again.
            if (string.IsNullOrEmpty(currentFileInfo))
            {
                _logger.LogWarning($"Содержимое файла [{_pathToBufferFile}] пустое! Удалим его!");
                File.Delete(_pathToBufferFile);
                return resultObject;
            }

            var buffer = currentFileInfo.JsonDeserialize<ConcurrentDictionary<string, ImportFileInfo>>();
            // Only entries that pass CheckBuffer are copied into resultObject. If an exception
            // stops the check partway, the entries added so far are still returned.
            CheckBuffer(buffer, resultObject);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "При попытке чтения и обработки конфига произошла ошибка. Данные будут проигнорированы!");
        }

        return resultObject;
    }

    /// <inheritdoc />
    public void SaveToBufferFile(ConcurrentDictionary<string, ImportFileInfo> currentInfo, bool onClose = false)
    {
        try
        {
            // An empty table is not written. An older file is deleted instead, so a later load
            // cannot bring back entries that are gone.
            if (currentInfo.IsEmpty)
            {
                _logger.LogInformation(
                    "Сохранять в буфер не будем, ибо нечего. Проверим, что файл есть, и удалим его.");

                if (!File.Exists(_pathToBufferFile))
                {
                    _logger.LogInformation("Файл не найден.");
                    return;
                }
                
                File.Delete(_pathToBufferFile);
                
                _logger.LogInformation("Файл найден и удален.");

                return;
            }

            _logger.LogInformation($"Начинаем сохранять во временный буфер файл данные о результате работы автоимпорта! На закрытии [{onClose}]!");

            // On close, each entry whose count is 0 is saved as 1, and this changes the caller's
            // objects too: counts 0 and 2 become 1 and 2.
            if (onClose)
            {
                foreach (var kvp in currentInfo)
                {
                    if (kvp.Value.CountInCurrentStatus == 0)
                    {
                        kvp.Value.CountInCurrentStatus = 1;
                    }
                }
            }

            var serializedBuffer = currentInfo.JsonSerialize(true);
        
            // The writer is disposed at the end of the try block, which flushes the JSON to disk.
            using var sw = OpenBufferFile();
            sw.WriteLine(serializedBuffer);
            
            // The stopwatch is restarted only after a successful write. After a failed write it
            // keeps running, so IsSaveNowNeed goes on returning true once the interval is over.
            _saveTimeStopwatch.Restart();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Ошибка при попытке сохранения в буферный файл!");
        }
    }

    /// <inheritdoc />
    public bool IsSaveNowNeed()
    {
        // While the stopwatch has never run, this call only starts it and returns false, so the
        // earliest save comes one full interval later.
        if (!_saveTimeStopwatch.IsRunning)
        {
            _saveTimeStopwatch.Start();
            return false;
        }

        return _saveTimeStopwatch.Elapsed > _autoImportConfig.ImportFilesManager.SaveTimeInterval;
    }

    /// <summary>
    /// Each key is treated as a file path. An entry is kept only if the file still exists, its
    /// directory has import parameters, and the status handler accepts it during loading. TryAdd
    /// ignores a key that is already in resultObject.
    /// </summary>
    private void CheckBuffer(ConcurrentDictionary<string, ImportFileInfo> currentFileInfo, ConcurrentDictionary<string, ImportFileInfo> resultObject)
    {
        if (currentFileInfo.IsEmpty)
        {
            return;
        }

        foreach (var kvp in currentFileInfo)
        {
            if (!File.Exists(kvp.Key))
            {
                _logger.LogWarning($"В словаре старых данных найдена информация о файле [{kvp.Key}], " +
                         $"которого в системе не удалось найти. Обрабатывать его не будем!");
                continue;
            }

            if (!_importParamsAdapter.CheckDirectoryOfFileCanOperate(kvp.Key))
            {
                _logger.LogWarning($"Обработать файл не сможем [{kvp.Key}]. Для него не найдено параметров для автоимпорта!");
                continue;
            }

            if (_importFileStatusHandler.CheckStatusWhenCacheLoading(kvp))
            {
                _logger.LogInformation($"Из кэша добавляем файл c описанием [{kvp.Value}]");

                resultObject.TryAdd(kvp.Key, kvp.Value);
            }
        }
    }

    private StreamWriter OpenBufferFile()
    {
        // Truncate empties an existing file in place and keeps its attributes; CreateNew is used
        // only when no file exists yet.
        var fileMode = File.Exists(_pathToBufferFile)
            ? FileMode.Truncate
            : FileMode.CreateNew;

        var fileStream = new FileStream(_pathToBufferFile, fileMode, FileAccess.ReadWrite);
        // The Hidden flag is added after every open, so a file created from scratch is hidden as
        // well.
        File.SetAttributes(_pathToBufferFile, File.GetAttributes(_pathToBufferFile) | FileAttributes.Hidden);
        
        return new StreamWriter(fileStream);
    }
}
