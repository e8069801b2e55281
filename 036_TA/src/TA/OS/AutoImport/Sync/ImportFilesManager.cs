/*
 * Keeps an in-memory table, keyed by path, of the files under auto-import, with their status,
 * retry count and id. It is loaded from a buffer at construction and saved when the application
 * stops. Every public operation runs under one lock through OperateWithFileInfo, which afterwards
 * asks the buffer operator whether a save is due. Status changes are delegated to
 * IImportFileStatusHandler.OperateStatus; when that asks for removal, the record leaves the table
 * and the caller gets false. Unknown paths throw OperationOfFileNotFoundException, except in
 * CheckThatFileExist, TrySetStatusToFile and RemoveFilesFromOperated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Exceptions;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Models;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TA.OS.AutoImport.Sync
{
    /// <inheritdoc cref="IImportFilesManager"/>
    public class ImportFilesManager : IImportFilesManager
    {
        private readonly IImportFileManagerBufferOperator _importFileManagerBufferOperator;
        private readonly IImportFileStatusHandler _importFileStatusHandler;
        private readonly ILogger<ImportFilesManager> _logger;

        /// <summary>
        /// Keys are file paths exactly as callers pass them; no normalisation is done, so two
        /// spellings of one path make two entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImportFileInfo> _importFileInfos;
        /// <summary>
        /// One lock serialises every read, change and save, including the save on stop.
        /// </summary>
        private readonly object _lock = new object();

        public ImportFilesManager(
            ILogger<ImportFilesManager> logger,
            IImportFileManagerBufferOperator importFileManagerBufferOperator,
            IHostApplicationLifetime applicationLifetime,
            IImportFileStatusHandler importFileStatusHandler
        )
        {
            _logger = logger;
            _importFileManagerBufferOperator = importFileManagerBufferOperator;
            _importFileStatusHandler = importFileStatusHandler;
            // On stop the table is saved with true as the flag, while saves after operations pass
            // false.
            applicationLifetime.ApplicationStopping.Register(SaveToBufferFile);
            lock (_lock)
            {
                _importFileInfos = _importFileManagerBufferOperator.LoadFromBufferFile();
            }
        }

        /// <inheritdoc />
        public void AddNewFileOperationInfo(string pathToFile)
        {
            OperateWithFileInfo(() =>
            {
                _logger.LogTrace($"Попытка добавить файл [{pathToFile}] в список для обработки");
                // New records start as WaitToSend with a zero retry count; a path already present
                // throws FileIsAlreadyOperateException and the existing record is left untouched.
                if (!_importFileInfos.TryAdd(pathToFile, new ImportFileInfo
                {
                    PathToFile = pathToFile,
                    Status = AutoImportStatus.WaitToSend
                }))
                {
                    throw new FileIsAlreadyOperateException($"Не удалось добавить файл [{pathToFile}] в список для обработки!", pathToFile);
                }
            });
        }

        /// <inheritdoc />
        public bool CheckThatFileExist(string pathToFile)
        {
            return OperateWithFileInfo(() =>
            {
                var isContain = _importFileInfos.Keys.Contains(pathToFile);
                _logger.LogTrace($"Попытка проверить что файл [{pathToFile}] имеется в списке закончилась со значением [{isContain}]!");
                return isContain;
            });
        }

        /// <inheritdoc />
        public AutoImportStatus GetCurrentStatus(string pathToFile)
        {
            return OperateWithFileInfo(() =>
            {
                if (!_importFileInfos.TryGetValue(pathToFile, out var fileInfo))
                {
                    throw new OperationOfFileNotFoundException($"При попытке получить файл [{pathToFile}] он не был найден в словаре!", pathToFile);
                }
                return fileInfo.Status;
            });
        }

        /// <inheritdoc />
        public List<ImportFileInfo> GetAllFilesWithStatus(AutoImportStatus expectedStatus, bool onlyNotFirstTime)
        {
            return OperateWithFileInfo(() =>
            {
                Func<KeyValuePair<string, ImportFileInfo>, bool> filter;
                // With onlyNotFirstTime, only records counted as retried since the last reset
                // match; for example, a WaitToTryAgain record reached by a bad-transport retry
                // (count 1) matches, while one set to WaitToTryAgain directly (count 0) does not.
                if (onlyNotFirstTime)
                {
                    filter = q => q.Value.Status == expectedStatus && q.Value.CountInCurrentStatus != 0;
                }
                else
                {
                    filter = q => q.Value.Status == expectedStatus;
                }
                // The list holds the tracked record objects themselves, not copies.
                var result = _importFileInfos.Where(filter).Select(q => q.Value).ToList();
                _logger.LogInformation($"Для статуса [{expectedStatus}] и необходимости получать только не первые обработки в значении [{onlyNotFirstTime}] найдено данных в количестве [{result.Count}]");
                return result;
            });
        }

        /// <inheritdoc />
        public bool SetStatusToFile(string pathToFile, AutoImportStatus status)
        {
            return OperateWithFileInfo(() =>
            {
                if (!_importFileInfos.TryGetValue(pathToFile, out var importFileInfo))
                {
                    _logger.LogWarning($"Запрошена смена статуса (на [{status}]) для файла [{pathToFile}], которого нет!");
                    throw new OperationOfFileNotFoundException($"Файла [{pathToFile}] не существует и его статус сменить не возможно!", pathToFile);
                }
                // Returns true if the record is kept and false if the status handler had it
                // removed.
                return ChangeStatus(importFileInfo, status);
            });
        }

        /// <summary>
        /// Like SetStatusToFile, but a missing path returns false instead of throwing; false also
        /// means the record was removed, so callers cannot tell the two apart.
        /// </summary>
        public bool TrySetStatusToFile(string pathToFile, AutoImportStatus status)
        {
            return OperateWithFileInfo(() =>
            {
                if (!_importFileInfos.TryGetValue(pathToFile, out var importFileInfo))
                {
                    _logger.LogWarning($"Запрошена смена статуса (на [{status}]) для файла [{pathToFile}], которого нет!");
                    return false;
                }
                return ChangeStatus(importFileInfo, status);
            });
        }

        /// <inheritdoc />
        public void SetOsIdSuccess(string pathToFile, Guid osFileId)
        {
            OperateWithFileInfo(() =>
            {
                if (!_importFileInfos.TryGetValue(pathToFile, out var importFileInfo))
                {
                    _logger.LogWarning($"Запрошена проставление id (на [{osFileId}]) для файла [{pathToFile}], которого нет!");
                    throw new OperationOfFileNotFoundException($"Файла [{pathToFile}] не существует и его id установить не возможно!", pathToFile);
                }

                // Only the id changes; status and retry count stay as they were.
                importFileInfo.Id = osFileId;
            });
        }

        /// <inheritdoc />
        public void NullTryLaterOfOperation(string pathToFile)
        {
            OperateWithFileInfo(() =>
            {
                if (!_importFileInfos.TryGetValue(pathToFile, out var importFileInfo))
                {
                    _logger.LogWarning($"Для обнуления запрошен файл, которого нет: [{pathToFile}]!");
                    throw new OperationOfFileNotFoundException($"Файла [{pathToFile}] не существует и его id установить не возможно!", pathToFile);
                }

                // Resetting the count makes the next counted retry start again at 1 against the
                // limit.
                importFileInfo.CountInCurrentStatus = 0;
            });
        }

        /// <inheritdoc />
        public void RemoveFilesFromOperated(string pathToDir)
        {
            OperateWithFileInfo(() =>
            {
                try
                {
                    // Matches on each record's PathToDirectory, and builds the list before
                    // removing so the dictionary is not changed while it is being filtered; errors
                    // are logged and swallowed.
                    List<KeyValuePair<string, ImportFileInfo>> fileToDeleting = _importFileInfos.Where(q => q.Value.PathToDirectory == pathToDir).ToList();
                    foreach (KeyValuePair<string, ImportFileInfo> keyValuePair in fileToDeleting)
                    {
                        _importFileInfos.Remove(keyValuePair.Key, out var val);
                    }
                    _logger.LogInformation($"Была удалена информация о [{fileToDeleting.Count}] файлах которые были в обработке!");
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, $"Ошибка при очистке данных об отправках в процессе для директории [{pathToDir}]");
                }
            });
        }

        #region Save Buffer

        private void SaveToBufferFile()
        {
            lock (_lock)
            {
                _importFileManagerBufferOperator.SaveToBufferFile(_importFileInfos, true);
            }
        }

        /// <summary>
        /// The save check sits in finally, so it runs even when the operation throws, and still
        /// inside the lock.
        /// </summary>
        private void OperateWithFileInfo(Action operationAction)
        {
            lock (_lock)
            {
                try
                {
                    operationAction.Invoke();
                }
                finally
                {
                    if (_importFileManagerBufferOperator.IsSaveNowNeed())
                    {
                        _importFileManagerBufferOperator.SaveToBufferFile(_importFileInfos, false);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the void overload, but passes back the operation's result.
        /// </summary>
        private T OperateWithFileInfo<T>(Func<T> operationAction)
        {
            lock (_lock)
            {
                try
                {
                    return operationAction.Invoke();
                }
                finally
                {
                    if (_importFileManagerBufferOperator.IsSaveNowNeed())
                    {
                        _importFileManagerBufferOperator.SaveToBufferFile(_importFileInfos, false);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Inverts the handler's answer: true from OperateStatus means remove, so the record is
        /// dropped by its PathToFile and false is returned.
        /// </summary>
        private bool ChangeStatus(ImportFileInfo importFileInfo, AutoImportStatus status)
        {
            bool result = true;
            if (_importFileStatusHandler.OperateStatus(importFileInfo, status))
            {
                result = false;
                var isRemoveFileInfoFromDictionary = _importFileInfos.Remove(importFileInfo.PathToFile, out var importFileInfoRemove);
                _logger.LogInformation($"Результат удаления из словаря [{isRemoveFileInfoFromDictionary}] описания [{importFileInfoRemove}]");
            }
            return result;
        }
    }
}
