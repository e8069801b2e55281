using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// A watch started from the S3 browser: the connected storage, the folder and where it mirrors to,
/// and how the browser hears of its status and refreshes its comparison.
/// </summary>
public sealed record S3WatchRuntimeRequest(
    IObjectStorageProvider StorageProvider,
    string LocalFolder,
    string Bucket,
    string? Prefix,
    bool RemoveOnDelete,
    bool Overwrite,
    Action<string> SetStatus,
    Func<Task>? RefreshComparedSnapshotAsync);

/// <summary>What the watch transport mirrors, and whom it tells of progress and finished files.</summary>
public sealed record S3WatchTransportRequest(
    IObjectStorageProvider StorageProvider,
    string LocalFolder,
    string Bucket,
    string? Prefix,
    bool RemoveOnDelete,
    bool Overwrite,
    Action<StorageTransferProgress> OnProgress,
    Action<string> OnFileCompleted);
