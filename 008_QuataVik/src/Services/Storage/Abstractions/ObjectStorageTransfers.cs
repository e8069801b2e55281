/*
 * Immutable data shapes for the storage layer: object store connection settings, a backend-neutral
 * listing entry, a transfer progress snapshot, and per-path timing for a watcher queue. The
 * records compare by value, and the progress class has only init-only properties, so each report
 * is a new object.
 */
namespace QuataVik.Services.Storage.Abstractions;

/// <summary>
/// Shared object storage connection options.
/// </summary>
public sealed record ObjectStorageConnectionOptions(
    string Endpoint,
    string AccessKey,
    string SecretKey,
    string? Proxy = null,
    string? SessionToken = null,
    bool UseSsl = true);

/// <summary>
/// Backend-neutral object entry.
/// </summary>
public sealed record StorageObjectItem(
    string Key,
    bool IsDirectory,
    long Size,
    DateTimeOffset? LastModifiedUtc,
    string? ETag,
    string? VersionId,
    bool? IsLatest,
    string? ContentType);

/// <summary>
/// Pairs the current object's byte counts with totals for the whole run.
/// </summary>
public sealed class StorageTransferProgress
{
    public StorageTransferLane Lane { get; init; }
    /// <summary>
    /// Defaults to empty, not null, when no key is set.
    /// </summary>
    public string CurrentKey { get; init; } = string.Empty;
    public long CurrentBytesDone { get; init; }
    public long CurrentBytesTotal { get; init; }
    public int FilesDone { get; init; }
    public int FilesTotal { get; init; }
    public long BytesDone { get; init; }
    public long BytesTotal { get; init; }
    public StorageTransferPhase Phase { get; init; }
}

public sealed record WatcherQueuePathSnapshot(
    string Path,
    DateTime? LastEventUtc,
    DateTime? NextAttemptUtc);
