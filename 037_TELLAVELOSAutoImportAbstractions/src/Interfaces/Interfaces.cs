using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Models;
using TA.OS.AutoImport.Abstractions.Models.DB;
using TA.OS.AutoImport.Abstractions.Models.OsImportHandler;
using TA.OS.AutoImport.Abstractions.Models.Parameters;
using TA.OS.AutoImport.Abstractions.Models.Responses;

namespace TA.OS.AutoImport.Abstractions.Interfaces
{
    /// <summary>Starts and stops auto-import of organisations.</summary>
    public interface IAutoImport
    {
        bool IsAutoImportActive { get; }
        void StartAllAutoImportForNormalOrg();
        StartAutoImportResult StartAutoImport(OrgData orgData);
        void StopAllAutoImport();
        void StopAutoImport(Guid orgId);
        /// <summary>Stops the organisation, marks the problem in the database and tells the user.</summary>
        void StopAutoImportForever(Guid orgId, AutoImportProblem problem);
    }

    public interface IAutoImportStarter
    {
        Task StartAutoImport(CancellationToken cancellationToken);
    }

    /// <summary>Subscribes the upload, draft import and status check steps to their queues.</summary>
    public interface IAutoImportQueueHandler
    {
        void StartHandler();
        void StopHandler();
    }

    public interface IAutoImportQueueAdapter
    {
        void UploadDocument(OSFileParams parameters);
        void ImportDraft(ImportDraftParams parameters);
        void CheckImportDraftStatus(ImportDraftParams parameters);
    }

    /// <summary>One step of a file's import against the operator's API, with the organisation's token.</summary>
    public interface IOSImportHandler
    {
        Task<UploadResult> Upload(Stream content, string fileName, IOSImportParams importParams, CancellationToken cancellationToken);
        Task<OperationResult> ImportDraftAsync(Guid fileId, IOSImportParams importParams, CancellationToken cancellationToken);
        Task<OperationResult> CheckImportDraftStatus(Guid fileId, IOSImportParams importParams, CancellationToken cancellationToken);
    }

    /// <summary>Queues again the files whose draft import or status check was left over.</summary>
    public interface IOldErrorFileHandler
    {
        void HandleFiles(CancellationToken cancellationToken);
    }

