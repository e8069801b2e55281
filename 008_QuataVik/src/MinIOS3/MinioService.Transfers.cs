using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Minio;
using Minio.DataModel;
using Minio.DataModel.Args;
using Minio.Exceptions;
using QuataVik.Services.Logging;

namespace MinIOS3
{
    /// <summary>
    /// The transfers of the MinIO service: connect, list, upload, download and the three mirrors
    /// (bucket to folder, folder to bucket, and folder to bucket kept up by a file watcher).
    /// </summary>
    public partial class MinioService
    {
        private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
        private static readonly object SharedLimiterLock = new();
        private static readonly JsonSerializerOptions MirrorScanStateJsonOptions = new() { WriteIndented = false };
        private static readonly TimeSpan MIRROR_SCAN_STATE_STALE_AFTER = TimeSpan.FromDays(7);

        private sealed partial record WatcherPendingState
        {
            public DateTime LastEventUtc { get; init; }
            public DateTime NextAttemptUtc { get; init; }
            public DateTime? FirstFailureUtc { get; init; }
            public int FailureCount { get; init; }
        }

        public void Initialize(string hostPort, string accessKey, string secretKey, string? proxy, string? sessionToken, bool useSsl)
        {
            var client = new MinioClient()
                .WithEndpoint(hostPort)
                .WithCredentials(accessKey, secretKey)
                .WithSSL(useSsl);
            if (!string.IsNullOrWhiteSpace(sessionToken))
            {
                client = client.WithSessionToken(sessionToken);
            }

            if (!string.IsNullOrWhiteSpace(proxy))
            {
                client = client.WithProxy(new System.Net.WebProxy(proxy));
            }

            _client = client.Build();
            Log.Info("MinIO: client initialized. Endpoint={Endpoint} Ssl={Ssl}", hostPort, useSsl);
        }

        public async IAsyncEnumerable<Item> ListObjectsAsync(string bucket, string? prefix, bool recursive, bool versions, [EnumeratorCancellation] CancellationToken ct = default)
        {
            EnsureClient();
            var args = new ListObjectsArgs()
                .WithBucket(bucket)
                .WithPrefix(prefix ?? string.Empty)
                .WithRecursive(recursive)
                .WithVersions(versions);
            await foreach (var item in _client!.ListObjectsEnumAsync(args, ct).ConfigureAwait(false))
            {
                yield return item;
            }
        }

        public async Task UploadAsync(string bucket, string objectKey, string filePath, string contentType, CancellationToken ct = default)
        {
            EnsureClient();
            await using var stream = File.OpenRead(filePath);
            await PutAsync(bucket, objectKey, stream, contentType, ct).ConfigureAwait(false);
        }

        public async Task UploadBytesAsync(string bucket, string objectKey, byte[] data, string contentType, CancellationToken ct = default)
        {
            EnsureClient();
            using var stream = new MemoryStream(data, writable: false);
            await PutAsync(bucket, objectKey, stream, contentType, ct).ConfigureAwait(false);
        }

        public async Task DownloadAsync(string bucket, string objectKey, string destinationPath, string? versionId, CancellationToken ct = default)
        {
            EnsureClient();
            var directory = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var temporary = destinationPath + TMP_FILE_EXTENSION;
            var args = new GetObjectArgs()
                .WithBucket(bucket)
                .WithObject(objectKey)
                .WithFile(temporary);
            if (!string.IsNullOrWhiteSpace(versionId))
            {
                args = args.WithVersionId(versionId);
            }

            await _client!.GetObjectAsync(args, ct).ConfigureAwait(false);
            File.Move(temporary, destinationPath, overwrite: true);
        }

