/*
 * Sends auto-import work to three queue handlers, each fetched once by name from a provider: file
 * uploads, draft imports and draft status checks. An upload first registers the file's path with
 * the import files manager and only then enqueues it. If enqueuing throws, the error is logged and
 * the file is marked Error through the manager, which drops its tracking record. Draft import and
 * status check go straight to their queues, with no registration and no error handling.
 */
using System;
using TA.OS.AutoImport.Abstractions.Interfaces;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Queue;
using TA.OS.AutoImport.Abstractions.Const;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
using TA.OS.AutoImport.Abstractions.Models.Parameters;

namespace TA.OS.AutoImport.Queue
{
    /// <inheritdoc cref="IAutoImportQueueAdapter"/>
    public class AutoImportQueueAdapter : IAutoImportQueueAdapter
    {
        private readonly IQueueHandler<OSFileParams> _queueUploadHandler;
        private readonly IQueueHandler<ImportDraftParams> _queueImportDraftHandler;
        private readonly IQueueHandler<ImportDraftParams> _queueCheckImportDraftStatusHandler;
        private readonly ILogger<AutoImportQueueAdapter> _logger;
        private readonly IImportFilesManager _importFilesManager;

        public AutoImportQueueAdapter(
            IQueueHandlersProvider queueHandlersProvider,
            IImportFilesManager importFilesManager,
            ILogger<AutoImportQueueAdapter> logger
            )
        {
            // Handlers are resolved once, here; the draft and status-check handlers share the
            // ImportDraftParams type and differ only by name.
            _queueUploadHandler = queueHandlersProvider.GetQueueHandler<OSFileParams>(QueueHandlersNames.Upload);
            _queueImportDraftHandler = queueHandlersProvider.GetQueueHandler<ImportDraftParams>(QueueHandlersNames.ImportDraft);
            _queueCheckImportDraftStatusHandler = queueHandlersProvider.GetQueueHandler<ImportDraftParams>(QueueHandlersNames.CheckImportDraftStatus);
            _logger = logger;
            _importFilesManager = importFilesManager;
        }
        
        /// <inheritdoc />
        public void UploadDocument(OSFileParams parameters)
        {
            // Registration sits outside the try, so if it throws nothing is enqueued and the
            // exception reaches the caller; ImportFilesManager throws for a path it already
            // tracks.
            _importFilesManager.AddNewFileOperationInfo(parameters.PathToFile);
            try
            {
                _queueUploadHandler.AddToQueue(parameters);
            }
            catch (Exception)
            {
                _logger.LogError($"Ошибка при добавлении в очередь элемента: [{parameters}]");
                // With ImportFileStatusHandler, Error maps to removal without moving the file, so
                // the record is dropped while the file stays where it was.
                _importFilesManager.SetStatusToFile(parameters.PathToFile, AutoImportStatus.Error);
            }
        }

        /// <inheritdoc />
        public void ImportDraft(ImportDraftParams parameters)
        {
            // No registration and no catch here, so any exception from AddToQueue reaches the
            // caller.
            _queueImportDraftHandler.AddToQueue(parameters);
        }

        /// <inheritdoc />
        public void CheckImportDraftStatus(ImportDraftParams parameters)
        {
            _queueCheckImportDraftStatusHandler.AddToQueue(parameters);
        }
    }
}
