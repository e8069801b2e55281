namespace TA.OS.AutoImport.Abstractions.Enums
{
    /// <summary>Result of starting auto-import for one organisation.</summary>
    public enum StartAutoImportResult
    {
        Success,
        Error,
        BadDirectory
    }

    /// <summary>Why auto-import of an organisation stops for good.</summary>
    public enum AutoImportProblem
    {
        BadDirectory,
        TokenExpired,
        /// <summary>The queue handler's name for an expired token: the user has to sign in again.</summary>
        ReAuthRequired = TokenExpired
    }

    /// <summary>
    /// State of a tracked file. The queue handler's steps go InQueueForUpload, InProcessUploading,
    /// InQueueForImportDraft, InProcessImportDraft, InQueueForImportDraftCheck,
    /// InProcessImportDraftCheck, ImportDraftSuccess; the other names are those the status handler
    /// keeps, removes or moves aside. Names that mean one state share its value.
    /// </summary>
    public enum AutoImportStatus
    {
        WaitToSend,
        Import,
        WaitToSendAfterBadTransport,
        WaitToTryAgain,
        AddNativeFiles,
        SuccessButWaitCheckStatus,
        Success,
        WaitToSendRetry,
        ErrorWaitToReCheck,
        WillNotSendBecauseBadFormat,
        TryLaterRepeatedly,
        Error,
        CheckStatus,
        InProcessUploading,
        InQueueForImportDraft,
        InProcessImportDraft,
        InQueueForImportDraftCheck,
        InProcessImportDraftCheck,
        UploadingError,
        ImportDraftError,
        ImportDraftCheckError,
        NotAuthError,
        InQueueForUpload = WaitToSend,
        ImportDraftSuccess = Success,
        TryLater = WaitToSendRetry,
        /// <summary>Uploaded, the draft import is (again) to be asked for.</summary>
        ImportDraftAdded = InQueueForImportDraft,
        /// <summary>The draft is being filled, its status is (again) to be checked.</summary>
        UploadedDraftFilling = InQueueForImportDraftCheck
    }

    public enum OperationType
    {
        Upload,
        ImportDraft,
        CheckImportDraftStatus,
        FillDocument,
        WaitingForFillDocument
    }

    /// <summary>Result of one step against the operator's API.</summary>
    public enum OperationResult
    {
        Success,
        TryLater,
        Error
    }

    /// <summary>What an API answer means to the caller.</summary>
    public enum ResponseStatus
    {
        Success,
        OK,
        UnAuthorize,
        AuthError,
        BadRequest,
        ServerError
    }

    /// <summary>Result of checking (and creating) a watched folder; the other names are its callers' names for the same results.</summary>
    public enum DirectoryPreparationResult
    {
        Success,
        SuccessDirCreated,
        NoAccess,
        BadDirectory,
        OK = Success,
        Exist = Success,
        CreatedNow = SuccessDirCreated,
        Created = SuccessDirCreated,
        AccessDenied = NoAccess,
        InvalidPath = BadDirectory
    }

    /// <summary>State of a draft import on the server (import status answer).</summary>
    public enum ImportStatus
    {
        InProgress,
        Success,
        Error
    }
}

namespace TA.OS.AutoImport.Abstractions.Const
{
    public static class QueueHandlersNames
    {
        public const string Upload = "AutoImport.Upload";
        public const string ImportDraft = "AutoImport.ImportDraft";
        public const string CheckImportDraftStatus = "AutoImport.CheckImportDraftStatus";
    }

    /// <summary>Names of the form fields and query parameters of the import API.</summary>
    public static class OSAutoImportApiKeyWords
    {
        public const string ImportItemId = "ImportItemId";
        public const string KeepOriginalFileName = "KeepOriginalFileName";
        public const string Index = "Index";
        public const string FileSize = "FileSize";
    }

    public static class OSAutoImportConstants
    {
        /// <summary>Folder beside the watched files where files that will not be imported go.</summary>
        public const string NonImportedFilesDirectoryName = "NonImported";
        /// <summary>File next to the executable that keeps the tracked files between runs.</summary>
        public const string SaveFileName = ".autoimport_state.json";
    }
}
