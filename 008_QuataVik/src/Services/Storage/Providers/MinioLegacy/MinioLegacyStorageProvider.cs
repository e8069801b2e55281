using MinIOS3;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Storage.Providers.MinioLegacy;

/// <summary>
/// Adapts the legacy MinIO SDK implementation to the storage-provider contract.
/// </summary>
internal sealed class MinioLegacyStorageProvider : IObjectStorageProvider, IBackfillPreemptableStorageProvider
{
    private readonly MinioService _minioService;

    /// <summary>
    /// Creates a provider wrapper around an initialized legacy MinIO service instance.
    /// </summary>
    /// <param name="minioService">The legacy service instance to delegate to.</param>
    public MinioLegacyStorageProvider(MinioService minioService)
    {
        _minioService = minioService;
    }

    /// <summary>
    /// Identifies this provider as the legacy MinIO implementation.
    /// </summary>
    public StorageProviderKind ProviderKind => StorageProviderKind.MinioLegacy;

    /// <summary>
    /// Indicates whether the underlying legacy client has been initialized.
    /// </summary>
    public bool IsConnected => _minioService.IsConnected;

    /// <summary>
    /// Exposes the underlying legacy MinIO service for compatibility with existing callers
    /// that have not yet been migrated to the provider abstraction.
    /// </summary>
    internal MinIOS3.MinioService InnerService => _minioService;

