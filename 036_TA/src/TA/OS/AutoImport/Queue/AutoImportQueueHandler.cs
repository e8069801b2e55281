/*
 * Moves each queued file through three stages against the import handler: upload, import draft
 * creation and draft status check, each fed by its own named queue. Every stage first requires the
 * file's status in the files manager to be the matching "in queue" status and moves it to the "in
 * process" one. It then runs the operation, records a new status from the result and, on success,
 * enqueues the file for the next stage. The status thus guards all three stages, so a stale or
 * duplicate queue item is dropped with a warning. Authorization failures stop the organization's
 * import permanently, and other exceptions mark the file with an error status.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Const;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Exceptions;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Api;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Models.OsImportHandler;
using TA.OS.AutoImport.Abstractions.Models.Parameters;
using TA.Services.Interfaces.Queue;

namespace TA.OS.AutoImport.Queue
{
    /// <inheritdoc />
    public class AutoImportQueueHandler : IAutoImportQueueHandler
    {
        private readonly IOSImportHandler _osImportHandler;
        private readonly ILogger<AutoImportQueueHandler> _logger;
        private readonly IImportFilesManager _importFilesManager;
        private readonly IAutoImport _autoImport;

        /// <summary>
        /// The three queues are looked up by name in the constructor; two share the
        /// ImportDraftParams type, so only the names keep them apart.
        /// </summary>
        private readonly IQueueHandler<OSFileParams> _queueUploadHandler;
        private readonly IQueueHandler<ImportDraftParams> _queueImportDraftHandler;
        private readonly IQueueHandler<ImportDraftParams> _queueCheckImportDraftStatusHandler;
        /// <summary>
        /// Makes StartHandler and StopHandler idempotent, so each handler is added to and removed
        /// from its event at most once per start.
        /// </summary>
        private bool _started;

        

        /// <inheritdoc />
        public AutoImportQueueHandler(
            IOSImportHandler osImportHandler,
            ILogger<AutoImportQueueHandler> logger,
            IQueueHandlersProvider queueHandlersProvider,
            IImportFilesManager importFilesManager,
            IAutoImport autoImport)
        {
            _osImportHandler = osImportHandler;
            _logger = logger;
            _importFilesManager = importFilesManager;
            _autoImport = autoImport;
            _queueUploadHandler = queueHandlersProvider.GetQueueHandler<OSFileParams>(QueueHandlersNames.Upload);
            _queueImportDraftHandler =
                queueHandlersProvider.GetQueueHandler<ImportDraftParams>(QueueHandlersNames.ImportDraft);
            _queueCheckImportDraftStatusHandler =
                queueHandlersProvider.GetQueueHandler<ImportDraftParams>(QueueHandlersNames.CheckImportDraftStatus);
            _started = false;
        }

        /// <inheritdoc />
        public void StartHandler()
        {
            if (_started)
            {
                return;
            }

            _queueUploadHandler.HandleElement += Upload;
            _queueImportDraftHandler.HandleElement += ImportDraft;
            _queueCheckImportDraftStatusHandler.HandleElement += CheckImportDraftStatus;
            _started = true;
        }

        /// <inheritdoc />
        public void StopHandler()
        {
            if (!_started)
            {
                return;
            }

            _queueUploadHandler.HandleElement -= Upload;
            _queueImportDraftHandler.HandleElement -= ImportDraft;
            _queueCheckImportDraftStatusHandler.HandleElement -= CheckImportDraftStatus;
            _started = false;
        }

        private async Task Upload(OSFileParams parameters)
        {
            const OperationType operationType = OperationType.Upload;
            await CatchException(
                parameters.PathToFile, operationType, async () =>
                {
                    UploadResult result;
                    // The stream is disposed before the status change and enqueue below, so the
                    // file is no longer open when the next stage runs; only the file name, without
                    // its directory, is sent.
                    await using (FileStream fileStream = File.OpenRead(parameters.PathToFile))
                    {
                        string filename = Path.GetFileName(fileStream.Name);
                        result = await _osImportHandler.Upload(
                                     fileStream, filename, parameters.ImportParams,
                                     parameters.CancellationToken);
                    }

                    // The status becomes InQueueForImportDraft before the element is enqueued, so
                    // the ImportDraft stage's status check passes; the returned id is stored for
                    // the file and carried on as FileId.
                    if (CheckOperateNext(parameters.PathToFile, result.Result, operationType))
                    {
                        _importFilesManager.SetOsIdSuccess(parameters.PathToFile, result.Id);
                        _queueImportDraftHandler.AddToQueue(new ImportDraftParams(
                                                                result.Id, parameters));
                    }
                });
        }

        private async Task ImportDraft(ImportDraftParams parameters)
        {
            const OperationType operationType = OperationType.ImportDraft;
            await CatchException(
                parameters.PathToFile, operationType, async () =>
                {
                    OperationResult importDraftResult = await _osImportHandler.ImportDraftAsync(
                                                            parameters.FileId,
                                                            parameters.ImportParams,
                                                            parameters.CancellationToken);
                    if (CheckOperateNext(parameters.PathToFile, importDraftResult, operationType))
                    {
                        // The same parameters are passed on because the status check needs the
                        // same FileId and import settings.
                        _queueCheckImportDraftStatusHandler.AddToQueue(parameters);
                    }
                });
        }

        private async Task CheckImportDraftStatus(ImportDraftParams parameters)
        {
            const OperationType operationType = OperationType.CheckImportDraftStatus;
            await CatchException( parameters.PathToFile, operationType, async () =>
                {
                    OperationResult importDraftResult = await _osImportHandler.CheckImportDraftStatus(
                                                            parameters.FileId,
                                                            parameters.ImportParams,
                                                            parameters.CancellationToken);
                    // Last stage: the result only updates the status and nothing is enqueued.
                    CheckOperateNext(parameters.PathToFile, importDraftResult, operationType);
                });
        }

        /// <summary>
        /// Wraps one stage. A failed status check returns quietly after the warning logged by
        /// CheckAndMoveOperationStatus. Exceptions thrown by the check or the operation are caught
        /// here instead of reaching the queue.
        /// </summary>
        private async Task CatchException(string pathToFile, OperationType operationType, Func<Task> func)
        {
            try
            {
                if (!CheckAndMoveOperationStatus(pathToFile, operationType))
                    return;
                await func.Invoke();
            }
            catch (AuthFailedException e)
            {
                // An AuthFailedException, such as the one raised when a token refresh fails, marks
                // the file NotAuthError and permanently stops auto import for the organization
                // named in the exception, with ReAuthRequired.
                _logger.LogWarning(e,
                    $"При обработке операции типа [{operationType}] для файла [{pathToFile}] возникла ошибка авторизации");
                _importFilesManager.SetStatusToFile(pathToFile, AutoImportStatus.NotAuthError);
                _autoImport.StopAutoImportForever(e.OrgId, AutoImportProblem.ReAuthRequired);
            }
            catch (Exception e)
            {
                _logger.LogError(e,
                    $"Ошибка при работе c файлом [{pathToFile}] при работе по [{operationType}] ");
                // Any other failure, including an operation type with no mapping, leaves the file
                // with Error status.
                _importFilesManager.TrySetStatusToFile(pathToFile, AutoImportStatus.Error);
            }
        }

        private bool CheckAndMoveOperationStatus(string pathToFile, OperationType operationType)
        {
            AutoImportStatus currentStatus = _importFilesManager.GetCurrentStatus(pathToFile);

            // The && short-circuits, so the status changes only when the current one matches; the
            // result is false if the status is wrong or SetStatusToFile returns false. For
            // example, an Upload item whose file is already InProcessUploading is skipped.
            bool result = operationType switch
                          {
                              OperationType.Upload =>
                                  currentStatus == AutoImportStatus.InQueueForUpload &&
                                  _importFilesManager.SetStatusToFile(
                                      pathToFile, AutoImportStatus.InProcessUploading),
                              OperationType.ImportDraft =>
                                  currentStatus == AutoImportStatus.InQueueForImportDraft &&
                                  _importFilesManager.SetStatusToFile(
                                      pathToFile, AutoImportStatus.InProcessImportDraft),
                              OperationType.CheckImportDraftStatus =>
                                  currentStatus == AutoImportStatus.InQueueForImportDraftCheck &&
                                  _importFilesManager.SetStatusToFile(
                                      pathToFile, AutoImportStatus.InProcessImportDraftCheck),
                              _ => throw new ArgumentOutOfRangeException(
                                  $"Для типа операции [{operationType}] не определено поведение по смене дальнейшего статуса")
                          };

            if (!result)
                _logger.LogWarning(
                    $"Для файла [{pathToFile}] переданного для операции [{operationType}] имеется неправильный статус [{currentStatus}]. Обработка файла остановлена!");

            return result;
        }


        /// <summary>
        /// Maps an operation result to the file's next status and tells the caller whether to
        /// enqueue the next stage. Success moves the file to the next stage's queue status, or to
        /// ImportDraftSuccess after the status check. TryLater sets TryLater, and Error sets the
        /// stage's own error status. Only a Success of Upload or ImportDraft can return true.
        /// </summary>
        private bool CheckOperateNext(string path, OperationResult operationResult, OperationType operationType)
        {
            bool operationNext;
            AutoImportStatus newStatus;
            switch (operationResult)
            {
                case OperationResult.Success:
                    operationNext = true;
                    newStatus = operationType switch
                                {
                                    OperationType.Upload         => AutoImportStatus.InQueueForImportDraft,
                                    OperationType.ImportDraft    => AutoImportStatus.InQueueForImportDraftCheck,
                                    OperationType.CheckImportDraftStatus => AutoImportStatus.ImportDraftSuccess,
                                    _ => throw new ArgumentOutOfRangeException(nameof(operationType), operationType,
                                        $"Не указан тип операции для обработки [{operationType}]")
                                };
                    // Success of the final stage ends the pipeline, so the status is set but
                    // nothing more is queued.
                    if (operationType == OperationType.CheckImportDraftStatus)
                        operationNext = false;
                    // Called on every successful stage and on no other result.
                    _importFilesManager.NullTryLaterOfOperation(path);
                    break;
                case OperationResult.TryLater:
                    operationNext = false;
                    newStatus = AutoImportStatus.TryLater;
                    break;
                case OperationResult.Error:
                    operationNext = false;
                    newStatus = operationType switch
                                {
                                    OperationType.Upload         => AutoImportStatus.UploadingError,
                                    OperationType.ImportDraft    => AutoImportStatus.ImportDraftError,
                                    OperationType.CheckImportDraftStatus => AutoImportStatus.ImportDraftCheckError,
                                    _ => throw new ArgumentOutOfRangeException(nameof(operationType), operationType,
                                        $"Не указан тип операции для обработки [{operationType}]")
                                };
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(operationType), operationType,
                        $"Не указан тип операции для результата работы [{operationResult}]");
            }

            bool resultWorkWithFile = _importFilesManager.SetStatusToFile(path, newStatus);

            // Returns true only when SetStatusToFile returned true and a next stage is wanted. Any
            // disagreement between the two, such as TryLater with SetStatusToFile returning true,
            // is logged as critical and returns false.
            if (resultWorkWithFile != operationNext)
            {
                _logger.LogCritical(
                    $"Не ожиданное поведение при смене статуса работы над файлом [{path}]. Смена статуса вернула [{resultWorkWithFile}] при этом необходимость дальнейшей обработки по мнению вызывающей стороны [{operationNext}]");
                return false;
            }


            return resultWorkWithFile;
        }
    }
}
