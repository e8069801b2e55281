/*
 * Implements an object-storage provider over the AWS S3 SDK: connecting, listing, single-object
 * transfers, one-shot mirrors in either direction, and a long-running watcher that pushes local
 * changes to a bucket. The mirrors and the watcher decide per file whether to upload by comparing
 * its last-write time with a baseline kept in local sync metadata. A successful upload or download
 * writes a fresh baseline. The watcher runs two loops, foreground change processing and a periodic
 * full sync built on MirrorLocalToBucketAsync, and they coordinate through shared flags and
 * queues. Foreground work can preempt the full sync, and a preempted full sync resumes later from
 * its saved queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Storage.Providers.AwsS3;

using MinIOS3;

internal partial class AwsS3StorageProvider : IObjectStorageProvider, IBackfillPreemptableStorageProvider
{
    /// <summary>
    /// One queued watcher entry per local path. Entries are immutable, and each new event or retry
    /// replaces the whole record. NextAttemptUtc is the earliest time the entry may be dequeued.
    /// FirstFailureUtc and FailureCount feed the retry budget. DeleteRequested sends processing to
    /// the delete handler instead of the upload handler.
    /// </summary>
    private sealed record WatcherPendingState(
        DateTime LastEventUtc,
        DateTime NextAttemptUtc,
        DateTime? FirstFailureUtc,
        int FailureCount,
        bool DeleteRequested);

    /// <summary>
    /// Result of handling one watcher path. A Failed outcome leads to retry planning, and any other
    /// outcome counts as done. A successful bucket delete is also reported as Uploaded.
    /// </summary>
    private readonly record struct WatcherUploadResult(WatcherUploadOutcome Outcome, string Key);

    private enum WatcherUploadOutcome
    {
        Uploaded,
        Skipped,
        Failed
    }

    /// <summary>
    /// HasAttr tells whether any baseline time was found. AttrTime is meaningful only when HasAttr
    /// is true. DbInfo is a label for where the baseline came from and is used only in decision
    /// logs.
    /// </summary>
    private readonly record struct SyncBaselineInfo(bool HasAttr, DateTimeOffset AttrTime, string DbInfo);

    /// <summary>
    /// RemoteExists is either an inferred or a probed existence of the object. HeadFailed is set
    /// when existence could not be confirmed by a probe.
    /// </summary>
    private readonly record struct SyncUploadDecision(bool ShouldUpload, bool RemoteExists, bool HeadFailed);

    /// <summary>
    /// Per-watch settings bundled once and passed to the path handlers, so they do not take a long
    /// parameter list.
    /// </summary>
    private sealed record WatcherProcessingContext(
        string Bucket,
        string NormalizedPrefix,
        bool RemoveOnDelete,
        bool Overwrite,
        int DebounceIntervalMs,
        IProgress<StorageTransferProgress>? Progress)
    {
    }

    /// <summary>
    /// Fixed region used for request signing, since the client is pointed at an explicit service
    /// URL rather than a region endpoint.
    /// </summary>
    private const string DefaultAuthRegion = "us-east-1";
    /// <summary>
    /// 600 s is ten minutes. This is also the fallback when WatcherPeriodicFullSyncInterval is set
    /// to zero or below.
    /// </summary>
    private const int WatcherPeriodicFullSyncSeconds = 600;
    /// <summary>
    /// Any ready primary entry preempts a running full sync. Ready helper entries alone must number
    /// at least this many: 49 do nothing, 50 preempt.
    /// </summary>
    private const int WatcherHelperReadyPreemptThreshold = 50;
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    /// <summary>
    /// A local write counts as newer only when it is more than 6 s after the baseline. A file
    /// written 5 s after its baseline is not newer; one written 7 s after is.
    /// </summary>
    private const int SyncToleranceMs = 6000;
    /// <summary>
    /// The watcher passes this empty table, so baselines come from each file's own sidecar read
    /// rather than from a bulk preload.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, LocalFileSyncMetadata.BaselineRow> EmptyBaselines =
        new Dictionary<string, LocalFileSyncMetadata.BaselineRow>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// How long the periodic loop waits, during a resume, for in-progress foreground items to drain
    /// before checking again. A run-now signal ends the wait early.
    /// </summary>
    private static readonly TimeSpan WatcherResumePollDelay = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// A mirror run that returns normally still counts as preempted when its cancellation came from
    /// a preemption request made within this window. For example, a request 100 ms before the run
    /// returned counts; one 400 ms before does not.
    /// </summary>
    private static readonly TimeSpan WatcherPreemptionReplayThreshold = TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// Null until ConnectAsync runs. Each later connect swaps in a new client and disposes the old
    /// one.
    /// </summary>
    private Amazon.S3.IAmazonS3? _s3Client;
    /// <summary>
    /// Set only while MirrorLocalToBucketWatchAsync is running and cleared when it shuts down.
    /// Until then the public request methods return false.
    /// </summary>
    private Action<string>? _externalBackfillPreemptionRequest;
    private Action<string>? _externalBackfillRunNowRequest;
    /// <summary>
    /// Static hooks shared by all instances. Each call site wraps its invocation so an exception
    /// from a hook does not disturb the watcher.
    /// </summary>
    internal static Action<int, int>? WatcherPeriodicSkipObserver { get; set; }
    internal static Action? WatcherReadyObserver { get; set; }
    internal static Action<string, string, int, int>? WatcherRetryScheduledObserver { get; set; }
    internal static Action<string, string, int, int>? WatcherRetryExhaustedObserver { get; set; }
    /// <summary>
    /// Replaces the watcher's clock when set. GetWatcherUtcNow falls back to DateTime.UtcNow if the
    /// delegate throws or returns null.
    /// </summary>
    internal static Func<DateTime>? WatcherUtcNowProvider { get; set; }
    internal static TimeSpan WatcherPeriodicFullSyncInterval { get; set; } =
        TimeSpan.FromSeconds(WatcherPeriodicFullSyncSeconds);
    // Safety switch: never propagate local deletes/rename-deletes to bucket deletes.
    internal static bool DisableSyncPropagatedDeletesForSafety { get; set; } = true;

    public StorageProviderKind ProviderKind => StorageProviderKind.AwsS3;

    /// <summary>
    /// Reflects only that a client was created; no request is made to confirm the endpoint is
    /// reachable.
    /// </summary>
    public bool IsConnected => _s3Client is not null;

    /// <summary>
    /// The callback is read once, so a watcher shutting down at the same moment yields either a
    /// call or false, never a null call. It preempts without waiting for ready foreground entries.
    /// </summary>
    public bool TryRequestBackfillPreemption(string reason)
    {
        var callback = Volatile.Read(ref _externalBackfillPreemptionRequest);
        if (callback is null)
        {
            return false;
        }

        callback(reason);
        return true;
    }

    /// <summary>
    /// Wakes the periodic loop to start a full sync now. It returns false when no watcher is
    /// running.
    /// </summary>
    public bool TryRequestBackfillRunNow(string reason)
    {
        var callback = Volatile.Read(ref _externalBackfillRunNowRequest);
        if (callback is null)
        {
            return false;
        }

        callback(reason);
        return true;
    }

    /// <summary>
    /// Builds the client synchronously, and cancellation is checked only once at entry. Path-style
    /// addressing puts the bucket in the URL path instead of the host name.
    /// </summary>
    public Task ConnectAsync(ObjectStorageConnectionOptions options, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();

        var config = new AmazonS3Config
        {
            ServiceURL = NormalizeServiceUrl(options.Endpoint, options.UseSsl),
            ForcePathStyle = true,
            AuthenticationRegion = DefaultAuthRegion,
            // Keep UseHttp aligned with UseSsl so SDK does not infer HTTP when the URL scheme is missing.
            UseHttp = !options.UseSsl
        };

        // A blank or whitespace proxy leaves the SDK's default proxy settings in place.
        if (!string.IsNullOrWhiteSpace(options.Proxy))
        {
            ApplyProxy(config, options.Proxy);
        }

        // Only the characters after the first nine are logged, followed by a mask. A key of nine
        // characters or fewer logs only the mask.
        var accessKeyTail = !string.IsNullOrEmpty(options.AccessKey) && options.AccessKey.Length > 9
            ? options.AccessKey[9..]
            : null;

        Log.Info(
            "AWS S3 provider trying to connect. ServiceUrl={ServiceUrl} UseSsl={UseSsl}. {AccessKey}",
            config.ServiceURL,
            options.UseSsl,
            accessKeyTail + "***...");

        // A non-blank session token selects temporary session credentials; otherwise a plain key
        // pair is used.
        AWSCredentials credentials = string.IsNullOrWhiteSpace(options.SessionToken)
            ? new BasicAWSCredentials(options.AccessKey, options.SecretKey)
            : new SessionAWSCredentials(options.AccessKey, options.SecretKey, options.SessionToken);

        var client = new AmazonS3Client(credentials, config);
        // The swap is atomic, and only the client it replaces is disposed, so a repeated connect
        // does not leak the previous client.
        Interlocked.Exchange(ref _s3Client, client)?.Dispose();

        Log.Info(
            "AWS S3 provider connected. ServiceUrl={ServiceUrl} UseSsl={UseSsl}",
            config.ServiceURL,
            options.UseSsl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Pages through ListObjectsV2 using continuation tokens and yields items lazily, so a consumer
    /// that stops early also stops further requests. In non-recursive mode the "/" delimiter makes
    /// the service group deeper keys into common prefixes, which are yielded as directory items
    /// with size 0 and no timestamp.
    /// </summary>
    public async IAsyncEnumerable<StorageObjectItem> ListObjectsAsync(
        string bucket,
        string? prefix = null,
        bool recursive = true,
        bool versions = false,
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        if (versions)
        {
            throw new NotSupportedException("AWS provider list versions path is not implemented in this phase.");
        }

        var client = EnsureConnected();
        string? continuationToken = null;
        do
        {
            ct.ThrowIfCancellationRequested();
            var request = new ListObjectsV2Request
            {
                BucketName = bucket,
                Prefix = prefix,
                Delimiter = recursive ? null : "/",
                ContinuationToken = continuationToken
            };

            var response = await client.ListObjectsV2Async(request, ct).ConfigureAwait(false);

            // Common prefixes are yielded only in non-recursive mode, before the objects on the
            // same page.
            if (!recursive && response.CommonPrefixes is { Count: > 0 })
            {
                foreach (var commonPrefix in response.CommonPrefixes)
                {
                    if (string.IsNullOrWhiteSpace(commonPrefix))
                    {
                        continue;
                    }

                    yield return new StorageObjectItem(commonPrefix, true, 0L, null, null, null, null, null);
                }
            }

            if (response.S3Objects is { Count: > 0 })
            {
                foreach (var s3Object in response.S3Objects)
                {
                    // A missing key becomes an empty string, and a missing or negative size
                    // becomes 0.
                    var key = s3Object.Key ?? string.Empty;
                    var size = s3Object.Size.GetValueOrDefault();
                    if (size < 0L)
                    {
                        size = 0L;
                    }

                    yield return new StorageObjectItem(
                        key,
                        key.EndsWith("/", StringComparison.Ordinal),
                        size,
                        ToDateTimeOffset(s3Object.LastModified),
                        s3Object.ETag,
                        null,
                        null,
                        null);
                }
            }

            // Paging stops when the response is not truncated or the next token is blank.
            continuationToken = response.IsTruncated.GetValueOrDefault() ? response.NextContinuationToken : null;
        }
        while (!string.IsNullOrWhiteSpace(continuationToken));
    }

    /// <summary>
    /// The object key and payload encoding come from ExtractionMetadataObject, so deletes of the
    /// paired metadata in the watcher find the same key.
    /// </summary>
    public async Task UploadExtractionMetadataAsync(
        string bucket,
        string prefix,
        string relativePath,
        string json,
        CancellationToken ct = default)
    {
        var normalizedPrefix = NormalizePrefix(prefix);
        var key = BuildExtractionObjectKey(normalizedPrefix, relativePath);
        var payload = ExtractionMetadataObject.EncodePayload(json);

        var client = EnsureConnected();
        // The using statement owns the stream, so the SDK is told not to close it (AutoCloseStream
        // = false).
        await using var stream = new MemoryStream(payload, writable: false);
        await client.PutObjectAsync(new PutObjectRequest
        {
            BucketName = bucket,
            Key = key,
            InputStream = stream,
            ContentType = "application/json; charset=utf-8",
            AutoCloseStream = false
        }, ct).ConfigureAwait(false);

        Log.Debug("AWS extraction metadata uploaded. Bucket={Bucket} Key={Key} Bytes={Bytes}",
            bucket, key, payload.Length);
    }

    /// <summary>
    /// The mirror and watcher uploads all pass through here. Two kinds of file return a completed
    /// task without uploading: the metadata database, which UploadSyncMetadataDatabaseAsync uploads
    /// once per run, and any file named ".torterex-root-id". The method is virtual, so a subclass
    /// can intercept every upload.
    /// </summary>
    public virtual Task UploadAsync(
        string bucket,
        string objectKey,
        string filePath,
        string contentType = "application/octet-stream",
        CancellationToken ct = default)
    {
        var client = EnsureConnected();
        if (SyncMetadataUpload.IsMetadataDatabase(filePath))
        {
            Log.Debug("AWS mirror: Skipping metadata database on the change path; it uploads once per run. Key={Key}", objectKey);
            return Task.CompletedTask;
        }

        return Path.GetFileName(filePath).Equals(".torterex-root-id", StringComparison.OrdinalIgnoreCase)
            ? Task.CompletedTask
            : UploadWithMetadataAsync(client, bucket, objectKey, filePath, contentType, ct);
    }

    /// <summary>
    /// After a successful put, the sidecar baseline is set to the current time rather than the
    /// file's write time. A later edit therefore has to land more than the tolerance after the
    /// upload to count as newer. If the put throws, no baseline is written and the error
    /// propagates.
    /// </summary>
    private static async Task UploadWithMetadataAsync(
        IAmazonS3 client,
        string bucket,
        string objectKey,
        string filePath,
        string contentType,
        CancellationToken ct)
    {
        await client.PutObjectAsync(new PutObjectRequest
        {
            BucketName = bucket,
            Key = objectKey,
            FilePath = filePath,
            ContentType = contentType
        }, ct).ConfigureAwait(false);

        try
        {
            LocalFileSyncMetadata.WriteRemoteMtimeUtc(filePath, DateTimeOffset.UtcNow);
        }
        catch
        {
            // Swallow metadata sync errors to prevent resync loops.
        }
    }

    /// <summary>
    /// Creates any missing parent folders, then streams the object into a new or truncated file.
    /// After the copy, the file's own last-write time is recorded as its baseline.
    /// </summary>
    public async Task DownloadAsync(
        string bucket,
        string objectKey,
        string destinationPath,
        string? versionId = null,
        CancellationToken ct = default)
    {
        var client = EnsureConnected();
        var parent = Path.GetDirectoryName(destinationPath);
        if (!string.IsNullOrWhiteSpace(parent))
        {
            Directory.CreateDirectory(parent);
        }

        using var response = await client.GetObjectAsync(new GetObjectRequest
        {
            BucketName = bucket,
            Key = objectKey,
            VersionId = versionId
        }, ct).ConfigureAwait(false);

        await using var destination = File.Create(destinationPath);
        await response.ResponseStream.CopyToAsync(destination, ct).ConfigureAwait(false);
        try
        {
            // Using the file's own write time as the baseline means an unchanged downloaded file
            // is not newer than its baseline, so the upload decision will not send it back.
            var lastWriteUtc = DateTime.SpecifyKind(File.GetLastWriteTimeUtc(destinationPath), DateTimeKind.Utc);
            LocalFileSyncMetadata.WriteRemoteMtimeUtc(destinationPath, new DateTimeOffset(lastWriteUtc));
        }
        catch
        {
            // Swallow metadata sync errors to prevent resync loops.
        }
    }

    /// <summary>
    /// Runs in three steps: list and filter remote objects, download them one at a time, then
    /// optionally delete local files that match the filters but were not listed. Any failed
    /// download deletes its partial file and rethrows, which ends the whole mirror.
    /// </summary>
    public virtual async Task MirrorBucketToLocalAsync(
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
        var client = EnsureConnected();
        if (!Directory.Exists(localDir))
        {
            throw new DirectoryNotFoundException($"Local directory not found: {localDir}");
        }

        // Registers the folder with the sync-metadata layer before any baseline is written under
        // it.
        LocalFileSyncMetadata.RegisterRoot(localDir);

        var normalizedPrefix = NormalizePrefix(prefix);
        // The trailing slash keeps prefix "data" from also matching keys such as "data2/x".
        var listPrefix = string.IsNullOrWhiteSpace(normalizedPrefix) ? null : normalizedPrefix + "/";
        var processedFiles = new List<(string Key, string RelativePath, long Size)>();
        await foreach (var @object in ListObjectsAsync(bucket, listPrefix, true, false, ct))
        {
            if (@object.IsDirectory)
            {
                continue;
            }

            // Keys under the prefix lose it. For example, "data/a/b.txt" with prefix "data"
            // becomes "a/b.txt".
            var rel = ToRelativePath(@object.Key, normalizedPrefix);
            if (string.IsNullOrWhiteSpace(rel))
            {
                continue;
            }

            // Remote objects carry no creation time, so null is passed for it and only size-based
            // attribute rules can apply.
            if (!FileMatch(rel, includes, excludes, syncRules, null, Math.Max(0L, @object.Size), true))
            {
                continue;
            }

            processedFiles.Add((@object.Key, rel, Math.Max(0L, @object.Size)));
        }

        // Totals are fixed before any download, so progress fractions are computed against the
        // filtered listing.
        var filesTotal = processedFiles.Count;
        var bytesTotal = processedFiles.Sum(c => c.Size);
        progress?.Report(new StorageTransferProgress
        {
            Phase = StorageTransferPhase.Listing,
            FilesDone = 0,
            FilesTotal = filesTotal,
            BytesDone = 0,
            BytesTotal = bytesTotal,
            CurrentKey = string.Empty,
            CurrentBytesDone = 0,
            CurrentBytesTotal = 0
        });

        // Every listed path is recorded here before the safety check below. The removeExtraneous
        // step therefore also keeps local files whose remote object was skipped.
        var expectedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // The trailing separator makes the prefix check exact: "C:\data\" does not match
        // "C:\data2\x".
        var localRootFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(localDir)) + Path.DirectorySeparatorChar;
        var filesDone = 0;
        var bytesDone = 0L;
        foreach (var candidate in processedFiles)
        {
            ct.ThrowIfCancellationRequested();
            expectedFiles.Add(candidate.RelativePath);
            var destinationPath = Path.GetFullPath(Path.Combine(localDir, candidate.RelativePath.Replace('/', Path.DirectorySeparatorChar)));
            // Rejects keys whose relative part climbs out of the folder, such as "../x", after
            // full-path resolution.
            if (!destinationPath.StartsWith(localRootFull, StringComparison.OrdinalIgnoreCase))
            {
                Log.Warn("AWS mirror: Skipping object whose path resolves outside the local directory. Key={Key}", candidate.Key);
                continue;
            }
            var directory = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory!);
            }

            // In create-only mode an existing local file is counted as done, with its full size,
            // and no download happens.
            if (!overwrite && File.Exists(destinationPath))
            {
                filesDone++;
                bytesDone += candidate.Size;
                progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Downloading,
                    CurrentKey = candidate.Key,
                    CurrentBytesDone = candidate.Size,
                    CurrentBytesTotal = candidate.Size,
                    FilesDone = filesDone,
                    FilesTotal = filesTotal,
                    BytesDone = bytesDone,
                    BytesTotal = bytesTotal
                });
                continue;
            }

            onFileStarted?.Invoke(candidate.Key);
            try
            {
                using var response = await client.GetObjectAsync(new GetObjectRequest
                {
                    BucketName = bucket,
                    Key = candidate.Key
                }, ct).ConfigureAwait(false);

                // The write stream is closed by this block before the timestamp is read, so the
                // recorded baseline reflects the finished file.
                await using (var destination = File.Create(destinationPath))
                {
                    await response.ResponseStream.CopyToAsync(destination, ct).ConfigureAwait(false);
                }

                try
                {
                    var lastWriteUtc = DateTime.SpecifyKind(File.GetLastWriteTimeUtc(destinationPath), DateTimeKind.Utc);
                    LocalFileSyncMetadata.WriteRemoteMtimeUtc(destinationPath, new DateTimeOffset(lastWriteUtc));
                }
                catch
                {
                    // Swallow metadata sync errors to prevent resync loops.
                }
                onFileCompleted?.Invoke(candidate.Key);
                filesDone++;
                bytesDone += candidate.Size;
                progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Downloading,
                    CurrentKey = candidate.Key,
                    CurrentBytesDone = candidate.Size,
                    CurrentBytesTotal = candidate.Size,
                    FilesDone = filesDone,
                    FilesTotal = filesTotal,
                    BytesDone = bytesDone,
                    BytesTotal = bytesTotal
                });
            }
            catch
            {
                // Removes the partial file so a later create-only run does not mistake it for a
                // completed download.
                TryDeleteFile(destinationPath);
                throw;
            }
        }

        // Deletion uses the four-argument filter, without creation-time or size gates. Local files
        // that fail the filters are never removed, even if they are absent remotely.
        if (removeExtraneous)
        {
            progress?.Report(new StorageTransferProgress
            {
                Phase = StorageTransferPhase.Deleting,
                CurrentKey = string.Empty,
                CurrentBytesDone = 0,
                CurrentBytesTotal = 0,
                FilesDone = filesDone,
                FilesTotal = filesTotal,
                BytesDone = bytesDone,
                BytesTotal = bytesTotal
            });
            // The local folder is enumerated again here, so files created after the listing also
            // get deleted if they match the filters and are not expected.
            foreach (var localFile in Directory.EnumerateFiles(localDir, "*", SearchOption.AllDirectories))
            {
                ct.ThrowIfCancellationRequested();
                var rel = Path.GetRelativePath(localDir, localFile).Replace('\\', '/');
                if (!FileMatch(rel, includes, excludes, syncRules))
                {
                    continue;
                }

                if (expectedFiles.Contains(rel))
                {
                    continue;
                }

                TryDeleteFile(localFile);
            }

            RemoveEmptyDirectories(localDir);
        }
        progress?.Report(new StorageTransferProgress
        {
            Phase = StorageTransferPhase.Ready,
            CurrentKey = string.Empty,
            CurrentBytesDone = 0,
            CurrentBytesTotal = 0,
            FilesDone = filesDone,
            FilesTotal = filesTotal,
            BytesDone = bytesDone,
            BytesTotal = bytesTotal
        });
    }

    /// <summary>
    /// Enumerates local files, filters them, and puts metadata JSON last. Each file is then decided
    /// against the preloaded baselines and uploaded one at a time. The metadata database goes up
    /// after every file has succeeded, and the last report is Ready. An upload error runs
    /// onFileFailed and onFileFinalized, then ends the mirror.
    /// </summary>
    public virtual async Task MirrorLocalToBucketAsync(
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
        EnsureConnected();
        if (!Directory.Exists(localDir))
        {
            throw new DirectoryNotFoundException($"Local directory not found: {localDir}");
        }

        LocalFileSyncMetadata.RegisterRoot(localDir);

        var normalizedPrefix = NormalizePrefix(prefix);
        var candidates = Directory.EnumerateFiles(localDir, "*", SearchOption.AllDirectories)
            .Select(path =>
            {
                var info = new FileInfo(path);
                var relativePath = Path.GetRelativePath(localDir, path).Replace('\\', '/');
                return new
                {
                    LocalPath = path,
                    RelativePath = relativePath,
                    Key = BuildObjectKey(normalizedPrefix, relativePath),
                    LastWriteUtc = new DateTimeOffset(DateTime.SpecifyKind(info.LastWriteTimeUtc, DateTimeKind.Utc)),
                    DateCreatedUtc = new DateTimeOffset(info.CreationTimeUtc),
                    Size = Math.Max(0, info.Length)
                };
            })
            .Where(file => FileMatch(file.RelativePath, includes, excludes, syncRules, file.DateCreatedUtc, file.Size, true))
            .OrderBy(file => IsMetadataJsonRel(file.RelativePath) ? 1 : 0)
            .ToList();

        // Baselines are loaded after enumeration and used for every file, so a baseline written
        // during this run does not change later decisions in it.
        var baselines = LocalFileSyncMetadata.LoadBaselinesForRoot(localDir);

        var filesTotal = candidates.Count;
        var bytesTotal = candidates.Sum(c => c.Size);
        progress?.Report(new StorageTransferProgress
        {
            Phase = StorageTransferPhase.Scanning,
            CurrentKey = string.Empty,
            CurrentBytesDone = 0,
            CurrentBytesTotal = 0,
            FilesDone = 0,
            FilesTotal = filesTotal,
            BytesDone = 0,
            BytesTotal = bytesTotal
        });
        var filesDone = 0;
        var bytesDone = 0L;
        foreach (var candidate in candidates)
        {
            ct.ThrowIfCancellationRequested();
            var isMetadataJson = IsMetadataJsonRel(candidate.RelativePath);
            var baseline = ResolveSyncBaselineInfo(candidate.LocalPath, isMetadataJson, baselines);
            var decision = ComputeSyncUploadDecision(overwrite, isMetadataJson, candidate.LastWriteUtc, baseline);
            LogSyncDecision(
                candidate.LocalPath,
                decision.ShouldUpload,
                overwrite,
                isMetadataJson,
                decision.RemoteExists,
                decision.HeadFailed,
                baseline.HasAttr,
                candidate.LastWriteUtc,
                baseline.HasAttr ? baseline.AttrTime : null,
                baseline.DbInfo);

            // A skipped file is counted as done and gets only onFileFinalized, never onFileStarted
            // or onFileCompleted. The watcher's backfill hooks rely on this when they count active
            // transfers.
            if (!decision.ShouldUpload)
            {
                filesDone++;
                bytesDone += candidate.Size;
                progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Uploading,
                    CurrentKey = candidate.Key,
                    CurrentBytesDone = candidate.Size,
                    CurrentBytesTotal = candidate.Size,
                    FilesDone = filesDone,
                    FilesTotal = filesTotal,
                    BytesDone = bytesDone,
                    BytesTotal = bytesTotal
                });
                onFileFinalized?.Invoke(candidate.Key);
                continue;
            }

            onFileStarted?.Invoke(candidate.Key);
            try
            {
                // This goes through the virtual UploadAsync, so files it chooses to skip still
                // take the completion path below.
                await UploadAsync(bucket, candidate.Key, candidate.LocalPath, ct: ct).ConfigureAwait(false);
                try
                {
                    LocalFileSyncMetadata.WriteRemoteMtimeUtc(candidate.LocalPath, DateTimeOffset.UtcNow);
                }
                catch
                {
                    // Swallow metadata sync errors to prevent resync loops.
                }
                onFileCompleted?.Invoke(candidate.Key);
                filesDone++;
                bytesDone += candidate.Size;
                progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Uploading,
                    CurrentKey = candidate.Key,
                    CurrentBytesDone = candidate.Size,
                    CurrentBytesTotal = candidate.Size,
                    FilesDone = filesDone,
                    FilesTotal = filesTotal,
                    BytesDone = bytesDone,
                    BytesTotal = bytesTotal
                });
            }
            catch
            {
                // The finally block runs onFileFinalized for every file that was attempted,
                // whether it succeeded or failed.
                onFileFailed?.Invoke(candidate.Key);
                throw;
            }
            finally
            {
                onFileFinalized?.Invoke(candidate.Key);
            }
        }

        // This step is reached only when no upload threw. Its own errors are logged and swallowed,
        // so the run can still end normally after a cancellation that lands here.
        await UploadSyncMetadataDatabaseAsync(localDir, bucket, normalizedPrefix, ct).ConfigureAwait(false);
        progress?.Report(new StorageTransferProgress
        {
            Phase = StorageTransferPhase.Ready,
            CurrentKey = string.Empty,
            CurrentBytesDone = 0,
            CurrentBytesTotal = 0,
            FilesDone = filesDone,
            FilesTotal = filesTotal,
            BytesDone = bytesDone,
            BytesTotal = bytesTotal
        });
    }

    /// <summary>
    /// Watches the folder and uploads, or deletes remotely, changed files after a debounce window.
    /// Alongside this, a periodic full sync runs MirrorLocalToBucketAsync as backfill, and
    /// foreground events pause that backfill. Event handlers feed a pending map. A processing loop
    /// dequeues due entries and handles them one at a time, with a time-bounded retry. A periodic
    /// loop starts full syncs on a timer or on request and yields to foreground work. The method
    /// returns only after ct is cancelled and both loops have stopped.
    /// </summary>
    public virtual async Task MirrorLocalToBucketWatchAsync(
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
        EnsureConnected();
        if (!Directory.Exists(localDir))
        {
            throw new DirectoryNotFoundException($"Local directory not found: {localDir}");
        }
        LocalFileSyncMetadata.RegisterRoot(localDir);

        var normalizedPrefix = NormalizePrefix(prefix);
        // Pending entries are keyed by full local path, ignoring case. An entry is due once its
        // NextAttemptUtc is at or before now.
        var pending = new ConcurrentDictionary<string, WatcherPendingState>(StringComparer.OrdinalIgnoreCase);
        // Holds paths currently being handled. Events for these paths are dropped rather than
        // queued.
        var inProgress = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        // Holds the time each path last finished or gave up on retries. New events for that path
        // are ignored until a cooldown of twice the debounce interval has passed.
        var recentlyProcessed = new ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        // Holds events that arrive during a full sync, plus pending entries moved aside when one
        // starts. They are replayed into the pending map when the full sync ends.
        var suppressedForegroundEvents = new ConcurrentDictionary<string, WatcherPendingState>(StringComparer.OrdinalIgnoreCase);
        // These ints act as booleans and counters shared between the event thread and both loops,
        // so every access uses Interlocked or Volatile. backfillCycleActive stays set across
        // preempted runs until a cycle completes. A nextFullSyncDueUtcTicks value of 0 means no
        // scheduled time is shown.
        var backfillInProgress = 0;
        var backfillPreemptRequested = 0;
        var backfillActiveTransfers = 0;
        var backfillCycleActive = 0;
        var backfillResumeRequested = 0;
        var readyPrimaryClaimedForProcessing = 0;
        var backfillPreemptRequestedAtTimestamp = 0L;
        var nextFullSyncDueUtcTicks = 0L;
        var suppressEvents = 0;
        CancellationTokenSource? activeBackfillRunCts = null;
        // Replaced as a whole array, never changed in place, so snapshot readers always see a
        // consistent list.
        var backfillQueuePaths = Array.Empty<string>();
        // Two separate tokens let shutdown stop foreground processing first and the periodic loop
        // second.
        var processingCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var periodicCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // Starts at zero, and each release checks for a zero count first. At most one wake-up is
        // therefore queued for the periodic loop, however many requests arrive.
        var runNowSignal = new SemaphoreSlim(0);
        var watcherContext = new WatcherProcessingContext(
            bucket,
            normalizedPrefix,
            removeOnDelete,
            overwrite,
            debounceInterval,
            progress);
        FileSystemWatcher? watcher = null;

        // Merges the pending and suppressed maps, keeping the later NextAttemptUtc when a path is
        // in both. It then counts the due entries and reports them with the full-sync state. Path
        // details are included only when both providers opt in, and are sorted and limited. For
        // example, with a limit of 2 and paths c, a, b, the result is a, b. Any exception,
        // including one from the callback, is swallowed, so the event and loop callers never fail
        // here.
        void PublishQueueSnapshot()
        {
            if (onQueueSnapshotChanged is null)
            {
                return;
            }

            try
            {
                var merged = new Dictionary<string, WatcherPendingState>(StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in pending)
                {
                    merged[kvp.Key] = kvp.Value;
                }

                foreach (var kvp in suppressedForegroundEvents)
                {
                    if (!merged.TryGetValue(kvp.Key, out var existing) || existing.NextAttemptUtc < kvp.Value.NextAttemptUtc)
                    {
                        merged[kvp.Key] = kvp.Value;
                    }
                }

                var total = merged.Count;
                var nowUtc = GetWatcherUtcNow();
                var dueCount = merged.Values.Count(state => state.NextAttemptUtc <= nowUtc);
                var includeSemanticQueuePaths = false;
                try
                {
                    includeSemanticQueuePaths = includeQueuePaths?.Invoke() == true;
                }
                catch
                {
                    includeSemanticQueuePaths = false;
                }
                var queuePathLimit = 0;
                if (includeSemanticQueuePaths)
                {
                    try
                    {
                        queuePathLimit = Math.Max(0, queuePathLimitProvider?.Invoke() ?? 0);
                    }
                    catch
                    {
                        queuePathLimit = 0;
                    }
                }

                var queuePathDetails = includeSemanticQueuePaths && queuePathLimit > 0
                    ? merged
                        .Select(static kvp => kvp)
                        .ToArray()
                        .Select(entry =>
                        {
                            var relativePath = ToRelativeWatcherPath(localDir, entry.Key);
                            if (string.IsNullOrWhiteSpace(relativePath))
                            {
                                return null;
                            }

                            return new WatcherQueuePathSnapshot(
                                relativePath,
                                entry.Value.LastEventUtc,
                                entry.Value.NextAttemptUtc);
                        })
                        .Where(static item => item != null)
                        .OrderBy(static item => item!.Path, StringComparer.OrdinalIgnoreCase!)
                        .Take(queuePathLimit)
                        .Select(static item => item!)
                        .ToArray()
                    : Array.Empty<WatcherQueuePathSnapshot>();
                var queuePaths = queuePathDetails.Select(static item => item.Path).ToArray();
                // Full-sync remaining counts and paths are reported only while a cycle is active;
                // otherwise they are empty.
                var isFullSyncRunning = Volatile.Read(ref backfillCycleActive) != 0;
                var fullSyncPreemptionRequested = isFullSyncRunning && Volatile.Read(ref backfillPreemptRequested) != 0;
                var fullSyncQueuePaths = isFullSyncRunning
                    ? Volatile.Read(ref backfillQueuePaths)
                    : Array.Empty<string>();
                var fullSyncQueuePathDetails = (includeSemanticQueuePaths && queuePathLimit > 0) && isFullSyncRunning
                    ? fullSyncQueuePaths.Take(queuePathLimit).ToArray()
                    : Array.Empty<string>();
                var fullSyncRemaining = isFullSyncRunning ? fullSyncQueuePaths.Length : 0;
                // The next due time is shown only when no full sync is running and a positive tick
                // value has been stored.
                DateTime? nextFullSyncDueUtcForScheduled = null;
                if (!isFullSyncRunning)
                {
                    var nextTicks = Volatile.Read(ref nextFullSyncDueUtcTicks);
                    if (nextTicks > 0L)
                    {
                        nextFullSyncDueUtcForScheduled = new DateTime(nextTicks, DateTimeKind.Utc);
                    }
                }

                onQueueSnapshotChanged(new WatcherQueueSnapshot(
                    total,
                    queuePaths,
                    fullSyncRemaining,
                    fullSyncQueuePathDetails,
                    isFullSyncRunning,
                    nextFullSyncDueUtcForScheduled,
                    queuePathDetails,
                    fullSyncPreemptionRequested,
                    dueCount));
            }
            catch
            {
            }
        }
        // Maps a finished backfill object key back to its relative path and drops it from the
        // queue snapshot. A same-instance result means the path was not listed, so nothing is
        // written or published.
        void MarkBackfillCompletedKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            var rel = ToRelativePath(key, normalizedPrefix).Replace('\\', '/').TrimStart('/');
            if (rel.Length == 0)
            {
                return;
            }

            var currentPaths = Volatile.Read(ref backfillQueuePaths);
            var updatedPaths = RemoveRelativePathCaseInsensitive(currentPaths, rel);
            if (ReferenceEquals(currentPaths, updatedPaths))
            {
                return;
            }

            Volatile.Write(ref backfillQueuePaths, updatedPaths);
            PublishQueueSnapshot();
        }
        // Uses the four-argument filter, without attribute gates; size and creation-time rules are
        // checked later, when the file is processed.
        bool MatchesWatcherFilters(string fullPath, out string relativePath)
        {
            relativePath = Path.GetRelativePath(localDir, fullPath).Replace('\\', '/');
            return FileMatch(relativePath, includes, excludes, syncRules);
        }
        // A path that cannot be resolved is counted as primary rather than helper.
        bool IsForegroundHelperPath(string fullPath)
        {
            try
            {
                return IsForegroundHelperOrInternalPath(Path.GetRelativePath(localDir, fullPath).Replace('\\', '/'));
            }
            catch
            {
                return false;
            }
        }
        // Only entries already due are counted, taken from both the pending and suppressed maps,
        // so events held back during a full sync also count toward preemption.
        void GetForegroundReadyCounts(DateTime nowUtc, out int readyPrimary, out int readyHelper)
        {
            var merged = new Dictionary<string, WatcherPendingState>(StringComparer.OrdinalIgnoreCase);
            MergePendingSnapshot(merged, pending);
            MergePendingSnapshot(merged, suppressedForegroundEvents);
            readyPrimary = 0;
            readyHelper = 0;
            foreach (var item in merged)
            {
                if (item.Value.NextAttemptUtc > nowUtc)
                {
                    continue;
                }

                if (IsForegroundHelperPath(item.Key))
                {
                    readyHelper++;
                }
                else
                {
                    readyPrimary++;
                }
            }
        }
        // Does nothing unless a resume is pending and the periodic loop is still live. It wakes
        // the loop so a preempted full sync is reconsidered as soon as foreground work changes.
        void SignalResumeIfRequested()
        {
            if (Volatile.Read(ref backfillResumeRequested) == 0)
            {
                return;
            }

            if (periodicCts.IsCancellationRequested)
            {
                return;
            }

            try
            {
                if (runNowSignal.CurrentCount == 0)
                {
                    runNowSignal.Release();
                }
            }
            catch
            {
                // semaphore race is acceptable
            }
        }
        // Does nothing unless a backfill run is in progress. The request flag is set once per run,
        // and its timestamp is recorded only on the first set. If no backfill transfer is active,
        // the run is cancelled now. Otherwise the cancel happens in finalizeBackfillTransfer, once
        // the last active transfer finishes.
        void SignalPreemptionIfNeeded(string reason, bool requireReadyForeground)
        {
            if (Volatile.Read(ref backfillInProgress) == 0)
            {
                return;
            }

            if (requireReadyForeground)
            {
                var snapshotNow = GetWatcherUtcNow();
                GetForegroundReadyCounts(snapshotNow, out var readyPrimary, out var readyHelper);
                // With the ready gate on, a preemption needs at least one ready primary entry or
                // at least 50 ready helper entries.
                if (readyPrimary <= 0 && readyHelper < WatcherHelperReadyPreemptThreshold)
                {
                    return;
                }

                if (readyPrimary <= 0)
                {
                    Log.Debug(
                        "AWS watcher helper batch preemption gate reached. ReadyHelper={ReadyHelper} Threshold={Threshold}",
                        readyHelper,
                        WatcherHelperReadyPreemptThreshold);
                }
            }

            var previous = Interlocked.Exchange(ref backfillPreemptRequested, 1);
            if (previous == 0)
            {
                Volatile.Write(ref backfillPreemptRequestedAtTimestamp, Stopwatch.GetTimestamp());
                Log.Info("AWS watcher backfill preemption requested. Reason={Reason}", reason);
            }

            if (Volatile.Read(ref backfillActiveTransfers) == 0)
            {
                try
                {
                    Volatile.Read(ref activeBackfillRunCts)?.Cancel();
                }
                catch
                {
                    // ignore cancellation race
                }
            }
        }
        // Sets the resume flag and marks the run as due now, then wakes the periodic loop. The
        // loop then skips its scheduled wait and goes straight to the foreground-work gate. It is
        // ignored once the periodic loop has been cancelled.
        void RequestManualRunNow(string reason)
        {
            if (periodicCts.IsCancellationRequested)
            {
                return;
            }
            Interlocked.Exchange(ref backfillResumeRequested, 1);
            Volatile.Write(ref nextFullSyncDueUtcTicks, GetWatcherUtcNow().Ticks);
            PublishQueueSnapshot();
            try
            {
                if (runNowSignal.CurrentCount == 0)
                {
                    runNowSignal.Release();
                }
            }
            catch
            {
                // semaphore race is acceptable
            }
            Log.Info("AWS watcher manual full-sync run requested. Reason={Reason}", reason);
        }
        // External preemption requests bypass the ready-foreground gate and always preempt a
        // running backfill.
        void RequestPreemptionNoSemanticGate(string reason) =>
            SignalPreemptionIfNeeded(reason, requireReadyForeground: false);
        // Called from watcher event threads. During a full sync, matching events are stored in the
        // suppressed map without the in-progress or cooldown checks. Otherwise an event passes the
        // filter, in-progress and cooldown checks, then replaces the path's pending entry. That
        // pushes its due time forward, clears any failure count, and lets a later change overwrite
        // an earlier delete request. The caller is then notified, and resume and preemption are
        // checked.
        void HandleChange(string fullPath, bool deleteRequested)
        {
            if (Volatile.Read(ref suppressEvents) != 0)
            {
                if (!MatchesWatcherFilters(fullPath, out _))
                {
                    Log.Debug(
                        "AWS watcher enqueue dropped by periodic suppression. Path={Path}",
                        fullPath);
                    return;
                }

                var suppressedNowUtc = GetWatcherUtcNow();
                var suppressedState = CreatePendingStateForEvent(
                    suppressedNowUtc,
                    Math.Max(100, debounceInterval),
                    deleteRequested);
                suppressedForegroundEvents.AddOrUpdate(
                    fullPath,
                    _ => suppressedState,
                    (_, _) => suppressedState);
                SignalResumeIfRequested();
                SignalPreemptionIfNeeded(fullPath, requireReadyForeground: true);
                Log.Debug(
                    "AWS watcher enqueue suppressed during periodic sync. Path={Path}",
                    fullPath);
                return;
            }

            if (processingCts.IsCancellationRequested)
            {
                Log.Debug("AWS watcher enqueue skipped due to cancellation. Path={Path}", fullPath);
                return;
            }

            if (!MatchesWatcherFilters(fullPath, out var relativePath))
            {
                Log.Debug("AWS watcher enqueue skipped by filters. Path={Path}", fullPath);
                return;
            }

            var now = GetWatcherUtcNow();
            if (inProgress.ContainsKey(fullPath))
            {
                Log.Debug("AWS watcher enqueue skipped because path is in progress. Path={Path}", fullPath);
                return;
            }

            // For example, a debounce of 5000 ms gives a 10000 ms cooldown; any debounce below 100
            // ms gives 200 ms.
            var cooldownMs = Math.Max(100, debounceInterval) * 2;
            if (recentlyProcessed.TryGetValue(fullPath, out var lastProcessed))
            {
                var elapsedMs = (now - lastProcessed).TotalMilliseconds;
                if (elapsedMs < cooldownMs)
                {
                    Log.Debug(
                        "AWS watcher enqueue skipped by cooldown. Path={Path} CooldownMs={CooldownMs}",
                        fullPath,
                        cooldownMs);
                    return;
                }
            }

            var debounceInWindow = Math.Max(100, debounceInterval);
            var pendingState = CreatePendingStateForEvent(now, debounceInWindow, deleteRequested);
            // Checked only to choose which log message to write; the update below is the same
            // either way.
            var hadExisting = pending.ContainsKey(fullPath);
            pending.AddOrUpdate(
                fullPath,
                _ => pendingState,
                (_, _) => pendingState);

            if (hadExisting)
            {
                Log.Debug(
                    "AWS watcher entry debounced. Path={Path} Delete={DeleteRequested}",
                    fullPath,
                    deleteRequested);
            }
            else
            {
                Log.Debug(
                    "AWS watcher entry queued. Path={Path} Delete={DeleteRequested}",
                    fullPath,
                    deleteRequested);
            }

            try
            {
                onQueueCountChanged?.Invoke(pending.Count);
            }
            catch
            {
            }
            PublishQueueSnapshot();
            SignalResumeIfRequested();
            SignalPreemptionIfNeeded(fullPath, requireReadyForeground: true);
        }
        // Moves suppressed events into the pending map after a full sync, overwriting any pending
        // entry for the same path. Under shutdown they are discarded instead.
        void ReplayDeferredForegroundEvents()
        {
            if (suppressedForegroundEvents.IsEmpty)
            {
                return;
            }

            if (processingCts.IsCancellationRequested)
            {
                suppressedForegroundEvents.Clear();
                return;
            }

            foreach (var key in suppressedForegroundEvents.ToArray())
            {
                if (!suppressedForegroundEvents.TryRemove(key.Key, out var state))
                {
                    continue;
                }

                pending.AddOrUpdate(
                    key.Key,
                    _ => state,
                    (_, _) => state);
            }

            try
            {
                onQueueCountChanged?.Invoke(pending.Count);
            }
            catch
            {
            }
            PublishQueueSnapshot();
            SignalResumeIfRequested();
        }
        // Called when a full sync starts. It moves every pending entry aside so the processing
        // loop sees nothing until the sync ends. On a path already set aside, the later
        // NextAttemptUtc is kept.
        void ReplayBufferedForegroundEvents()
        {
            if (pending.IsEmpty)
            {
                return;
            }

            foreach (var key in pending.ToArray())
            {
                if (!pending.TryRemove(key.Key, out var state))
                {
                    continue;
                }

                suppressedForegroundEvents.AddOrUpdate(
                    key.Key,
                    _ => state,
                    (_, existing) => existing.NextAttemptUtc >= state.NextAttemptUtc ? existing : state);
            }

            try
            {
                onQueueCountChanged?.Invoke(pending.Count);
            }
            catch
            {
            }
            PublishQueueSnapshot();
        }
        void OnCreated(object? sender, FileSystemEventArgs e) => HandleChange(e.FullPath, deleteRequested: false);
        void OnChanged(object? sender, FileSystemEventArgs e) => HandleChange(e.FullPath, deleteRequested: false);
        // A rename queues only the new path; nothing is sent for the old name.
        void OnRenamed(object? sender, RenamedEventArgs e) => HandleChange(e.FullPath, deleteRequested: false);
        // Deletes are ignored unless removeOnDelete was requested. The safety switch later decides
        // whether a bucket delete actually happens.
        void OnDeleted(object? sender, FileSystemEventArgs e)
        {
            if (!removeOnDelete)
            {
                return;
            }

            HandleChange(e.FullPath, deleteRequested: true);
        }

        // Processes one dequeued entry. If the object key cannot be built, the local path stands
        // in as the key. The path is marked in progress for the whole call. A Failed outcome or
        // unexpected exception goes to retry planning, and a success starts the cooldown.
        // Cancellation is rethrown without retry planning, but the finally block still clears the
        // in-progress mark. onFileFinalized is called only if onFileStarted was reached.
        async Task ProcessWatcherPendingEntryWithRetryBudgetAsync(
            (string Path, WatcherPendingState State) pendingEntry)
        {
            if (processingCts.Token.IsCancellationRequested)
            {
                return;
            }

            string? key = null;
            try
            {
                var relativePath = Path.GetRelativePath(localDir, pendingEntry.Path).Replace('\\', '/');
                key = BuildObjectKey(normalizedPrefix, relativePath);
            }
            catch
            {
                key = pendingEntry.Path;
            }

            var foregroundCallbacksStarted = false;
            var uploadResult = new WatcherUploadResult(WatcherUploadOutcome.Failed, key!);

            try
            {
                Log.Debug(
                    "AWS watcher processing start. Path={Path} Key={Key}",
                    pendingEntry.Path,
                    key);
                try
                {
                    onFileStarted?.Invoke(key!);
                }
                catch
                {
                }
                foregroundCallbacksStarted = true;
                inProgress[pendingEntry.Path] = 1;
                uploadResult = await ProcessWatcherPathAsync(
                    watcherContext,
                    localDir,
                    pendingEntry.Path,
                    pendingEntry.State.DeleteRequested,
                    includes,
                    excludes,
                    syncRules,
                    processingCts.Token).ConfigureAwait(false);

                if (uploadResult.Outcome == WatcherUploadOutcome.Failed)
                {
                    HandleWatcherProcessingFailure(uploadResult.Key, pendingEntry);
                }
                else
                {
                    try
                    {
                        onFileCompleted?.Invoke(uploadResult.Key);
                    }
                    catch
                    {
                    }
                    recentlyProcessed[pendingEntry.Path] = GetWatcherUtcNow();
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(
                    ex,
                    "AWS watch processing item failed. Local={Local} Path={Path}",
                    localDir,
                    pendingEntry.Path);
                HandleWatcherProcessingFailure(uploadResult.Key, pendingEntry);
            }
            finally
            {
                inProgress.TryRemove(pendingEntry.Path, out _);
                SignalResumeIfRequested();
                Log.Debug(
                    "AWS watcher processing end. Path={Path} Key={Key} Outcome={Outcome}",
                    pendingEntry.Path,
                    uploadResult.Key,
                    uploadResult.Outcome);

                if (foregroundCallbacksStarted)
                {
                    try
                    {
                        onFileFinalized?.Invoke(uploadResult.Key);
                    }
                    catch
                    {
                    }
                }
            }
        }
        // Requeues the entry with its next retry time, keeping the original event time and delete
        // flag. Once the five-minute window is spent, the entry is dropped: the path goes into
        // cooldown and the failure callback and observer run. An entry that is dropped is not
        // retried until a new event arrives after the cooldown.
        void HandleWatcherProcessingFailure(
            string key,
            (string Path, WatcherPendingState State) pendingEntry)
        {
            var failedNowUtc = GetWatcherUtcNow();
            if (TryComputeWatcherRetryPlan(
                    failedNowUtc,
                    pendingEntry.State.FirstFailureUtc,
                    pendingEntry.State.FailureCount,
                    out var effectiveFirstFailureUtc,
                    out var nextFailureCount,
                    out var retryDelay,
                    out var nextAttemptUtc))
            {
                pending[pendingEntry.Path] = new WatcherPendingState(
                    pendingEntry.State.LastEventUtc,
                    nextAttemptUtc,
                    effectiveFirstFailureUtc,
                    nextFailureCount,
                    pendingEntry.State.DeleteRequested);
                try
                {
                    onQueueCountChanged?.Invoke(pending.Count);
                }
                catch
                {
                }
                PublishQueueSnapshot();
                SignalResumeIfRequested();
                Log.Warn(
                    "AWS watcher retry scheduled. Path={Path} Key={Key} Failures={Failures} DelaySeconds={DelaySeconds} RetryUntil={RetryUntilUtc}",
                    pendingEntry.Path,
                    key,
                    nextFailureCount,
                    (int)retryDelay.TotalSeconds,
                    effectiveFirstFailureUtc.Add(WATCHER_RETRY_MAX_WINDOW));
                try
                {
                    WatcherRetryScheduledObserver?.Invoke(
                        pendingEntry.Path,
                        key,
                        nextFailureCount,
                        (int)retryDelay.TotalSeconds);
                }
                catch
                {
                }
                return;
            }

            recentlyProcessed[pendingEntry.Path] = failedNowUtc;
            try
            {
                onFileFailed?.Invoke(key);
            }
            catch
            {
            }
            Log.Error(
                "AWS watcher retry budget exhausted. Path={Path} Key={Key} Failures={Failures} RetryWindowSeconds={RetryWindowSeconds}",
                pendingEntry.Path,
                key,
                nextFailureCount,
                (int)WATCHER_RETRY_MAX_WINDOW.TotalSeconds);
            try
            {
                WatcherRetryExhaustedObserver?.Invoke(
                    pendingEntry.Path,
                    key,
                    nextFailureCount,
                    (int)WATCHER_RETRY_MAX_WINDOW.TotalSeconds);
            }
            catch
            {
            }
        }
        // Primary entries are always tried first, so a helper entry is processed only when no
        // primary entry is due.
        bool TryClaimReadyWatcherPathForProcessing(
            DateTime nowUtc,
            out (string Path, WatcherPendingState State, bool IsPrimary) claimedEntry)
        {
            if (TryDequeueReadyPendingEntry(nowUtc, primaryOnly: true, out var entry))
            {
                claimedEntry = (entry.Path, entry.State, IsPrimary: true);
                return true;
            }

            if (TryDequeueReadyPendingEntry(nowUtc, primaryOnly: false, out entry))
            {
                claimedEntry = (entry.Path, entry.State, IsPrimary: false);
                return true;
            }

            claimedEntry = default;
            return false;
        }
        // Scans a snapshot of the map, so concurrent inserts are not seen in this pass. TryRemove
        // makes sure only one caller gets an entry. Which due entry comes first follows the map's
        // enumeration order.
        bool TryDequeueReadyPendingEntry(
            DateTime nowUtc,
            bool primaryOnly,
            out (string Path, WatcherPendingState State) entry)
        {
            foreach (var item in pending.ToArray())
            {
                if (processingCts.Token.IsCancellationRequested)
                {
                    break;
                }

                if (nowUtc < item.Value.NextAttemptUtc)
                {
                    continue;
                }

                var isHelper = TryGetForegroundHelperFlag(localDir, item.Key, out var isHelperPath) && isHelperPath;
                if (primaryOnly && isHelper)
                {
                    continue;
                }

                if (!primaryOnly && !isHelper)
                {
                    continue;
                }

                if (pending.TryRemove(item.Key, out var state))
                {
                    Log.Debug(
                        "AWS watcher dequeued entry. Path={Path} Delete={DeleteRequested}",
                        item.Key,
                        state.DeleteRequested);
                    try
                    {
                        onQueueCountChanged?.Invoke(pending.Count);
                    }
                    catch
                    {
                    }
                    PublishQueueSnapshot();
                    SignalResumeIfRequested();
                    entry = (item.Key, state);
                    return true;
                }
            }

            entry = default;
            return false;
        }
        // Polls at the debounce interval clamped to 100–1000 ms: 5000 becomes 1000, 50 becomes
        // 100. While a backfill is running it processes nothing and only asks for gated
        // preemption. Otherwise it drains every due entry one at a time, reading the clock again
        // after each. Any non-cancellation exception is logged and rethrown, which ends the loop.
        async Task ProcessWatcherPendingQueueAsync()
        {
            try
            {
                var processingPollDelayMs = Math.Max(100, Math.Min(1000, debounceInterval));
                while (!processingCts.Token.IsCancellationRequested)
                {
                    await Task.Delay(processingPollDelayMs, processingCts.Token).ConfigureAwait(false);

                    if (processingCts.Token.IsCancellationRequested)
                    {
                        break;
                    }

                    if (Volatile.Read(ref backfillInProgress) != 0)
                    {
                        SignalPreemptionIfNeeded("ready-foreground", requireReadyForeground: true);
                        progress?.Report(new StorageTransferProgress
                        {
                            Lane = StorageTransferLane.BackfillFullSync,
                            Phase = StorageTransferPhase.Scanning,
                            CurrentKey = string.Empty,
                            CurrentBytesDone = 0,
                            CurrentBytesTotal = 0
                        });
                        continue;
                    }

                    var now = GetWatcherUtcNow();
                    var processedAny = false;
                    while (!processingCts.Token.IsCancellationRequested)
                    {
                        if (!TryClaimReadyWatcherPathForProcessing(now, out var claimedEntry))
                        {
                            break;
                        }

                        processedAny = true;
                        if (claimedEntry.IsPrimary)
                        {
                            // Claimed primary entries are counted so the periodic loop still sees
                            // foreground work after the entry has left the pending map.
                            Interlocked.Increment(ref readyPrimaryClaimedForProcessing);
                        }

                        try
                        {
                            await ProcessWatcherPendingEntryWithRetryBudgetAsync(
                                (claimedEntry.Path, claimedEntry.State)).ConfigureAwait(false);
                        }
                        finally
                        {
                            if (claimedEntry.IsPrimary)
                            {
                                Interlocked.Decrement(ref readyPrimaryClaimedForProcessing);
                                SignalResumeIfRequested();
                            }
                        }

                        now = GetWatcherUtcNow();
                    }

                    // Watching is reported only when this pass processed nothing and both the
                    // pending and in-progress maps are empty.
                    if (!processedAny && pending.IsEmpty && inProgress.IsEmpty)
                    {
                        progress?.Report(new StorageTransferProgress
                        {
                            Phase = StorageTransferPhase.Watching,
                            CurrentKey = string.Empty,
                            CurrentBytesDone = 0,
                            CurrentBytesTotal = 0
                        });
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Expected during shutdown.
            }
            catch (Exception ex)
            {
                Log.Error(
                    ex,
                    "AWS watch processing loop crashed. Local={Local} Bucket={Bucket} Prefix={Prefix}",
                    localDir,
                    bucket,
                    prefix ?? string.Empty);
                throw;
            }
        }
        // Each pass waits for the interval or a run-now signal unless a resume is pending. It
        // skips the pass while foreground work is ready or in progress. Otherwise it runs a full
        // sync with events suppressed and records whether the run was preempted. A preempted run
        // sets the resume flag, so the next pass starts without waiting.
        async Task RunPeriodicFullSyncLoopAsync()
        {
            try
            {
                while (!periodicCts.Token.IsCancellationRequested)
                {
                    var interval = WatcherPeriodicFullSyncInterval;
                    if (interval <= TimeSpan.Zero)
                    {
                        interval = TimeSpan.FromSeconds(WatcherPeriodicFullSyncSeconds);
                    }

                    var resumeRequested = Volatile.Read(ref backfillResumeRequested) != 0;
                    if (!resumeRequested)
                    {
                        Volatile.Write(ref nextFullSyncDueUtcTicks, GetWatcherUtcNow().Add(interval).Ticks);
                        PublishQueueSnapshot();
                        var scheduledDelay = Task.Delay(interval, periodicCts.Token);
                        var runNowWait = runNowSignal.WaitAsync(periodicCts.Token);
                        await Task.WhenAny(scheduledDelay, runNowWait).ConfigureAwait(false);
                        if (periodicCts.Token.IsCancellationRequested)
                        {
                            break;
                        }

                        resumeRequested = Volatile.Read(ref backfillResumeRequested) != 0;
                    }
                    else
                    {
                        Volatile.Write(ref nextFullSyncDueUtcTicks, 0L);
                        PublishQueueSnapshot();
                    }

                    var snapshotNowUtc = GetWatcherUtcNow();
                    GetForegroundReadyCounts(snapshotNowUtc, out var readyPrimary, out var readyHelper);
                    var claimedReadyPrimary = Math.Max(0, Volatile.Read(ref readyPrimaryClaimedForProcessing));
                    var readyForeground = readyPrimary + claimedReadyPrimary;
                    var inProgressCount = inProgress.Count;
                    // When resuming, ready helper entries also hold the full sync back, not just
                    // primary ones.
                    var skipForResume = resumeRequested && (readyPrimary > 0 || readyHelper > 0 || claimedReadyPrimary > 0);
                    // A skipped scheduled run falls through to a new wait of the full interval. A
                    // skipped resume keeps its resume flag and checks again.
                    if ((readyForeground > 0 || inProgressCount > 0) || skipForResume)
                    {
                        if (!resumeRequested)
                        {
                            try
                            {
                                WatcherPeriodicSkipObserver?.Invoke(readyForeground, inProgressCount);
                            }
                            catch
                            {
                            }

                            Log.Info(
                                "AWS watcher periodic full-sync skipped. ReadyPrimary={ReadyPrimary} ClaimedReadyPrimary={ClaimedReadyPrimary} InProgress={InProgress}",
                                readyPrimary,
                                claimedReadyPrimary,
                                inProgressCount);
                        }
                        else if (skipForResume)
                        {
                            Log.Debug(
                                "AWS watcher periodic full-sync resume waiting for ready foreground entries. ReadyPrimary={ReadyPrimary} ReadyHelper={ReadyHelper} ClaimedReadyPrimary={ClaimedReadyPrimary}",
                                readyPrimary,
                                readyHelper,
                                claimedReadyPrimary);
                        }
                        else
                        {
                            // This branch is reached only when resuming with nothing ready but
                            // items still in progress. It waits 100 ms, or less if woken, for them
                            // to drain.
                            var resumeDelay = Task.Delay(WatcherResumePollDelay, periodicCts.Token);
                            var resumeRunNowWait = runNowSignal.WaitAsync(periodicCts.Token);
                            await Task.WhenAny(resumeDelay, resumeRunNowWait).ConfigureAwait(false);
                        }

                        continue;
                    }

                    Log.Info(
                        "AWS watcher periodic full-sync start. Dir={Dir} Bucket={Bucket} Prefix={Prefix}",
                        localDir,
                        bucket,
                        prefix ?? string.Empty);

                    Volatile.Write(ref nextFullSyncDueUtcTicks, 0L);
                    // From here on, new events go to the suppressed map. Raising is briefly
                    // switched off while pending entries are moved aside and cooldowns are
                    // cleared.
                    Interlocked.Exchange(ref suppressEvents, 1);
                    try
                    {
                        watcher!.EnableRaisingEvents = false;
                    }
                    catch
                    {
                    }

                    ReplayBufferedForegroundEvents();
                    recentlyProcessed.Clear();
                    try
                    {
                        onQueueCountChanged?.Invoke(pending.Count);
                    }
                    catch
                    {
                    }
                    PublishQueueSnapshot();

                    try
                    {
                        watcher!.EnableRaisingEvents = true;
                    }
                    catch
                    {
                    }

                    progress?.Report(new StorageTransferProgress
                    {
                        Lane = StorageTransferLane.BackfillFullSync,
                        Phase = StorageTransferPhase.Scanning,
                        CurrentKey = string.Empty,
                        CurrentBytesDone = 0,
                        CurrentBytesTotal = 0
                    });

                    // A fresh token for each run, linked to the periodic token, so either a
                    // preemption or shutdown can cancel it.
                    using var backfillRunCts = CancellationTokenSource.CreateLinkedTokenSource(periodicCts.Token);
                    Volatile.Write(ref activeBackfillRunCts, backfillRunCts);
                    Interlocked.Exchange(ref backfillResumeRequested, 0);
                    Interlocked.Exchange(ref backfillPreemptRequested, 0);
                    Volatile.Write(ref backfillPreemptRequestedAtTimestamp, 0L);
                    Interlocked.Exchange(ref backfillActiveTransfers, 0);
                    Interlocked.Exchange(ref backfillCycleActive, 1);
                    Interlocked.Exchange(ref backfillInProgress, 1);
                    // A resumed cycle keeps its existing queue snapshot so progress continues from
                    // where the preempted run stopped. A new cycle, or an empty snapshot, rebuilds
                    // it from disk.
                    var hasSeededQueueSnapshot = Volatile.Read(ref backfillQueuePaths).Length > 0;
                    if (!resumeRequested || !hasSeededQueueSnapshot)
                    {
                        Volatile.Write(
                            ref backfillQueuePaths,
                            BuildManualBackfillQueueSnapshot(localDir, overwrite, includes, excludes, syncRules));
                    }
                    PublishQueueSnapshot();
                    var backfillStartedKeys = new ConcurrentDictionary<string, byte>(StringComparer.Ordinal);
                    // Counts only transfers that actually started, because skipped files reach
                    // finalize without a start.
                    Action<string> startBackfillTransfer = key =>
                    {
                        backfillStartedKeys[key] = 1;
                        Interlocked.Increment(ref backfillActiveTransfers);
                        onFileStarted?.Invoke(key);
                    };
                    // Drops the key from the queue snapshot and lowers the active count only for
                    // keys it saw start, resetting the count to 0 if it goes negative. Once
                    // preemption is requested and no transfer is active, it cancels the run
                    // between files.
                    Action<string> finalizeBackfillTransfer = key =>
                    {
                        try
                        {
                            onFileFinalized?.Invoke(key);
                        }
                        finally
                        {
                            MarkBackfillCompletedKey(key);
                            if (backfillStartedKeys.TryRemove(key, out _) &&
                                Interlocked.Decrement(ref backfillActiveTransfers) < 0)
                            {
                                Interlocked.Exchange(ref backfillActiveTransfers, 0);
                            }

                            if (Volatile.Read(ref backfillPreemptRequested) != 0 &&
                                Volatile.Read(ref backfillActiveTransfers) <= 0)
                            {
                                try
                                {
                                    backfillRunCts.Cancel();
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    };
                    var wasPreempted = false;
                    try
                    {
                        // Keep backfill concurrency low to avoid starving foreground sync.
                        await MirrorLocalToBucketAsync(
                            localDir,
                            bucket,
                            prefix,
                            overwrite,
                            1,
                            includes,
                            excludes,
                            syncRules,
                            CreateLaneScopedProgress(progress, StorageTransferLane.BackfillFullSync),
                            startBackfillTransfer,
                            onFileCompleted,
                            onFileFailed,
                            finalizeBackfillTransfer,
                            backfillRunCts.Token).ConfigureAwait(false);
                        // A run can return normally even when cancelled after its last file,
                        // because the metadata-database step swallows its own exceptions. Only a
                        // request made within the last 250 ms makes that count as a preemption.
                        var preemptionRequestedAt = Volatile.Read(ref backfillPreemptRequestedAtTimestamp);
                        var preemptionIsFresh = preemptionRequestedAt > 0L &&
                                                Stopwatch.GetElapsedTime(
                                                    preemptionRequestedAt,
                                                    Stopwatch.GetTimestamp()) <=
                                                WatcherPreemptionReplayThreshold;
                        if (Volatile.Read(ref backfillPreemptRequested) != 0 &&
                            backfillRunCts.IsCancellationRequested &&
                            !periodicCts.IsCancellationRequested &&
                            preemptionIsFresh)
                        {
                            wasPreempted = true;
                            progress?.Report(new StorageTransferProgress
                            {
                                Lane = StorageTransferLane.BackfillFullSync,
                                Phase = StorageTransferPhase.Watching,
                                CurrentKey = string.Empty,
                                CurrentBytesDone = 0,
                                CurrentBytesTotal = 0
                            });
                            Log.Info(
                                "AWS watcher periodic full-sync canceled for foreground preemption. Dir={Dir}",
                                localDir);
                        }
                        else
                        {
                            progress?.Report(new StorageTransferProgress
                            {
                                Lane = StorageTransferLane.BackfillFullSync,
                                Phase = StorageTransferPhase.Watching,
                                CurrentKey = string.Empty,
                                CurrentBytesDone = 0,
                                CurrentBytesTotal = 0
                            });
                            Log.Info("AWS watcher periodic full-sync done. Dir={Dir}", localDir);
                        }
                    }
                    catch (OperationCanceledException) when (!periodicCts.IsCancellationRequested)
                    {
                        wasPreempted = true;
                        progress?.Report(new StorageTransferProgress
                        {
                            Lane = StorageTransferLane.BackfillFullSync,
                            Phase = StorageTransferPhase.Watching,
                            CurrentKey = string.Empty,
                            CurrentBytesDone = 0,
                            CurrentBytesTotal = 0
                        });
                        Log.Info(
                            "AWS watcher periodic full-sync canceled for foreground preemption. Dir={Dir}",
                            localDir);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref suppressEvents, 0);
                        try
                        {
                            watcher!.EnableRaisingEvents = true;
                        }
                        catch
                        {
                        }
                        Volatile.Write(ref activeBackfillRunCts, null);
                        Interlocked.Exchange(ref backfillInProgress, 0);
                        Interlocked.Exchange(ref backfillActiveTransfers, 0);
                        // A preempted run keeps backfillCycleActive and the queue snapshot, so the
                        // next pass resumes this cycle.
                        if (wasPreempted)
                        {
                            Interlocked.Exchange(ref backfillResumeRequested, 1);
                            // Clear scheduled-due ticks so the next loop iteration runs immediately.
                            Volatile.Write(ref nextFullSyncDueUtcTicks, 0L);
                            ReplayDeferredForegroundEvents();
                        }
                        else
                        {
                            // A completed cycle clears its state and schedules the next due time
                            // one interval from now.
                            Interlocked.Exchange(ref backfillCycleActive, 0);
                            Interlocked.Exchange(ref backfillResumeRequested, 0);
                            Volatile.Write(ref nextFullSyncDueUtcTicks, GetWatcherUtcNow().Add(interval).Ticks);
                            Volatile.Write(ref backfillQueuePaths, Array.Empty<string>());
                            ReplayDeferredForegroundEvents();
                        }
                        PublishQueueSnapshot();
                        SignalResumeIfRequested();
                        progress?.Report(new StorageTransferProgress
                        {
                            Lane = StorageTransferLane.ForegroundWatcher,
                            Phase = StorageTransferPhase.Watching,
                            CurrentKey = string.Empty,
                            CurrentBytesDone = 0,
                            CurrentBytesTotal = 0
                        });
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Error(
                    ex,
                    "AWS watch periodic full-sync loop crashed. Local={Local} Bucket={Bucket} Prefix={Prefix}",
                    localDir,
                    bucket,
                    prefix ?? string.Empty);
                throw;
            }
        }

        // The external preemption and run-now callbacks are published before the watcher starts,
        // and are cleared again during shutdown.
        Interlocked.Exchange(ref _externalBackfillPreemptionRequest, RequestPreemptionNoSemanticGate);
        Interlocked.Exchange(ref _externalBackfillRunNowRequest, RequestManualRunNow);
        PublishQueueSnapshot();

        // Only file-name, size and last-write changes raise events, including in subfolders.
        watcher = new FileSystemWatcher(localDir)
        {
            IncludeSubdirectories = true,
            EnableRaisingEvents = true,
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite
        };

        try
        {
            watcher.Created += OnCreated;
            watcher.Changed += OnChanged;
            watcher.Renamed += OnRenamed;
            watcher.Error += (_, e) =>
                Log.Error(e.GetException(), "AWS watch filesystem event error. Local={Local}", localDir);
            watcher.Deleted += OnDeleted;
            // Both loops are started with CancellationToken.None and stop only through their own
            // token sources, which are cancelled in the finally block below.
            var processingTask = Task.Run(ProcessWatcherPendingQueueAsync, CancellationToken.None);
            var periodicTask = Task.Run(RunPeriodicFullSyncLoopAsync, CancellationToken.None);
            try
            {
                WatcherReadyObserver?.Invoke();
            }
            catch
            {
            }

            try
            {
                // Completes when ct is cancelled. If ct is already cancelled, the registration
                // runs immediately and the wait ends at once.
                var completion = new TaskCompletionSource<object?>();
                using (ct.Register(() => completion.TrySetResult(null)))
                {
                    await completion.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                // Foreground processing stops first and the periodic loop second. Errors from
                // either task are only logged as warnings, so shutdown always reaches the state
                // reset below.
                await processingCts.CancelAsync().ConfigureAwait(false);
                try
                {
                    await processingTask.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Warn(
                        ex,
                        "AWS watch processing task ended with error during shutdown. Local={Local}",
                        localDir);
                }

                await periodicCts.CancelAsync().ConfigureAwait(false);
                try
                {
                    await periodicTask.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Warn(
                        ex,
                        "AWS watch periodic task ended with error during shutdown. Local={Local}",
                        localDir);
                }
                Interlocked.Exchange(ref backfillCycleActive, 0);
                Interlocked.Exchange(ref backfillResumeRequested, 0);
                Volatile.Write(ref nextFullSyncDueUtcTicks, 0L);
                Volatile.Write(ref backfillQueuePaths, Array.Empty<string>());
                // A final snapshot publishes the empty full-sync state before the external
                // callbacks are removed.
                PublishQueueSnapshot();
                Interlocked.Exchange(ref _externalBackfillPreemptionRequest, null);
                Interlocked.Exchange(ref _externalBackfillRunNowRequest, null);
                runNowSignal.Dispose();
            }
        }
        finally
        {
            watcher.Dispose();
        }
    }

    /// <summary>
    /// Goes through three gates in order. First, the path is skipped unless a delete was requested,
    /// or the file is gone and removeOnDelete is on. Next, the safety switch, which is on by
    /// default, skips every delete. Last, helper paths are skipped. A delete that passes removes
    /// the object and then its paired extraction-metadata object. Failure of that second removal is
    /// only logged. Errors on the main delete return Failed, which leads to a retry.
    /// </summary>
    private async Task<WatcherUploadResult> HandleWatcherDeleteOrMissingAsync(
        WatcherProcessingContext context,
        string fullPath,
        string relativePath,
        bool deleteRequested,
        CancellationToken ct)
    {
        var key = BuildObjectKey(context.NormalizedPrefix, relativePath);
        if (!(deleteRequested || (!File.Exists(fullPath) && context.RemoveOnDelete)))
        {
            Log.Debug(
                "AWS watch delete skipped because local file still exists and removeOnDelete is false. Rel={Rel}",
                relativePath);
            // Progress is not reported once cancellation has started.
            if (!ct.IsCancellationRequested)
            {
                context.Progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Watching,
                    CurrentKey = string.Empty,
                    CurrentBytesDone = 0,
                    CurrentBytesTotal = 0
                });
            }
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        if (DisableSyncPropagatedDeletesForSafety)
        {
            Log.Warn(
                "AWS watch delete skipped due to safety switch. Rel={Rel}",
                relativePath);
            if (!ct.IsCancellationRequested)
            {
                context.Progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Watching,
                    CurrentKey = string.Empty,
                    CurrentBytesDone = 0,
                    CurrentBytesTotal = 0
                });
            }
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        if (IsWatcherHelperPath(relativePath))
        {
            Log.Debug(
                "AWS watch delete skipped for helper path. Rel={Rel}",
                relativePath);
            if (!ct.IsCancellationRequested)
            {
                context.Progress?.Report(new StorageTransferProgress
                {
                    Phase = StorageTransferPhase.Watching,
                    CurrentKey = string.Empty,
                    CurrentBytesDone = 0,
                    CurrentBytesTotal = 0
                });
            }
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        try
        {
            await DeleteObjectIfExistsAsync(context.Bucket, key, ct).ConfigureAwait(false);
            var extractionKey = BuildExtractionObjectKey(context.NormalizedPrefix, relativePath);
            try
            {
                await DeleteObjectIfExistsAsync(context.Bucket, extractionKey, ct).ConfigureAwait(false);
            }
            catch (Exception secondary)
            {
                Log.Debug(secondary, "AWS watch delete of paired extraction metadata failed. Bucket={Bucket} Key={Key}",
                    context.Bucket, extractionKey);
            }
            context.Progress?.Report(new StorageTransferProgress
            {
                Phase = StorageTransferPhase.Deleting,
                CurrentKey = key,
                CurrentBytesDone = 0,
                CurrentBytesTotal = 0
            });
            return new WatcherUploadResult(WatcherUploadOutcome.Uploaded, key);
        }
        catch (AmazonS3Exception awsEx)
        {
            Log.Error(
                awsEx,
                "AWS watch delete failed. Bucket={Bucket} Key={Key} Local={Local} StatusCode={StatusCode} ErrorCode={ErrorCode} RequestId={RequestId}",
                context.Bucket,
                key,
                fullPath,
                awsEx.StatusCode,
                awsEx.ErrorCode,
                awsEx.RequestId);
            return new WatcherUploadResult(WatcherUploadOutcome.Failed, key);
        }
        catch (Exception ex)
        {
            Log.Error(
                ex,
                "AWS watch delete failed. Bucket={Bucket} Key={Key} Local={Local}",
                context.Bucket,
                key,
                fullPath);
            return new WatcherUploadResult(WatcherUploadOutcome.Failed, key);
        }
    }

    /// <summary>
    /// A file that vanished before processing is Skipped. The filters run again, this time with
    /// creation-time and size gates. The baseline comes only from the file's own sidecar. The
    /// decision tolerance is the debounce interval in milliseconds rather than the fixed 6 s, and
    /// it may probe the bucket. Upload errors return Failed, so the caller retries.
    /// </summary>
    private async Task<WatcherUploadResult> HandleWatcherUploadAsync(
        WatcherProcessingContext context,
        string fullPath,
        string relativePath,
        string[]? includes,
        string[]? excludes,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules,
        CancellationToken ct)
    {
        var key = BuildObjectKey(context.NormalizedPrefix, relativePath);
        var fileInfo = new FileInfo(fullPath);
        if (!fileInfo.Exists)
        {
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        if (!FileMatch(
                relativePath,
                includes,
                excludes,
                syncRules,
                new DateTimeOffset(fileInfo.CreationTimeUtc),
                Math.Max(0, fileInfo.Length),
                evaluateAttributeGates: true))
        {
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        var isMetadataJson = IsMetadataJsonRel(relativePath);
        var localDto = new DateTimeOffset(DateTime.SpecifyKind(fileInfo.LastWriteTimeUtc, DateTimeKind.Utc));
        var baseline = ResolveSyncBaselineInfo(fullPath, isMetadataJson, EmptyBaselines);
        var decision = await ComputeWatcherSyncUploadDecisionAsync(
                context.Bucket,
                key,
                fullPath,
                context.Overwrite,
                isMetadataJson,
                localDto,
                baseline,
                context.DebounceIntervalMs,
                ct)
            .ConfigureAwait(false);
        LogSyncDecision(
            fullPath,
            decision.ShouldUpload,
            context.Overwrite,
            isMetadataJson,
            decision.RemoteExists,
            decision.HeadFailed,
            baseline.HasAttr,
            localDto,
            baseline.HasAttr ? baseline.AttrTime : null,
            baseline.DbInfo);
        if (!decision.ShouldUpload)
        {
            Log.Debug("AWS watch upload skipped by decision. Key={Key}", key);
            context.Progress?.Report(new StorageTransferProgress
            {
                Phase = StorageTransferPhase.Watching,
                CurrentKey = string.Empty,
                CurrentBytesDone = 0,
                CurrentBytesTotal = 0
            });
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        try
        {
            var size = Math.Max(0, fileInfo.Length);
            await UploadAsync(
                    context.Bucket,
                    key,
                    fullPath,
                    "application/octet-stream",
                    ct)
                .ConfigureAwait(false);
            try
            {
                LocalFileSyncMetadata.WriteRemoteMtimeUtc(fullPath, DateTimeOffset.UtcNow);
            }
            catch
            {
                // Swallow metadata sync errors to prevent resync loops.
            }
            context.Progress?.Report(new StorageTransferProgress
            {
                Phase = StorageTransferPhase.Uploading,
                CurrentKey = key,
                CurrentBytesDone = size,
                CurrentBytesTotal = size
            });
            return new WatcherUploadResult(WatcherUploadOutcome.Uploaded, key);
        }
        catch (AmazonS3Exception awsEx)
        {
            Log.Error(
                awsEx,
                "AWS watch upload failed. Bucket={Bucket} Key={Key} Local={Local} StatusCode={StatusCode} ErrorCode={ErrorCode} RequestId={RequestId}",
                context.Bucket,
                key,
                fullPath,
                awsEx.StatusCode,
                awsEx.ErrorCode,
                awsEx.RequestId);
            return new WatcherUploadResult(WatcherUploadOutcome.Failed, key);
        }
        catch (Exception ex)
        {
            Log.Error(
                ex,
                "AWS watch upload failed. Bucket={Bucket} Key={Key} Local={Local}",
                context.Bucket,
                key,
                fullPath);
            return new WatcherUploadResult(WatcherUploadOutcome.Failed, key);
        }
    }

    /// <summary>
    /// A path that cannot be made relative is Failed, with the local path as the key. Filtered-out
    /// paths are Skipped. A requested delete, or a file that no longer exists, goes to the delete
    /// handler, and anything else to the upload handler.
    /// </summary>
    private async Task<WatcherUploadResult> ProcessWatcherPathAsync(
        WatcherProcessingContext context,
        string localDir,
        string fullPath,
        bool deleteRequested,
        string[]? includes,
        string[]? excludes,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules,
        CancellationToken ct)
    {
        string relativePath;
        try
        {
            relativePath = Path.GetRelativePath(localDir, fullPath).Replace('\\', '/');
        }
        catch
        {
            return new WatcherUploadResult(WatcherUploadOutcome.Failed, fullPath);
        }

        var key = BuildObjectKey(context.NormalizedPrefix, relativePath);
        if (!FileMatch(relativePath, includes, excludes, syncRules))
        {
            return new WatcherUploadResult(WatcherUploadOutcome.Skipped, key);
        }

        if (deleteRequested || !File.Exists(fullPath))
        {
            return await HandleWatcherDeleteOrMissingAsync(context, fullPath, relativePath, deleteRequested, ct)
                .ConfigureAwait(false);
        }

        return await HandleWatcherUploadAsync(
                context,
                fullPath,
                relativePath,
                includes,
                excludes,
                syncRules,
                ct)
            .ConfigureAwait(false);
    }


    /// <summary>
    /// True only for ".json" files under a "_metadata" or "_extraction" folder at any depth,
    /// ignoring case. For example, "a/_metadata/x.json" is true, while "_metadata.json" and
    /// "a/_extraction/x.txt" are false.
    /// </summary>
    private static bool IsMetadataJsonRel(string relative)
    {
        var rel = relative.Replace('\\', '/');
        if (!rel.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return rel.StartsWith("_metadata/", StringComparison.OrdinalIgnoreCase)
               || rel.Contains("/_metadata/", StringComparison.OrdinalIgnoreCase)
               || rel.StartsWith("_extraction/", StringComparison.OrdinalIgnoreCase)
               || rel.Contains("/_extraction/", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The difference must be strictly greater than the tolerance, and a negative tolerance counts
    /// as zero. With the default 6000 ms, a gap of exactly 6 s is not newer.
    /// </summary>
    private static bool IsNewerThanBaseline(DateTimeOffset value, DateTimeOffset baseline, double toleranceMs = SyncToleranceMs)
    {
        return (value - baseline) > TimeSpan.FromMilliseconds(Math.Max(0, toleranceMs));
    }

    /// <summary>
    /// The preloaded table is keyed by sidecar path. Metadata JSON uses its self-synced time and
    /// other files use the remote modification time. If the table has no time, the sidecar is read
    /// directly, and if that also finds nothing the result has no baseline.
    /// </summary>
    private static SyncBaselineInfo ResolveSyncBaselineInfo(
        string fullFilePath,
        bool isMetadataJson,
        IReadOnlyDictionary<string, LocalFileSyncMetadata.BaselineRow> baselines)
    {
        var sidecarPath = LocalFileSyncMetadata.GetSidecarPath(fullFilePath);
        if (baselines.TryGetValue(sidecarPath, out var dbRow))
        {
            var dbBaseline = isMetadataJson ? dbRow.SelfSyncedUtc : dbRow.RemoteMtimeUtc;
            if (dbBaseline.HasValue)
            {
                return new SyncBaselineInfo(true, dbBaseline.Value, isMetadataJson ? "DB_PRELOAD_SELF" : "DB_PRELOAD_REMOTE");
            }
        }

        if (LocalFileSyncMetadata.TryReadRemoteMtimeUtc(fullFilePath, out var attrTime, out var method))
        {
            return new SyncBaselineInfo(true, attrTime, method);
        }

        return new SyncBaselineInfo(false, default, "DB_PRELOAD_MISS");
    }

    /// <summary>
    /// Works offline, using the baseline alone. In create-only mode, a file is uploaded only if it
    /// has no baseline, and metadata JSON is also uploaded when it is newer than its baseline. In
    /// overwrite mode, a file is uploaded when it has no baseline or is newer. The remaining case,
    /// overwrite with a baseline that is not newer, is marked HeadFailed, and existence is taken
    /// from the baseline, so it is not uploaded. For example, a baseline of 10:00:00 and a local
    /// time of 10:00:04 is skipped.
    /// </summary>
    private static SyncUploadDecision ComputeSyncUploadDecision(
        bool overwrite,
        bool isMetadataJson,
        DateTimeOffset localDto,
        SyncBaselineInfo baseline)
    {
        var remoteExists = false;
        var headFailed = false;
        var shouldHead = true;

        if (!overwrite)
        {
            remoteExists = baseline.HasAttr;
            shouldHead = false;
        }

        if (shouldHead && overwrite && (!baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime)))
        {
            remoteExists = baseline.HasAttr;
            shouldHead = false;
        }

        if (shouldHead)
        {
            headFailed = true;
            if (headFailed)
            {
                remoteExists = baseline.HasAttr;
            }
        }

        bool shouldUpload;
        if (!overwrite)
        {
            if (isMetadataJson)
            {
                shouldUpload = !baseline.HasAttr
                               || IsNewerThanBaseline(localDto, baseline.AttrTime)
                               || !remoteExists;
            }
            else
            {
                shouldUpload = !remoteExists;
            }
        }
        else
        {
            var localNewerThanBaseline = !baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime);
            shouldUpload = !remoteExists || localNewerThanBaseline;
        }

        return new SyncUploadDecision(shouldUpload, remoteExists, headFailed);
    }

    /// <summary>
    /// Same rules as the offline decision, except the tolerance is the debounce interval, and the
    /// overwrite-with-older-baseline case checks the object. For example, with debounce 5000, a
    /// baseline of 10:00:00 and a local time of 10:00:04, the file is not newer, so a HEAD is sent;
    /// a 404 then means upload. If the probe itself fails, existence falls back to whether a
    /// sidecar time can be read.
    /// </summary>
    private async Task<SyncUploadDecision> ComputeWatcherSyncUploadDecisionAsync(
        string bucket,
        string key,
        string fullFilePath,
        bool overwrite,
        bool isMetadataJson,
        DateTimeOffset localDto,
        SyncBaselineInfo baseline,
        int debounceIntervalMs,
        CancellationToken ct)
    {
        var remoteExists = false;
        var headFailed = false;
        var shouldHead = true;

        if (!overwrite)
        {
            remoteExists = baseline.HasAttr;
            shouldHead = false;
        }

        if (shouldHead && overwrite && (!baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs)))
        {
            remoteExists = baseline.HasAttr;
            shouldHead = false;
        }

        if (shouldHead)
        {
            var probe = await ProbeRemoteExistsAsync(bucket, key, ct).ConfigureAwait(false);
            remoteExists = probe.Exists;
            headFailed = probe.HeadFailed;
            if (headFailed)
            {
                remoteExists = LocalFileSyncMetadata.TryReadRemoteMtimeUtc(fullFilePath, out _);
            }
        }

        bool shouldUpload;
        if (!overwrite)
        {
            if (isMetadataJson)
            {
                shouldUpload = !baseline.HasAttr
                               || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs)
                               || !remoteExists;
            }
            else
            {
                shouldUpload = !remoteExists;
            }
        }
        else
        {
            var localNewerThanBaseline = !baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs);
            shouldUpload = !remoteExists || localNewerThanBaseline;
        }

        return new SyncUploadDecision(shouldUpload, remoteExists, headFailed);
    }

    private static void LogSyncDecision(
        string file,
        bool shouldUpload,
        bool overwrite,
        bool isMetadataJson,
        bool remoteExists,
        bool headFailed,
        bool hasAttr,
        DateTimeOffset localDto,
        DateTimeOffset? attrTime,
        string dbInfo)
    {
        // Only upload decisions are logged; skips return without logging.
        var finalAction = shouldUpload ? "UPLOAD" : "SKIP";
        if (finalAction == "SKIP")
        {
            return;
        }

        var modeLabel = overwrite ? "overwrite" : "create-only";
        var baselineText = hasAttr ? (attrTime?.UtcDateTime.ToString("o") ?? "<none>") : "<none>";
        Log.Info(
            "AwsSyncDecision: {Action}. mode={Mode} meta={Meta} remoteExists={RemoteExists} headFailed={HeadFailed} baseline={Baseline} localUtc={LocalUtc} baselineUtc={BaselineUtc} db={DbInfo} file={File}",
            finalAction,
            modeLabel,
            isMetadataJson,
            remoteExists,
            headFailed,
            hasAttr,
            localDto.UtcDateTime.ToString("o"),
            baselineText,
            dbInfo,
            file);
    }

    /// <summary>
    /// Uploads a snapshot of the folder's "syncMetadata.db" under its compressed key. It calls
    /// UploadWithMetadataAsync directly, so it is not caught by UploadAsync's metadata-database
    /// skip. A missing file is a no-op. Every exception, including cancellation, is logged as a
    /// warning and never rethrown.
    /// </summary>
    private async Task UploadSyncMetadataDatabaseAsync(
        string localDir,
        string bucket,
        string normalizedPrefix,
        CancellationToken ct)
    {
        try
        {
            var localDbPath = Path.Combine(localDir, "syncMetadata.db");
            if (!File.Exists(localDbPath))
            {
                return;
            }

            var key = SyncMetadataUpload.CompressedObjectKey(
                BuildObjectKey(normalizedPrefix, "syncMetadata.db"));
            Log.Info(
                "AWS mirror: Upload DB start. Key={Key} Path={Path}",
                key,
                localDbPath);
            await SyncMetadataUpload.UploadSnapshotAsync(
                    localDbPath,
                    snapshot => UploadWithMetadataAsync(EnsureConnected(), bucket, key, snapshot, "application/octet-stream", ct),
                    error => Log.Warn("AWS mirror: Upload DB snapshot failed. Dir={Dir} Err={Err}", localDir, error))
                .ConfigureAwait(false);
            Log.Info("AWS mirror: UPLOADED DB. Key={Key}", key);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "AWS mirror: Upload DB failed. Dir={Dir} Err={Err}", localDir, ex.Message);
        }
    }

    private IAmazonS3 EnsureConnected() =>
        _s3Client ?? throw new InvalidOperationException("Storage provider is not connected.");

    /// <summary>
    /// A 404 means the object does not exist. Any other service or network error propagates to the
    /// caller.
    /// </summary>
    private async Task<bool> ObjectExistsAsync(string bucket, string key, CancellationToken ct)
    {
        var client = EnsureConnected();
        try
        {
            await client.GetObjectMetadataAsync(new GetObjectMetadataRequest
            {
                BucketName = bucket,
                Key = key
            }, ct).ConfigureAwait(false);
            return true;
        }
        catch (AmazonS3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return false;
        }
    }

    /// <summary>
    /// Turns any error other than not-found into a failed probe rather than throwing, so the
    /// watcher's decision can fall back to local state.
    /// </summary>
    private async Task<(bool Exists, bool HeadFailed)> ProbeRemoteExistsAsync(
        string bucket,
        string key,
        CancellationToken ct)
    {
        try
        {
            var exists = await ObjectExistsAsync(bucket, key, ct).ConfigureAwait(false);
            return (exists, false);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "AWS probe failed for key='{Key}'", key);
            return (false, true);
        }
    }

    /// <summary>
    /// A 404 is treated as already deleted. The method is virtual so subclasses can replace the
    /// bucket delete.
    /// </summary>
    protected virtual async Task DeleteObjectIfExistsAsync(string bucket, string key, CancellationToken ct)
    {
        var client = EnsureConnected();
        try
        {
            await client.DeleteObjectAsync(new DeleteObjectRequest
            {
                BucketName = bucket,
                Key = key
            }, ct).ConfigureAwait(false);
        }
        catch (AmazonS3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            // already removed
        }
    }

    /// <summary>
    /// Trims whitespace and then slashes at both ends. For example, " /a/b/ " becomes "a/b"; null
    /// or blank becomes "".
    /// </summary>
    private static string NormalizePrefix(string? prefix)
    {
        if (string.IsNullOrWhiteSpace(prefix))
        {
            return string.Empty;
        }

        return prefix.Trim().Trim('/');
    }

    /// <summary>
    /// Joins with a single slash, so "a/b" and "x.txt" give "a/b/x.txt". An empty prefix returns
    /// the relative path unchanged.
    /// </summary>
    private static string BuildObjectKey(string normalizedPrefix, string relativePath)
    {
        if (string.IsNullOrWhiteSpace(normalizedPrefix))
        {
            return relativePath;
        }

        return normalizedPrefix + "/" + relativePath;
    }

    private static string BuildExtractionObjectKey(string normalizedPrefix, string relativePath)
    {
        return ExtractionMetadataObject.BuildObjectKey(normalizedPrefix, relativePath);
    }

    /// <summary>
    /// The prefix match is case-sensitive. For example, "a/b/x.txt" with prefix "a" gives
    /// "b/x.txt". A key outside the prefix is returned whole, minus any leading slashes.
    /// </summary>
    private static string ToRelativePath(string key, string normalizedPrefix)
    {
        if (string.IsNullOrWhiteSpace(normalizedPrefix))
        {
            return key.TrimStart('/');
        }

        var trimmedPrefix = normalizedPrefix + "/";
        return key.StartsWith(trimmedPrefix, StringComparison.Ordinal)
            ? key[trimmedPrefix.Length..]
            : key.TrimStart('/');
    }

    /// <summary>
    /// A null or default value gives null. Non-UTC kinds, including Unspecified, are converted
    /// through ToUniversalTime, which treats them as local time.
    /// </summary>
    private static DateTimeOffset? ToDateTimeOffset(DateTime? value)
    {
        if (!value.HasValue || value.Value == default)
        {
            return null;
        }

        var utc = value.Value.Kind == DateTimeKind.Utc ? value.Value : value.Value.ToUniversalTime();
        return new DateTimeOffset(utc);
    }

    private static string NormalizeServiceUrl(string endpoint, bool useSsl)
    {
        var trimmed = endpoint.Trim();
        if (trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            return trimmed;
        }

        return useSsl ? $"https://{trimmed}" : $"http://{trimmed}";
    }

    /// <summary>
    /// An absolute URI supplies the host and, when it reports a port above zero, the port. Any
    /// other string is used whole as the host, and the port is left unchanged.
    /// </summary>
    private static void ApplyProxy(AmazonS3Config config, string proxy)
    {
        var trimmedProxy = proxy.Trim();
        if (Uri.TryCreate(trimmedProxy, UriKind.Absolute, out var proxyUri))
        {
            config.ProxyHost = proxyUri.Host;
            if (proxyUri.Port > 0)
            {
                config.ProxyPort = proxyUri.Port;
            }

            return;
        }

        config.ProxyHost = trimmedProxy;
    }
}
