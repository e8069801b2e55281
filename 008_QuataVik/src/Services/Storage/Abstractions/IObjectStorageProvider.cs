/*
 * Defines the provider-neutral object storage contract and the two provider kinds it can stand
 * for. Callers connect with ConnectAsync and then list, upload, download or mirror objects by
 * bucket and key, while IsConnected exposes the connection state. Mirroring runs in both
 * directions, either once or by watching, with include and exclude filters, sync rules, progress
 * reporting and per-file callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Minio;
using Minio.ApiEndpoints;
using Minio.Exceptions;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Storage.Abstractions;

/// <summary>
/// The values have no explicit numbers, so MinioLegacy is 0 and is what
/// default(StorageProviderKind) gives.
/// </summary>
public enum StorageProviderKind
{
    MinioLegacy,
    AwsS3
}

public interface IObjectStorageProvider
{
    StorageProviderKind ProviderKind { get; }
    bool IsConnected { get; }

    Task ConnectAsync(ObjectStorageConnectionOptions options, CancellationToken ct = default);

    /// <summary>
    /// Returns items as an async sequence; by default prefix is null, recursive is true and
    /// versions is false.
    /// </summary>
    IAsyncEnumerable<StorageObjectItem> ListObjectsAsync(
        string bucket,
        string? prefix = null,
        bool recursive = true,
        bool versions = false,
        CancellationToken ct = default);

    /// <summary>
    /// If the caller passes no contentType, it defaults to the generic binary type.
    /// </summary>
    Task UploadAsync(
        string bucket,
        string objectKey,
        string filePath,
        string contentType = "application/octet-stream",
        CancellationToken ct = default);

    Task UploadExtractionMetadataAsync(
        string bucket,
        string prefix,
        string relativePath,
        string json,
        CancellationToken ct = default);

    /// <summary>
    /// versionId defaults to null, so callers that ignore versioning pass only the bucket, key and
    /// destination path.
    /// </summary>
    Task DownloadAsync(
        string bucket,
        string objectKey,
        string destinationPath,
        string? versionId = null,
        CancellationToken ct = default);

    /// <summary>
    /// Mirrors remote to local; of the two one-shot mirror methods only this one takes
    /// removeExtraneous, and maxConcurrency defaults to 4.
    /// </summary>
    Task MirrorBucketToLocalAsync(
        string bucket,
        string prefix,
        string localDir,
        bool overwrite = false,
        int maxConcurrency = 4,
        string[]? includes = null,
        string[]? excludes = null,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules = null,
        bool removeExtraneous = false,
        IProgress<StorageTransferProgress>? progress = null,
        Action<string>? onFileStarted = null,
        Action<string>? onFileCompleted = null,
        CancellationToken ct = default);

    /// <summary>
    /// Mirrors local to bucket and adds onFileFailed and onFileFinalized callbacks that the reverse
    /// direction does not have.
    /// </summary>
    Task MirrorLocalToBucketAsync(
        string localDir,
        string bucket,
        string prefix,
        bool overwrite = false,
        int maxConcurrency = 4,
        string[]? includes = null,
        string[]? excludes = null,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules = null,
        IProgress<StorageTransferProgress>? progress = null,
        Action<string>? onFileStarted = null,
        Action<string>? onFileCompleted = null,
        Action<string>? onFileFailed = null,
        Action<string>? onFileFinalized = null,
        CancellationToken ct = default);

    /// <summary>
    /// The watching variant takes no maxConcurrency; debounceInterval defaults to 5,000, and the
    /// queue count, snapshot and path-limit hooks are passed as delegates.
    /// </summary>
    Task MirrorLocalToBucketWatchAsync(
        string localDir,
        string bucket,
        string prefix,
        bool removeOnDelete = false,
        bool overwrite = false,
        int debounceInterval = 5_000,
        string[]? includes = null,
        string[]? excludes = null,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules = null,
        IProgress<StorageTransferProgress>? progress = null,
        Action<string>? onFileStarted = null,
        Action<string>? onFileCompleted = null,
        Action<string>? onFileFailed = null,
        Action<string>? onFileFinalized = null,
        Action<int>? onQueueCountChanged = null,
        Action<WatcherQueueSnapshot>? onQueueSnapshotChanged = null,
        Func<bool>? includeQueuePaths = null,
        Func<int>? queuePathLimitProvider = null,
        CancellationToken ct = default);
}