    public interface IDirectoryPreparer
    {
        DirectoryPreparationResult PrepareDirectory(string path);
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Api
{
    /// <summary>The operator's import API.</summary>
    public interface IOSApiWorker
    {
        Task<CommonResponse> ImportDraft(Guid id, string authToken, CancellationToken cancellationToken);
        Task<CommonResponse> ImportDraftAsync(Guid id, string authToken, CancellationToken cancellationToken);
        Task<ImportStatusResponse> CheckImportStatus(Guid id, string authToken, CancellationToken cancellationToken);
        Task<UploadResponse> UploadChunk(ChunkParams chunkParams, string authToken, CancellationToken cancellationToken);
        Task<UploadResponse> UploadFile(Stream content, string fileName, string authToken, CancellationToken cancellationToken);
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Configs
{
    /// <summary>The "OSAutoImportConfig" section of the agent's settings.</summary>
    public interface IOSAutoImportConfig
    {
        bool IsEnabled { get; }
        long MaxFileSizeInBytes { get; }
        long MaxIndivisibleFileSize { get; }
        long ChunkSize { get; }
        bool KeepOriginalFileName { get; }
        ILockFileCheckConfig LockFileCheck { get; }
        /// <summary>Time between two scans of a watched folder.</summary>
        TimeSpan SleepingTime { get; }
        IImportFilesManagerConfig ImportFilesManager { get; }
        IRetryOldOperationConfig RetryOldOperation { get; }
    }

    public interface ILockFileCheckConfig
    {
        TimeSpan TimeBetweenCheck { get; }
        int MaxCountOfCheck { get; }
    }

    public interface IImportFilesManagerConfig
    {
        /// <summary>How often the state file is written.</summary>
        TimeSpan SaveTimeInterval { get; }
    }

    public interface IRetryOldOperationConfig
    {
        TimeSpan RetryCheckDelay { get; }
        int RetryOneFileCount { get; }
    }

    /// <summary>Checks of a draft import's status, at growing delays.</summary>
    public interface IImportDraftAsyncChecksConfig
    {
        int Count { get; }
        TimeSpan FirstDelay { get; }
        TimeSpan CommonDifferenceOfDelays { get; }
        TimeSpan MaxDelay { get; }
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Db
{
    public interface IAutoImportDbAdapter
    {
        void SetExpiredStatusToOrgToken(Guid orgId);
        void SetBadDirectoryStatus(Guid orgId);
        void UpdateAuthData(Guid orgId, AuthDataToOrg authData);
        List<OrgData> GetAllOrgData();
        OrgData GetOrgData(Guid orgId);
        OrgData GetValidOrgData(Guid orgId);
        void SetOffStatusToOrg(Guid orgId);
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.ImportParams
{
    /// <summary>Auto-import parameters of one organisation: its folder and its access token.</summary>
    public interface IOSImportParams
    {
        string PathToFolder { get; }
        Guid OrgId { get; }
        Task<string> AuthToken { get; }
        Task UpdateAuthToken(CancellationToken cancellationToken);
    }

    /// <summary>The organisations auto-import works for, by folder.</summary>
    public interface IOSImportParamsAdapter
    {
        bool AnyDataContains { get; }
        IEnumerable<string> GetAllDirectories { get; }
        IEnumerable<IOSImportParams> GetParams { get; }
        IOSImportParams GetParam(Guid orgId);
        IOSImportParams GetParamsForDirectory(string directory);
        IOSImportParams GetParamsForFileInDirectory(string pathToFile);
        bool CheckDirectoryOfFileCanOperate(string pathToFile);
        bool AddNewOrg(OrgData orgData);
        bool RemoveOrg(Guid orgId);
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Notifications
{
    /// <summary>Tray notifications of auto-import.</summary>
    public interface INotificationsHandler
    {
        void HandleDirAccessNotification(OrgData orgData);
        void HandleReAuthNotification(OrgData orgData);
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Sync
{
    /// <summary>The files auto-import is working on, with their status.</summary>
    public interface IImportFilesManager
    {
        void AddNewFileOperationInfo(string pathToFile);
        bool CheckThatFileExist(string pathToFile);
        AutoImportStatus GetCurrentStatus(string pathToFile);
        List<ImportFileInfo> GetAllFilesWithStatus(AutoImportStatus expectedStatus, bool onlyNotFirstTime);
        /// <summary>False when the file is no longer tracked after the change.</summary>
        bool SetStatusToFile(string pathToFile, AutoImportStatus status);
        bool TrySetStatusToFile(string pathToFile, AutoImportStatus status);
        void SetOsIdSuccess(string pathToFile, Guid osFileId);
        void NullTryLaterOfOperation(string pathToFile);
        void RemoveFilesFromOperated(string pathToDir);
    }

    public interface IImportFileStatusHandler
    {
        /// <summary>True to keep a file read from the state file.</summary>
        bool CheckStatusWhenCacheLoading(KeyValuePair<string, ImportFileInfo> importFileInfo);
        /// <summary>True when the file leaves the tracked list.</summary>
        bool OperateStatus(ImportFileInfo importFileInfo, AutoImportStatus newStatus);
    }

    /// <summary>The state file of the tracked files.</summary>
    public interface IImportFileManagerBufferOperator
    {
        ConcurrentDictionary<string, ImportFileInfo> LoadFromBufferFile();
        void SaveToBufferFile(ConcurrentDictionary<string, ImportFileInfo> currentInfo, bool onClose = false);
        bool IsSaveNowNeed();
    }
}

namespace TA.OS.AutoImport.Abstractions.Interfaces.Watcher
{
    public interface IFolderWatchersHandler
    {
        bool ContainsAnyWatcher { get; }
        void Init(CancellationToken serviceCancellationToken);
        void AddWatcher(string pathToDir);
        void RemoveWatcher(string pathToDir);
        void RemoveAll();
    }

    public interface IFolderWatcherFactory
    {
        Task CreateWatcher(string dirPath, CancellationToken cancellationToken);
    }
}