    /// <summary>
    /// Connects or reconnects the underlying legacy service using the supplied endpoint and credential settings.
    /// </summary>
    /// <param name="options">Connection options, including endpoint and optional proxy settings.</param>
    /// <param name="ct">Cancellation token for the connection request.</param>
    public Task ConnectAsync(ObjectStorageConnectionOptions options, CancellationToken ct = default)
    {
        // Cancellation is checked only here. Once Initialize starts, the token is no longer
        // consulted, and the task is already complete when returned.
        ct.ThrowIfCancellationRequested();
        // Host, port and the effective SSL flag come from the parsed endpoint, so the endpoint
        // string as well as options.UseSsl decides what Initialize receives.
        var endpoint = ObjectStorageEndpoint.Parse(options.Endpoint, options.UseSsl);
        _minioService.Initialize(
            endpoint.HostPort,
            options.AccessKey,
            options.SecretKey,
            options.Proxy,
            options.SessionToken,
            endpoint.UseSsl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Enumerates objects within a bucket and prefix using the legacy MinIO client.
    /// </summary>
    /// <param name="bucket">Bucket name.</param>
    /// <param name="prefix">Optional key prefix filter.</param>
    /// <param name="recursive">Whether to recurse into nested prefixes.</param>
    /// <param name="versions">Whether to include object versions.</param>
    /// <param name="ct">Cancellation token for the enumeration request.</param>
    public async IAsyncEnumerable<StorageObjectItem> ListObjectsAsync(
        string bucket,
        string? prefix = null,
        bool recursive = true,
        bool versions = false,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        // The token reaches the inner enumeration. With EnumeratorCancellation, a token supplied
        // through WithCancellation is also honoured.
        await foreach (var item in _minioService.ListObjectsAsync(bucket, prefix, recursive, versions, ct))
        {
            yield return MapItem(item);
        }
    }

    /// <summary>
    /// Uploads a single object from disk.
    /// </summary>
    /// <param name="bucket">Destination bucket.</param>
    /// <param name="objectKey">Destination object key.</param>
    /// <param name="filePath">Local file path to upload.</param>
    /// <param name="contentType">Object content type.</param>
    /// <param name="ct">Cancellation token for the upload request.</param>
    public Task UploadAsync(string bucket, string objectKey, string filePath, string contentType = "application/octet-stream", CancellationToken ct = default)
        => _minioService.UploadAsync(bucket, objectKey, filePath, contentType, ct);

    /// <summary>
    /// Uploads per-file extraction metadata to a sibling key within the destination scan prefix.
    /// </summary>
    /// <param name="bucket">Destination bucket.</param>
    /// <param name="prefix">Destination root prefix for the completed extraction.</param>
    /// <param name="relativePath">Relative file path within the extracted tree.</param>
    /// <param name="json">Canonicalized extraction metadata JSON (UTF-8).</param>
    /// <param name="ct">Cancellation token for the upload request.</param>
    public Task UploadExtractionMetadataAsync(string bucket, string prefix, string relativePath, string json, CancellationToken ct = default)
    {
        // The JSON is encoded to bytes before upload, and the content type declares UTF-8 to match
        // the payload.
        var objectKey = BuildExtractionObjectKey(prefix, relativePath);
        var data = ExtractionMetadataObject.EncodePayload(json);
        return _minioService.UploadBytesAsync(bucket, objectKey, data, "application/json; charset=utf-8", ct);
    }

    /// <summary>
    /// Surrounding slashes are trimmed from the prefix, for example "/scans/a/" becomes "scans/a".
    /// A null or whitespace prefix becomes empty, so the key is built from the relative path alone.
    /// </summary>
    private static string BuildExtractionObjectKey(string prefix, string relativePath)
        => ExtractionMetadataObject.BuildObjectKey(
            string.IsNullOrWhiteSpace(prefix) ? string.Empty : prefix.Trim('/'),
            relativePath);

    /// <summary>
    /// Downloads one object to disk.
    /// </summary>
    /// <param name="bucket">Source bucket.</param>
    /// <param name="objectKey">Source object key.</param>
    /// <param name="destinationPath">Destination local file path.</param>
    /// <param name="versionId">Optional object version identifier.</param>
    /// <param name="ct">Cancellation token for the download request.</param>
    public Task DownloadAsync(string bucket, string objectKey, string destinationPath, string? versionId = null, CancellationToken ct = default)
        => _minioService.DownloadAsync(bucket, objectKey, destinationPath, versionId, ct);

    /// <summary>
    /// Mirrors objects from a bucket prefix into a local directory.
    /// </summary>
    /// <param name="bucket">Source bucket containing objects to download.</param>
    /// <param name="prefix">Optional bucket prefix used to scope which objects are mirrored locally.</param>
    /// <param name="localDir">Destination local directory where objects will be written.</param>
    /// <param name="overwrite">Whether existing local files may be overwritten.</param>
    /// <param name="maxConcurrency">Maximum number of parallel object download operations.</param>
    /// <param name="includes">Optional file-pattern includes matched against object file paths.</param>
    /// <param name="excludes">Optional file-pattern excludes matched against object file paths.</param>
    /// <param name="syncRules">Optional effective sync rules supplied by the storage-sync policy pipeline.</param>
    /// <param name="removeExtraneous">Whether downloaded destination-only direct-run-owned files should be deleted after the run completes.</param>
    /// <param name="progress">Optional progress callback for storage transfer progress.</param>
    /// <param name="onFileStarted">Optional callback invoked when an object download starts.</param>
    /// <param name="onFileCompleted">Optional callback invoked when an object download completes.</param>
    /// <param name="ct">Cancellation token used to stop the mirror operation cooperatively.</param>
    public Task MirrorBucketToLocalAsync(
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
        CancellationToken ct = default)
    {
        // Only one rule reaches the inner mirror call, the first non-null one; it is combined with
        // the includes and excludes patterns.
        var rule = ExtractSyncRule(syncRules);
        return _minioService.MirrorBucketToLocalAsync(
            bucket,
            prefix,
            localDir,
            overwrite,
            maxConcurrency,
            includes,
            excludes,
            rule.FolderRegexMask,
            rule.FolderRegexExclude,
            rule.FileRegexMask,
            rule.FileRegexExclude,
            rule.DateCreatedMin,
            rule.DateCreatedMax,
            rule.MaxFileSizeBytes,
            removeExtraneous,
            CreateProgressBridge(progress),
            onFileStarted,
            onFileCompleted,
            ct);
    }

    /// <summary>
    /// Mirrors objects from the local filesystem to a bucket prefix.
    /// </summary>
    /// <param name="localDir">Source local directory whose files will be uploaded.</param>
    /// <param name="bucket">Destination bucket for uploaded objects.</param>
    /// <param name="prefix">Optional bucket prefix used to scope which objects are mirrored to the bucket.</param>
    /// <param name="overwrite">Whether existing objects may be overwritten.</param>
    /// <param name="maxConcurrency">Maximum number of parallel object upload operations.</param>
    /// <param name="includes">Optional file-pattern includes matched against local file paths.</param>
    /// <param name="excludes">Optional file-pattern excludes matched against local file paths.</param>
    /// <param name="syncRules">Optional effective sync rules supplied by the storage-sync policy pipeline.</param>
    /// <param name="progress">Optional progress callback for storage transfer progress.</param>
    /// <param name="onFileStarted">Optional callback invoked when an object upload starts.</param>
    /// <param name="onFileCompleted">Optional callback invoked when an object upload completes.</param>
    /// <param name="ct">Cancellation token used to stop the mirror operation cooperatively.</param>
    public Task MirrorLocalToBucketAsync(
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
        CancellationToken ct = default)
    {
        // Only one rule reaches the inner mirror call, the first non-null one; it is combined with
        // the includes and excludes patterns.
        var rule = ExtractSyncRule(syncRules);
        return _minioService.MirrorLocalToBucketAsync(
            localDir,
            bucket,
            prefix,
            overwrite,
            maxConcurrency,
            includes,
            excludes,
            rule.FolderRegexMask,
            rule.FolderRegexExclude,
            rule.FileRegexMask,
            rule.FileRegexExclude,
            rule.DateCreatedMin,
            rule.DateCreatedMax,
            rule.MaxFileSizeBytes,
            CreateProgressBridge(progress),
            onFileStarted,
            onFileCompleted,
            onFileFailed,
            onFileFinalized,
            ct);
    }

    /// <summary>
    /// Watches local filesystem and uploads changes to a bucket prefix.
    /// </summary>
    /// <param name="localDir">Source local directory to watch for uploads.</param>
    /// <param name="bucket">Destination bucket for watched objects.</param>
    /// <param name="prefix">Optional prefix to scope the watcher.</param>
    /// <param name="removeOnDelete">Whether to remove objects when local files are deleted.</param>
    /// <param name="overwrite">Whether existing objects may be overwritten.</param>
    /// <param name="debounceInterval">Debounce interval for file system events.</param>
    /// <param name="includes">Optional file-pattern includes matched against watched local file paths.</param>
    /// <param name="excludes">Optional file-pattern excludes matched against watched local file paths.</param>
    /// <param name="syncRules">Optional effective sync rules supplied by the storage-sync policy pipeline.</param>
    /// <param name="progress">Optional progress callback for storage transfer progress.</param>
    /// <param name="onFileStarted">Optional callback invoked when an object upload starts.</param>
    /// <param name="onFileCompleted">Optional callback invoked when an object upload completes.</param>
    /// <param name="ct">Cancellation token for stopping the watcher.</param>
    public Task MirrorLocalToBucketWatchAsync(
        string localDir,
        string bucket,
        string prefix,
        bool removeOnDelete = false,
        bool overwrite = false,
        int debounceInterval = 5000,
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
        CancellationToken ct = default)
    {
        // Only one rule reaches the watcher, the first non-null one, and it is fixed for the
        // watcher's lifetime. A changed rule list needs a new watch call.
        var rule = ExtractSyncRule(syncRules);
        return _minioService.MirrorLocalToBucketWatchAsync(
            localDir,
            bucket,
            prefix,
            removeOnDelete,
            overwrite,
            debounceInterval,
            includes,
            excludes,
            rule.FolderRegexMask,
            rule.FolderRegexExclude,
            rule.FileRegexMask,
            rule.FileRegexExclude,
            rule.DateCreatedMin,
            rule.DateCreatedMax,
            rule.MaxFileSizeBytes,
            CreateProgressBridge(progress),
            onFileStarted,
            onFileCompleted,
            onFileFailed,
            onFileFinalized,
            onQueueCountChanged,
            onQueueSnapshotChanged,
            includeQueuePaths,
            queuePathLimitProvider,
            ct);
    }

    /// <summary>
    /// The result comes from the inner service; this wrapper adds no state or checks of its own.
    /// </summary>
    public bool TryRequestBackfillPreemption(string reason)
        => _minioService.TryRequestBackfillPreemption(reason);

    public bool TryRequestBackfillRunNow(string reason)
        => _minioService.TryRequestBackfillRunNow(reason);

    /// <summary>
    /// Only the first non-null rule in the list is applied; any rules after it are ignored. A null
    /// list, an empty list or a list of only nulls yields an all-null rule, which passes no folder,
    /// file, date or size filter to the inner service.
    /// </summary>
    private static ExternalDataProfileSyncRuleSettings ExtractSyncRule(
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules)
    {
        if (syncRules is null)
        {
            return new ExternalDataProfileSyncRuleSettings(null, null, null, null, null, null, null);
        }

        foreach (var rule in syncRules)
        {
            if (rule is null)
            {
                continue;
            }

            // Whitespace-only patterns become null so they count as "no filter" instead of
            // reaching the inner service as a blank pattern. Dates and size limit are passed
            // through unchanged.
            return new ExternalDataProfileSyncRuleSettings(
                NullIfWhiteSpace(rule.FolderRegexMask),
                NullIfWhiteSpace(rule.FolderRegexExclude),
                NullIfWhiteSpace(rule.FileRegexMask),
                NullIfWhiteSpace(rule.FileRegexExclude),
                rule.DateCreatedMin,
                rule.DateCreatedMax,
                rule.MaxFileSizeBytes);
        }

        return new ExternalDataProfileSyncRuleSettings(null, null, null, null, null, null, null);
    }

    private static string? NullIfWhiteSpace(string? value)
        => string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>
    /// A negative size from the listing is clamped to 0, so consumers can treat StorageObjectItem
    /// sizes as non-negative.
    /// </summary>
    private static StorageObjectItem MapItem(Minio.DataModel.Item item)
    {
        return new StorageObjectItem(
            item.Key,
            item.IsDir,
            (long)Math.Max(0, item.Size),
            ToDateTimeOffset(item.LastModified),
            item.ETag,
            item.VersionId,
            item.IsLatest,
            item.ContentType);
    }

    /// <summary>
    /// Progress&lt;T&gt; captures the SynchronizationContext present when this bridge is built, so
    /// reports are posted there rather than raised on the transfer threads. A null callback stays
    /// null, so the inner service receives no progress sink at all.
    /// </summary>
    private static IProgress<MinIOS3.MirrorProgress>? CreateProgressBridge(IProgress<StorageTransferProgress>? progress)
    {
        return progress is null
            ? null
            : new Progress<MinIOS3.MirrorProgress>(minioProgress => progress.Report(new StorageTransferProgress
            {
                Lane = minioProgress.Lane,
                Phase = MapPhase(minioProgress.Phase),
                CurrentKey = minioProgress.CurrentKey,
                CurrentBytesDone = minioProgress.CurrentBytesDone,
                CurrentBytesTotal = minioProgress.CurrentBytesTotal,
                FilesDone = minioProgress.FilesDone,
                FilesTotal = minioProgress.FilesTotal,
                BytesDone = minioProgress.BytesDone,
                BytesTotal = minioProgress.BytesTotal
            }));
    }

    /// <summary>
    /// Statuses without a counterpart here map to Ready instead of throwing, so a new inner status
    /// shows as idle until it is added.
    /// </summary>
    private static StorageTransferPhase MapPhase(MinIOS3.Status phase)
    {
        return phase switch
        {
            MinIOS3.Status.Listing => StorageTransferPhase.Listing,
            MinIOS3.Status.Scanning => StorageTransferPhase.Scanning,
            MinIOS3.Status.Uploading => StorageTransferPhase.Uploading,
            MinIOS3.Status.Downloading => StorageTransferPhase.Downloading,
            MinIOS3.Status.Deleting => StorageTransferPhase.Deleting,
            MinIOS3.Status.Watching => StorageTransferPhase.Watching,
            _ => StorageTransferPhase.Ready
        };
    }

    /// <summary>
    /// Never throws: any failed conversion returns null. A DateTime is converted using its Kind, so
    /// a Utc value gets a zero offset and a Local or Unspecified value gets the local machine's
    /// offset. Any other type is parsed from its string form.
    /// </summary>
    private static DateTimeOffset? ToDateTimeOffset(object? value)
    {
        try
        {
            return value switch
            {
                DateTimeOffset dto => dto,
                DateTime dt => new DateTimeOffset(dt),
                null => null,
                _ when DateTimeOffset.TryParse(value.ToString(), out var parsed) => parsed,
                _ => null
            };
        }
        catch
        {
            return null;
        }
    }
}