        public async Task MirrorBucketToLocalAsync(
            string bucket, string prefix, string localDir, bool overwrite, int maxConcurrency,
            string[]? includes, string[]? excludes,
            string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude,
            DateTimeOffset? dateCreatedMin, DateTimeOffset? dateCreatedMax, long? maxFileSizeBytes,
            bool removeExtraneous, IProgress<MirrorProgress>? progress,
            Action<string>? onFileStarted, Action<string>? onFileCompleted, CancellationToken ct)
        {
            var normalizedPrefix = string.IsNullOrWhiteSpace(prefix) ? string.Empty : prefix.Trim('/') + "/";
            var objects = new List<Item>();
            await foreach (var item in ListObjectsAsync(bucket, normalizedPrefix, true, false, ct).ConfigureAwait(false))
            {
                if (!item.IsDir)
                {
                    objects.Add(item);
                }
            }

            var wanted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var done = 0;
            using var gate = new SemaphoreSlim(Math.Max(1, maxConcurrency));
            var tasks = objects.Select(async item =>
            {
                var relative = item.Key[normalizedPrefix.Length..];
                if (!PassesFilters(relative, includes, excludes, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude, item.LastModifiedDateTime, dateCreatedMin, dateCreatedMax, (long)item.Size, maxFileSizeBytes))
                {
                    return;
                }

                var target = Path.Combine(localDir, relative.Replace('/', Path.DirectorySeparatorChar));
                lock (wanted)
                {
                    wanted.Add(Path.GetFullPath(target));
                }

                if (!overwrite && File.Exists(target))
                {
                    return;
                }

                await gate.WaitAsync(ct).ConfigureAwait(false);
                try
                {
                    onFileStarted?.Invoke(item.Key);
                    await DownloadAsync(bucket, item.Key, target, null, ct).ConfigureAwait(false);
                    onFileCompleted?.Invoke(item.Key);
                    var count = Interlocked.Increment(ref done);
                    progress?.Report(new MirrorProgress { CurrentKey = item.Key, FilesDone = count, FilesTotal = objects.Count, Phase = Status.Downloading });
                }
                finally
                {
                    gate.Release();
                }
            });
            await Task.WhenAll(tasks).ConfigureAwait(false);

            if (removeExtraneous && Directory.Exists(localDir))
            {
                foreach (var file in Directory.EnumerateFiles(localDir, "*", SearchOption.AllDirectories))
                {
                    if (!wanted.Contains(Path.GetFullPath(file)) && !IsForegroundHelperOrInternalPath(Path.GetRelativePath(localDir, file)))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        public async Task MirrorLocalToBucketAsync(
            string localDir, string bucket, string prefix, bool overwrite, int maxConcurrency,
            string[]? includes, string[]? excludes,
            string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude,
            DateTimeOffset? dateCreatedMin, DateTimeOffset? dateCreatedMax, long? maxFileSizeBytes,
            IProgress<MirrorProgress>? progress,
            Action<string>? onFileStarted, Action<string>? onFileCompleted, Action<string>? onFileFailed, Action<string>? onFileFinalized,
            CancellationToken ct)
        {
            var files = Directory.Exists(localDir)
                ? Directory.EnumerateFiles(localDir, "*", SearchOption.AllDirectories).ToList()
                : [];
            var done = 0;
            using var gate = new SemaphoreSlim(Math.Max(1, maxConcurrency));
            var tasks = files.Select(async file =>
            {
                await gate.WaitAsync(ct).ConfigureAwait(false);
                try
                {
                    await UploadLocalFileAsync(localDir, bucket, prefix, file, overwrite, includes, excludes, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude, dateCreatedMin, dateCreatedMax, maxFileSizeBytes, onFileStarted, onFileCompleted, onFileFailed, onFileFinalized, ct).ConfigureAwait(false);
                    var count = Interlocked.Increment(ref done);
                    progress?.Report(new MirrorProgress { CurrentKey = file, FilesDone = count, FilesTotal = files.Count, Phase = Status.Uploading });
                }
                finally
                {
                    gate.Release();
                }
            });
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        public async Task MirrorLocalToBucketWatchAsync(
            string localDir, string bucket, string prefix, bool removeOnDelete, bool overwrite, int debounceInterval,
            string[]? includes, string[]? excludes,
            string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude,
            DateTimeOffset? dateCreatedMin, DateTimeOffset? dateCreatedMax, long? maxFileSizeBytes,
            IProgress<MirrorProgress>? progress,
            Action<string>? onFileStarted, Action<string>? onFileCompleted, Action<string>? onFileFailed, Action<string>? onFileFinalized,
            Action<int>? onQueueCountChanged,
            Action<QuataVik.Services.Storage.Abstractions.WatcherQueueSnapshot>? onQueueSnapshotChanged,
            Func<bool>? includeQueuePaths, Func<int>? queuePathLimitProvider,
            CancellationToken ct)
        {
            Directory.CreateDirectory(localDir);
            await MirrorLocalToBucketAsync(localDir, bucket, prefix, overwrite, MIRROR_FILE_CONCURRENCY_DEFAULT, includes, excludes, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude, dateCreatedMin, dateCreatedMax, maxFileSizeBytes, progress, onFileStarted, onFileCompleted, onFileFailed, onFileFinalized, ct).ConfigureAwait(false);

            var pending = new System.Collections.Concurrent.ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            var deleted = new System.Collections.Concurrent.ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
            using var watcher = new FileSystemWatcher(localDir) { IncludeSubdirectories = true, EnableRaisingEvents = true };
            FileSystemEventHandler changed = (_, e) => pending[e.FullPath] = DateTime.UtcNow;
            watcher.Created += changed;
            watcher.Changed += changed;
            watcher.Renamed += (_, e) => pending[e.FullPath] = DateTime.UtcNow;
            watcher.Deleted += (_, e) => deleted[e.FullPath] = 0;

            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(Math.Max(100, debounceInterval / 5), ct).ConfigureAwait(false);
                onQueueCountChanged?.Invoke(pending.Count);
                var due = pending.Where(pair => DateTime.UtcNow - pair.Value >= TimeSpan.FromMilliseconds(debounceInterval)).Select(pair => pair.Key).ToList();
                foreach (var file in due)
                {
                    pending.TryRemove(file, out _);
                    if (File.Exists(file))
                    {
                        await UploadLocalFileAsync(localDir, bucket, prefix, file, overwrite: true, includes, excludes, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude, dateCreatedMin, dateCreatedMax, maxFileSizeBytes, onFileStarted, onFileCompleted, onFileFailed, onFileFinalized, ct).ConfigureAwait(false);
                    }
                }

                if (removeOnDelete)
                {
                    foreach (var file in deleted.Keys.ToList())
                    {
                        deleted.TryRemove(file, out _);
                        if (!File.Exists(file))
                        {
                            var key = KeyOf(localDir, prefix, file);
                            await _client!.RemoveObjectAsync(new RemoveObjectArgs().WithBucket(bucket).WithObject(key), ct).ConfigureAwait(false);
                            Log.Info("MinIO watch: removed {Key}", key);
                        }
                    }
                }
                else
                {
                    deleted.Clear();
                }
            }
        }

        private async Task UploadLocalFileAsync(
            string localDir, string bucket, string prefix, string file, bool overwrite,
            string[]? includes, string[]? excludes,
            string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude,
            DateTimeOffset? dateCreatedMin, DateTimeOffset? dateCreatedMax, long? maxFileSizeBytes,
            Action<string>? onFileStarted, Action<string>? onFileCompleted, Action<string>? onFileFailed, Action<string>? onFileFinalized,
            CancellationToken ct)
        {
            var relative = Path.GetRelativePath(localDir, file).Replace('\\', '/');
            if (IsForegroundHelperOrInternalPath(relative))
            {
                return;
            }

            var info = new FileInfo(file);
            if (!PassesFilters(relative, includes, excludes, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude, info.CreationTimeUtc, dateCreatedMin, dateCreatedMax, info.Length, maxFileSizeBytes))
            {
                return;
            }

            var key = KeyOf(localDir, prefix, file);
            try
            {
                if (!overwrite && (await ProbeRemoteAsync(bucket, key, ct).ConfigureAwait(false)).Exists)
                {
                    return;
                }

                onFileStarted?.Invoke(file);
                await UploadAsync(bucket, key, file, CONTENT_TYPE_DEFAULT, ct).ConfigureAwait(false);
                onFileCompleted?.Invoke(key);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "MinIO: upload failed. File={File}", file);
                onFileFailed?.Invoke(key);
            }
            finally
            {
                onFileFinalized?.Invoke(file);
            }
        }

        private async Task<(bool Exists, bool HeadFailed)> ProbeRemoteAsync(string bucket, string key, CancellationToken ct)
        {
            try
            {
                await _client!.StatObjectAsync(new StatObjectArgs().WithBucket(bucket).WithObject(key), ct).ConfigureAwait(false);
                return (true, false);
            }
            catch (ObjectNotFoundException)
            {
                return (false, false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                return (false, true);
            }
        }

        private async Task PutAsync(string bucket, string objectKey, Stream stream, string contentType, CancellationToken ct)
        {
            var limiter = GetLimiter();
            if (limiter is not null)
            {
                await limiter.WaitAsync((int)Math.Min(int.MaxValue, stream.Length), ct).ConfigureAwait(false);
            }

            var args = new PutObjectArgs()
                .WithBucket(bucket)
                .WithObject(objectKey)
                .WithStreamData(stream)
                .WithObjectSize(stream.Length)
                .WithContentType(string.IsNullOrWhiteSpace(contentType) ? CONTENT_TYPE_DEFAULT : contentType);
            await _client!.PutObjectAsync(args, ct).ConfigureAwait(false);
        }

        private static string KeyOf(string localDir, string prefix, string file)
        {
            var relative = Path.GetRelativePath(localDir, file).Replace('\\', '/');
            var normalizedPrefix = string.IsNullOrWhiteSpace(prefix) ? string.Empty : prefix.Trim('/') + "/";
            return normalizedPrefix + relative;
        }

        private static bool PassesFilters(
            string relative, string[]? includes, string[]? excludes,
            string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude,
            DateTime? createdUtc, DateTimeOffset? dateCreatedMin, DateTimeOffset? dateCreatedMax,
            long size, long? maxFileSizeBytes)
        {
            if (IsFilterExemptHelperPath(relative))
            {
                return true;
            }

            var name = Path.GetFileName(relative);
            if (excludes is { Length: > 0 } && excludes.Any(pattern => Glob(pattern).IsMatch(name)))
            {
                return false;
            }

            if (includes is { Length: > 0 } && !includes.Any(pattern => Glob(pattern).IsMatch(name)))
            {
                return false;
            }

            return ProfileRegexMatch(relative, folderRegexMask, folderRegexExclude, fileRegexMask, fileRegexExclude)
                && MatchDateRange(dateCreatedMin, dateCreatedMax, createdUtc)
                && MatchMaxFileSize(maxFileSizeBytes, size);
        }

        private static Regex Glob(string pattern)
            => new("^" + Regex.Escape(pattern.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);

        private static bool IsFilterExemptHelperPath(string normalizedPath)
        {
            var wrapped = "/" + normalizedPath.Replace('\\', '/').Trim('/') + "/";
            return wrapped.Contains("/_metadata/", StringComparison.OrdinalIgnoreCase)
                || wrapped.Contains("/_thumbnails/", StringComparison.OrdinalIgnoreCase)
                || wrapped.Contains("/_thumbnail/", StringComparison.OrdinalIgnoreCase)
                || wrapped.Contains("/_extraction/", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsForegroundHelperOrInternalPath(string path)
        {
            var normalized = path.Replace('\\', '/').TrimStart('/');
            return IsFilterExemptHelperPath(normalized)
                || string.Equals(normalized, "syncMetadata.db", StringComparison.OrdinalIgnoreCase)
                || normalized.EndsWith("/syncMetadata.db", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Folder and file masks of a profile: a path passes when it matches the masks given and no exclude.</summary>
        private static bool ProfileRegexMatch(string relative, string? folderRegexMask, string? folderRegexExclude, string? fileRegexMask, string? fileRegexExclude)
        {
            var normalized = relative.Replace('\\', '/');
            var folder = Path.GetDirectoryName(normalized)?.Replace('\\', '/') ?? string.Empty;
            var file = Path.GetFileName(normalized);
            return Matches(folder, folderRegexMask, true)
                && !Matches(folder, folderRegexExclude, false)
                && Matches(file, fileRegexMask, true)
                && !Matches(file, fileRegexExclude, false);
        }

        private static bool Matches(string input, string? pattern, bool whenEmpty)
            => string.IsNullOrWhiteSpace(pattern) ? whenEmpty : Regex.IsMatch(input, pattern, RegexOptions.IgnoreCase);

        /// <summary>A time within min..max; no bound or no time passes.</summary>
        private static bool MatchDateRange(DateTimeOffset? min, DateTimeOffset? max, DateTimeOffset? time)
            => MatchDateRange(min, max, time?.UtcDateTime);

        private static bool MatchDateRange(DateTimeOffset? min, DateTimeOffset? max, DateTime? timeUtc)
        {
            if (timeUtc is null)
            {
                return true;
            }

            var time = DateTime.SpecifyKind(timeUtc.Value, DateTimeKind.Utc);
            return (min is null || time >= min.Value.UtcDateTime) && (max is null || time <= max.Value.UtcDateTime);
        }

        private static bool MatchMaxFileSize(long? maxFileSizeBytes, long? fileSizeBytes)
            => maxFileSizeBytes is not > 0 || (fileSizeBytes.HasValue && fileSizeBytes.Value < maxFileSizeBytes.Value);
    }
}
