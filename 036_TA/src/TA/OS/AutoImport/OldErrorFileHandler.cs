/*
 * Puts files back into the import queue if they were left in an intermediate status. Files with
 * status ImportDraftAdded go to ImportDraft, and files with status UploadedDraftFilling go to
 * CheckImportDraftStatus. For each file, the import params are looked up from the file's path,
 * then packed with the file id and the cancellation token. A failure for one file is logged and
 * the other files still run. A failure for a whole status is logged and counts as zero files.
 */
using System;
using System.Linq;
using System.Threading;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Models;
using TA.OS.AutoImport.Abstractions.Models.Parameters;

namespace TA.OS.AutoImport;

/// <inheritdoc cref="IOldErrorFileHandler"/>
public class OldErrorFileHandler : IOldErrorFileHandler
{
    /// <inheritdoc cref="IAutoImportQueueAdapter"/>
    private readonly IAutoImportQueueAdapter _autoImportQueueAdapter;
    /// <inheritdoc cref="ILogger{TCategoryName}"/>
    private readonly ILogger<OldErrorFileHandler> _logger;
    /// <inheritdoc cref="IImportFilesManager"/>
    private readonly IImportFilesManager _importFilesManager;
    /// <inheritdoc cref="IOSImportParamsAdapter"/>
    private readonly IOSImportParamsAdapter _importParamsAdapter;

    public OldErrorFileHandler(IAutoImportQueueAdapter autoImportQueueAdapter, ILogger<OldErrorFileHandler> logger,
        IImportFilesManager importFileStatusHandler, IOSImportParamsAdapter importParamsAdapter)
    {
        _autoImportQueueAdapter = autoImportQueueAdapter;
        _logger = logger;
        _importFilesManager = importFileStatusHandler;
        _importParamsAdapter = importParamsAdapter;
    }

    /// <inheritdoc />
    public void HandleFiles(CancellationToken cancellationToken)
    {
        // The FillDocument pass runs fully before the WaitingForFillDocument pass, and each
        // returns its own count for the summary log.
        var draftPrepareCount = HandleFilesWithOperation(OperationType.FillDocument,  cancellationToken);
        var draftStatusWaitCount = HandleFilesWithOperation(OperationType.WaitingForFillDocument,  cancellationToken);

        _logger.LogInformation($"Всего было повторно обработано файлов со статусом " +
                               $"[{OperationType.FillDocument}]=[{draftPrepareCount}], " +
                               $"[{OperationType.WaitingForFillDocument}]=[{draftStatusWaitCount}]");
    }

    /// <summary>
    /// <inheritdoc cref="HandleFiles"/> с учетом типа операции
    /// </summary>
    /// <param name="operationType">Тип операции</param>
    /// <param name="cancellationToken"><inheritdoc cref="CancellationToken"/></param>
    /// <returns>Количество обработанных документов</returns>
    private int HandleFilesWithOperation(OperationType operationType, CancellationToken cancellationToken)
    {
        // Stays 0 if the status lookup or the file query throws.
        int result = 0;
        try
        {
            var status = GetStatusByOperationType(operationType);
            var draftPrepareFileInfos = _importFilesManager.GetAllFilesWithStatus(status, true);

            // Returns early with 0 when no file has the status.
            if (!draftPrepareFileInfos.Any())
            {
                return result;
            }

            foreach (var fileInfo in draftPrepareFileInfos)
            {
                HandleFileInfo(operationType, fileInfo, cancellationToken);
            }

            // Counts every file found, including those whose queueing failed, because
            // HandleFileInfo catches its own errors. If 5 files are found and 1 fails, the result
            // is still 5.
            result = draftPrepareFileInfos.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"При повторной обработке файлов со статусом [{operationType}] возникла ошибка!");
        }

        return result;
    }
    
    /// <summary>
    /// Получить статус с учетом типа операции
    /// </summary>
    /// <param name="operationType"><inheritdoc cref="OperationType"/></param>
    /// <returns>Статус обработки файла <see cref="AutoImportStatus"/></returns>
    /// <exception cref="InvalidOperationException">Для указанного типа операции нельзя определить статус</exception>
    private static AutoImportStatus GetStatusByOperationType(OperationType operationType)
    {
        // Only these two operation types have a status. Any other type throws here, and
        // HandleFilesWithOperation logs it and returns 0.
        return operationType switch
        {
            OperationType.FillDocument => AutoImportStatus.ImportDraftAdded,
            OperationType.WaitingForFillDocument => AutoImportStatus.UploadedDraftFilling,
            _ => throw new InvalidOperationException(
                $"Не предусмотрена повторная обработка для статуса [{operationType}]")
        };
    }

    /// <summary>
    /// Провести операцию над информацией о файле
    /// </summary>
    /// <param name="operationType">Какую операцию мы выполняем</param>
    /// <param name="importFileInfo">Описание файла</param>
    /// <param name="cancellationToken">Отмена работы</param>
    private void HandleFileInfo(OperationType operationType, ImportFileInfo importFileInfo,
        CancellationToken cancellationToken)
    {   
        try
        {
            // The params lookup happens before the switch, so a lookup failure is logged with the
            // file path and the file is skipped.
            var queueInfo = GenerateQueueInfo(importFileInfo, cancellationToken);
            
            switch (operationType)
            {
                case OperationType.FillDocument:
                    _autoImportQueueAdapter.ImportDraft(queueInfo);
                    break;
                case OperationType.WaitingForFillDocument:
                    _autoImportQueueAdapter.CheckImportDraftStatus(queueInfo);
                    break;
                default:
                    throw new InvalidOperationException(
                        $"Не предусмотрена повторная обработка для статуса [{operationType}]. Описание переданного файла - [{importFileInfo}]");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "При попытке добавить файл [" + importFileInfo.PathToFile + "] в очередь возникла ошибка!");
        }
    }


    /// <summary>
    /// Сгенерировать описание очереди на основе информации о файле
    /// </summary>
    /// <param name="importFileInfo"><inheritdoc cref='ImportFileInfo'/></param>
    /// <param name="cancellationToken"><inheritdoc cref="CancellationToken"/></param>
    /// <returns>Информация о добавлении в очередь <see cref="ImportDraftParams"/></returns>
    private ImportDraftParams GenerateQueueInfo(
        ImportFileInfo importFileInfo, CancellationToken cancellationToken)
    {
        // Params are found from the folder the file lives in, not from a stored organization id.
        var importParams = _importParamsAdapter.GetParamsForFileInDirectory(importFileInfo.PathToFile);

        // FileId carries the stored record id, so the queue works on the existing record.
        return new ImportDraftParams
        {
            CancellationToken = cancellationToken,
            ImportParams = importParams,
            PathToFile = importFileInfo.PathToFile,
            FileId = importFileInfo.Id
        };
    }
}
