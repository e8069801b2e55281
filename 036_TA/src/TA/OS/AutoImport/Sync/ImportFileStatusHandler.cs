/*
 * Decides what happens to a tracked file's record when its status changes, and when records are
 * reloaded from the buffer. OperateStatus turns a requested status into the status actually
 * stored, a flag saying whether to drop the record, and whether to count a retry. Going past the
 * configured retry limit also drops the record and moves the file into a non-imported subfolder.
 * CheckStatusWhenCacheLoading filters reloaded records and rewrites interrupted statuses into
 * retryable ones. On Success, both methods delete the file from disk and raise the success counter
 * of the organisation configured for the file's directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Const;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Models;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using Microsoft.Extensions.Logging;

namespace TA.OS.AutoImport.Sync
{
    /// <inheritdoc cref="IImportFileStatusHandler"/>
    public class ImportFileStatusHandler : IImportFileStatusHandler
    {
        private readonly ILogger<ImportFileStatusHandler> _logger;
        private readonly IOSAutoImportConfig _autoImportConfig;
        private readonly IOSImportParamsAdapter _osImportParamsAdapter;
        private readonly IOrgStatDbAdapter _orgStatService;

        /// <inheritdoc />
        public ImportFileStatusHandler(
            ILogger<ImportFileStatusHandler> logger,
            IOSAutoImportConfig autoImportConfig,
            IOSImportParamsAdapter osImportParamsAdapter,
            IOrgStatDbAdapter orgStatService)
        {
            _logger = logger;
            _autoImportConfig = autoImportConfig;
            _osImportParamsAdapter = osImportParamsAdapter;
            _orgStatService = orgStatService;
        }
        
        /// <inheritdoc />
        public bool CheckStatusWhenCacheLoading(KeyValuePair<string, ImportFileInfo> importFileInfo)
        {
            // Returns true for a record that stays in the loaded cache and false for one that is
            // logged as forgotten; some cases also rewrite the record's status in place.
            switch (importFileInfo.Value.Status)
            {
                // These statuses were interrupted mid-work, so the record is kept and its status
                // reset to WaitToTryAgain; the assignment through Value changes the stored record,
                // since ImportFileInfo is a reference type.
                case AutoImportStatus.Import:
                case AutoImportStatus.WaitToSendAfterBadTransport:
                {
                    _logger.LogInformation($"Файл [{importFileInfo.Key}] имеет статус [{importFileInfo.Value.Status}] изменим его на [{AutoImportStatus.WaitToTryAgain}]");
                    importFileInfo.Value.Status = AutoImportStatus.WaitToTryAgain;
                    return true;
                }
                // A record caught while adding native files is kept, but as
                // SuccessButWaitCheckStatus.
                case AutoImportStatus.AddNativeFiles:
                {
                    _logger.LogInformation($"Файл [{importFileInfo.Key}] имеет статус [{importFileInfo.Value.Status}] изменим его на [{AutoImportStatus.SuccessButWaitCheckStatus}]");
                    importFileInfo.Value.Status = AutoImportStatus.SuccessButWaitCheckStatus;
                    return true;
                }
                // A successful record is finished off now (success counted, file deleted) and then
                // dropped; a failed deletion throws out of this method instead of returning.
                case AutoImportStatus.Success:
                {
                    OnSuccessImport(importFileInfo.Value);
                    return false;
                }
                // These records are dropped without touching the file on disk.
                case AutoImportStatus.WaitToSend:
                case AutoImportStatus.WaitToSendRetry:
                case AutoImportStatus.ErrorWaitToReCheck:
                case AutoImportStatus.WillNotSendBecauseBadFormat:
                case AutoImportStatus.TryLaterRepeatedly:
                case AutoImportStatus.Error:
                {
                    _logger.LogWarning($"О файле [{importFileInfo.Key}] забудем ибо он имеет статус [{importFileInfo.Value.Status}]. Он будет проимпортирован позже!");
                    return false;
                }
                // Any status not listed is dropped with a warning, for example InProcessUploading,
                // NotAuthError or the UploadingError and ImportDraft error statuses.
                default:
                {
                    _logger.LogWarning($"Не описанный статус [{importFileInfo.Value.Status}] для файла [{importFileInfo.Key}]! О файле забудем!");
                    return false;
                }
                // These statuses are kept unchanged.
                case AutoImportStatus.WaitToTryAgain:
                case AutoImportStatus.CheckStatus:
                case AutoImportStatus.SuccessButWaitCheckStatus:
                case AutoImportStatus.InQueueForImportDraft:
                case AutoImportStatus.InQueueForImportDraftCheck:
                    return true;
            }
        }

        /// <inheritdoc />
        public bool OperateStatus(ImportFileInfo importFileInfo, AutoImportStatus newStatus)
        {
            _logger.LogTrace($"Проставляем статус для файла [{importFileInfo}] на [{newStatus}]");

            // WaitToSend is what gets stored whenever a case below does not set status itself; for
            // example, newStatus Error stores WaitToSend and returns true (remove).
            AutoImportStatus status = AutoImportStatus.WaitToSend;
            bool willRemove = false;
            bool addCount = false;
            switch (newStatus)
            {
                // Progress statuses are stored as given; the record is kept and the retry counter
                // is left alone.
                case AutoImportStatus.AddNativeFiles:
                case AutoImportStatus.SuccessButWaitCheckStatus:
                case AutoImportStatus.Import:
                case AutoImportStatus.WaitToTryAgain:
                case AutoImportStatus.TryLaterRepeatedly:
                case AutoImportStatus.InProcessUploading:
                case AutoImportStatus.InQueueForImportDraft:
                case AutoImportStatus.InProcessImportDraft:
                case AutoImportStatus.InQueueForImportDraftCheck:
                case AutoImportStatus.InProcessImportDraftCheck:
                {
                    status = newStatus;
                    break;
                }
                // The record is dropped and the file is left where it is.
                case AutoImportStatus.WaitToSend:
                case AutoImportStatus.WaitToSendRetry:
                case AutoImportStatus.ErrorWaitToReCheck:
                case AutoImportStatus.Error:
                case AutoImportStatus.NotAuthError:
                {
                    willRemove = true;
                    break;
                }
                case AutoImportStatus.Success:
                {
                    status = newStatus;
                    willRemove = true;
                    // A deletion failure here throws before Status is assigned, so the caller gets
                    // the exception rather than a removal.
                    OnSuccessImport(importFileInfo);
                    break;
                }
                case AutoImportStatus.WillNotSendBecauseBadFormat:
                case AutoImportStatus.UploadingError:
                case AutoImportStatus.ImportDraftError:
                case AutoImportStatus.ImportDraftCheckError:
                {
                    // Move failures are only logged, so the record is dropped even if the file did
                    // not move.
                    MoveFileToNonImported(importFileInfo.PathToFile);
                    willRemove = true;
                    break;
                }
                case AutoImportStatus.WaitToSendAfterBadTransport:
                {
                    // A bad-transport result is stored as WaitToTryAgain and counted as one more
                    // retry.
                    status = AutoImportStatus.WaitToTryAgain;
                    addCount = true;
                    break;
                }
                case AutoImportStatus.CheckStatus:
                {
                    // CheckStatus is stored as SuccessButWaitCheckStatus and counted as a retry.
                    status = AutoImportStatus.SuccessButWaitCheckStatus;
                    addCount = true;
                    break;
                }
                default:
                    // An unknown status throws before the record is changed.
                    throw new ArgumentOutOfRangeException(nameof(newStatus), newStatus, $"Не добавлен новый статус [{newStatus}]");
            }
            _logger.LogInformation($"Для файла [{importFileInfo}] установим статус [{status}] и удаления из списка обрабатываемых [{willRemove}], добавление новой попытки обработки [{addCount}]");

            importFileInfo.Status = status;
            if (addCount)
            {
                // The counter is not reset on status changes here; only the manager's
                // NullTryLaterOfOperation zeroes it. With RetryOneFileCount 3, counts 1 to 3 keep
                // the record, and the fourth counted retry drops it and moves the file.
                importFileInfo.CountInCurrentStatus++;
                if (importFileInfo.CountInCurrentStatus > _autoImportConfig.RetryOldOperation.RetryOneFileCount)
                {
                    _logger.LogWarning($"Количество повторов для файла [{importFileInfo}] больше чем нужно [{_autoImportConfig.RetryOldOperation.RetryOneFileCount}]. Файл будет удален! ");
                    willRemove = true;

                    MoveFileToNonImported(importFileInfo.PathToFile);
                }
            }

            return willRemove;
        }

        /// <summary>
        /// The success counter is raised before the file is deleted, so a failed deletion still
        /// leaves the success counted.
        /// </summary>
        private void OnSuccessImport(ImportFileInfo importFileInfo)
        {
            // Операции выполняемые при положительном добавлении
            var importParams = _osImportParamsAdapter.GetParamsForDirectory(importFileInfo.PathToDirectory);
            _orgStatService.IncrementSuccessOperationsCount(importParams.OrgId);

            RemoveFile(importFileInfo.PathToFile);
        }

        private void MoveFileToNonImported(string pathToFile)
        {
            try
            {
                _logger.LogWarning($"Переносим файл в папку не импортированных. Текущий путь до файла: [{pathToFile}]");
                
                // The non-imported folder is a subfolder, named by a constant, next to the file,
                // and is created on first use.
                var dirPath = Path.Combine(Path.GetDirectoryName(pathToFile)!, OSAutoImportConstants.NonImportedFilesDirectoryName);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                var newFilePath = Path.Combine(dirPath, Path.GetFileName(pathToFile));
                // An older file of the same name in that folder is deleted first, because
                // File.Move does not overwrite by default.
                if (File.Exists(newFilePath))
                {
                    File.Delete(newFilePath);
                }

                File.Move(pathToFile, newFilePath);
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so callers always go on as if the move
                // happened.
                _logger.LogError(exception, $"Ошибка при попытке перенести файл [{pathToFile}] в не импортированные!");
            }
        }

        private void RemoveFile(string pathToFile)
        {
            try
            {
                _logger.LogInformation($"Файл успешно импортирован. Удаляем его: {pathToFile}.");
                // A file that is already gone counts as removed without error.
                if (File.Exists(pathToFile))
                {
                    File.Delete(pathToFile);
                }
            }
            catch (Exception delException)
            {
                _logger.LogError(delException, $"Ошибка при попытке удалить файл [{pathToFile}]");
                // Unlike a failed move, a failed deletion is rethrown to the caller.
                throw;
            }
        }
    }
}
