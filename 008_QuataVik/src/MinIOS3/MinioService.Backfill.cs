/*
 * Runs the watcher's per-entry upload and retry handling, the periodic full-sync loop, and a lazy
 * bucket listing for MinioService. ProcessPendingEntryAsync sends one pending path through
 * ProcessWatcherPathAsync. On failure it either writes the path back into pending with a later
 * retry time or gives up and stamps it in RecentlyProcessed. RunBackfillLoopAsync waits for an
 * interval or runNowSignal and yields to any foreground watcher backlog. Otherwise it runs a
 * new-only upload or a mirror under a per-run token source that a foreground preemption cancels
 * once active transfers drain. The two paths coordinate through Interlocked/Volatile fields,
 * PublishBackfillSnapshot and PublishWakeupSignal, and a preempted run sets
 * backfillResumeRequested so the next pass skips the interval wait.
 */
using MinIOS3;
using Minio;
using Minio.ApiEndpoints;
using Minio.DataModel;
using Minio.Exceptions;
using Minio.DataModel.Args;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Torterex.ExportExtension;
using Torterex.ExportExtension.Services.Telemetry;
using QuataVik.Services.Storage;
using QuataVik.Services.Storage.Abstractions;
using QuataVik.Services.Telemetry;
using QuataVik.Services.TransferQueues.Abstractions;

namespace MinIOS3;

public partial class MinioService
{
    /// <summary>
    /// Handles one watcher entry: any outcome other than Failed ends after a wakeup, while Failed
    /// asks TryComputeWatcherRetryPlan whether the path still has retry budget.
    /// </summary>
    private async Task ProcessPendingEntryAsync(
        (string path, WatcherPendingState state) pendingEntry,
        WatcherContext watcherContext,
        string localDir,
        IEnumerable<string>? includes,
        IEnumerable<string>? excludes,
        string? folderRegexMask,
        string? folderRegexExclude,
        string? fileRegexMask,
        string? fileRegexExclude,
        DateTimeOffset? dateCreatedMin,
        DateTimeOffset? dateCreatedMax,
        long? maxFileSizeBytes,
        Action<int>? onQueueCountChanged)
    {
        // Returns before any upload, pending write or callback once processing is being cancelled.
        if (processingCts.IsCancellationRequested)
            return;

        var result = await ProcessWatcherPathAsync(
                watcherContext,
                localDir,
                pendingEntry.path,
                includes,
                excludes,
                folderRegexMask,
                folderRegexExclude,
                fileRegexMask,
                fileRegexExclude,
                dateCreatedMin,
                dateCreatedMax,
                maxFileSizeBytes,
                processingCts.Token)
            .ConfigureAwait(false);

        // The wakeup goes out for every outcome, before failure handling, so waiters re-check
        // queue state whether or not a retry follows.
        PublishWakeupSignal();

        if (result.Outcome != WatcherUploadOutcome.Failed)
            return;

        var utcNow = DateTime.UtcNow;
        // Takes the entry's previous first-failure time and failure count and returns updated
        // values plus a delay and a retry-after time; false means no retry is planned, and the
        // budget-exhausted branch below runs.
        if (TryComputeWatcherRetryPlan(
                utcNow,
                pendingEntry.state.FirstFailureUtc,
                pendingEntry.state.FailureCount,
                out var firstFailureUtc,
                out var failureCount,
                out var retryDelay,
                out var retryAfterUtc))
        {
            // Keeps the original LastEventUtc but stores retryAfterUtc and the updated failure
            // data, so the next call for this path starts from the new count.
            pending[pendingEntry.path] = new WatcherPendingState(
                pendingEntry.state.LastEventUtc,
                retryAfterUtc,
                firstFailureUtc,
                failureCount);

            try
            {
                // Reports the pending count after the entry has been written back; a throwing
                // listener is swallowed so it cannot interrupt the retry path.
                onQueueCountChanged?.Invoke(pending.Count);
            }
            catch
            {
                // Never crash on UI callbacks.
            }

            // Publishing the snapshot and a wakeup makes the new retry time visible, so whatever
            // waits on pending can recompute when to run next.
            PublishBackfillSnapshot();
            PublishWakeupSignal();
            // The logged retry-until value is firstFailureUtc plus WATCHER_RETRY_MAX_WINDOW, not
            // the next attempt time, which is retryAfterUtc.
            Log.Warn("Watcher: Retry scheduled. Path={Path} Key={Key} Failures={Failures} DelaySeconds={DelaySeconds} RetryUntil={RetryUntilUtc}",
                pendingEntry.path,
                result.Key,
                failureCount,
                (int)retryDelay.TotalSeconds,
                firstFailureUtc.Add(WATCHER_RETRY_MAX_WINDOW));
            return;
        }

        // On exhaustion the path is not written back to pending; it is instead recorded in
        // RecentlyProcessed with the current time.
        watcherContext.RecentlyProcessed[pendingEntry.path] = utcNow;
        try
        {
            // result.Key is dereferenced with the null-forgiving operator, so a Failed result is
            // expected to carry a key here.
            watcherContext.OnFileFailed?.Invoke(result.Key!);
        }
        catch
        {
            // Never crash on UI callbacks.
        }

        Log.Error("Watcher: Retry budget exhausted. Path={Path} Key={Key} Failures={Failures} RetryWindowSeconds={RetryWindowSeconds}",
            pendingEntry.path,
            result.Key,
            failureCount,
            (int)WATCHER_RETRY_MAX_WINDOW.TotalSeconds);
    }

    /// <summary>
    /// Long-running loop that repeatedly syncs dir into bucket/prefix until periodicCts is
    /// cancelled or _client becomes null. Each pass either waits out the interval or resumes a
    /// preempted run, then starts a sync only when no foreground watcher work is ready or in
    /// progress.
    /// </summary>
    private async Task RunBackfillLoopAsync(
        string dir,
        string bucket,
        string? prefix,
        IEnumerable<string>? includes,
        IEnumerable<string>? excludes,
        string? folderRegexMask,
        string? folderRegexExclude,
        string? fileRegexMask,
        string? fileRegexExclude,
        DateTimeOffset? dateCreatedMin,
        DateTimeOffset? dateCreatedMax,
        long? maxFileSizeBytes,
        bool overwrite,
        IProgress<MirrorProgress>? progress,
        Action<string>? onFileStarted,
        Action<string>? onFileCompleted,
        Action<string>? onFileFailed,
        Action<string>? onFileFinalized)
    {
        // A zero or negative configured interval falls back to 600 seconds, so a setting of
        // TimeSpan.Zero gives ten-minute spacing.
        var interval = WatcherPeriodicFullSyncInterval;
        if (interval <= TimeSpan.Zero)
            interval = TimeSpan.FromSeconds(600);

        // Clears every backfill flag, counter and queue list, including a pending resume. It also
        // pushes the next due time one full interval ahead, so a failing sync is not retried on
        // the very next pass.
        void ResetBackfillAfterFailure()
        {
            Volatile.Write(ref activeBackfillRunCts, null);
            Interlocked.Exchange(ref backfillPreemptRequested, 0);
            Interlocked.Exchange(ref backfillInProgress, 0);
            Interlocked.Exchange(ref backfillActiveTransfers, 0);
            Interlocked.Exchange(ref backfillCycleActive, 0);
            Interlocked.Exchange(ref backfillResumeRequested, 0);
            Interlocked.Exchange(ref backfillEstimatedRemainingCount, 0);
            Volatile.Write(ref backfillQueuePaths, Array.Empty<string>());
            Volatile.Write(ref nextFullSyncDueUtcTicks, DateTime.UtcNow.Add(interval).Ticks);
            PublishBackfillSnapshot();
            PublishWakeupSignal();

            // Switches reporting back to the foreground lane so listeners stop showing a backfill
            // in progress.
            progress?.Report(new MirrorProgress
            {
                Lane = StorageTransferLane.ForegroundWatcher,
                Phase = Status.Watching,
                CurrentKey = string.Empty,
                CurrentBytesDone = 0,
                CurrentBytesTotal = 0
            });
        }

        try
        {
            while (!periodicCts.Token.IsCancellationRequested)
            {
                // A pending resume, set when a run was cancelled for foreground work, bypasses the
                // interval wait so the interrupted sync restarts as soon as foreground work
                // allows.
                var resumeRequested = Volatile.Read(ref backfillResumeRequested) != 0;
                if (!resumeRequested)
                {
                    // Schedule next due at the configured spacing between full-sync starts.
                    Volatile.Write(ref nextFullSyncDueUtcTicks, DateTime.UtcNow.Add(interval).Ticks);
                    PublishBackfillSnapshot();

                    // Whichever finishes first, the interval delay or runNowSignal, ends the wait;
                    // Task.WhenAny does not rethrow a cancellation, hence the explicit token check
                    // after it.
                    var wait = Task.Delay(interval, periodicCts.Token);
                    var runNow = runNowSignal.WaitAsync(periodicCts.Token);
                    await Task.WhenAny(wait, runNow).ConfigureAwait(false);

                    if (periodicCts.Token.IsCancellationRequested || _client is null)
                        break;

                    // Re-read because a preemption elsewhere may have requested a resume while
                    // this pass was waiting.
                    resumeRequested = Volatile.Read(ref backfillResumeRequested) != 0;
                }
                else
                {
                    // A due time of zero marks that no scheduled start applies while a resume is
                    // pending.
                    Volatile.Write(ref nextFullSyncDueUtcTicks, 0);
                    PublishBackfillSnapshot();
                }

                if (periodicCts.Token.IsCancellationRequested || _client is null)
                    break;

                try
                {
                    // Backlog counts ready primary entries plus those already claimed for
                    // processing, with a negative claim counter clamped to zero; for example 2
                    // ready plus 1 claimed gives a backlog of 3, which skips this pass.
                    var (readyPrimaryCount, readyHelperCount) = BuildWatcherQueueReadinessSnapshot(DateTime.UtcNow);
                    var claimedReadyPrimaryCount = Math.Max(0, Volatile.Read(ref readyPrimaryClaimedForProcessing));
                    var backlogCount = readyPrimaryCount + claimedReadyPrimaryCount;
                    var inProgressCount = inProgress.Count;
                    // Only meaningful when a resume is pending: true if any foreground entry,
                    // primary, helper or claimed, is ready now.
                    var resumeReady = resumeRequested
                        && (readyPrimaryCount > 0 || readyHelperCount > 0 || claimedReadyPrimaryCount > 0);

                    // Backfill never starts while the foreground has backlog or transfers in
                    // progress, or while a pending resume sees ready foreground entries.
                    if (backlogCount > 0 || inProgressCount > 0 || resumeReady)
                    {
                        // A regular scheduled pass is simply skipped and reported; the continue
                        // then leads back to a full interval wait.
                        if (!resumeRequested)
                        {
                            try
                            {
                                WatcherPeriodicSkipObserver?.Invoke(
                                    backlogCount,
                                    inProgressCount);
                            }
                            catch
                            {
                                // Diagnostics callback must never affect watcher flow.
                            }

                            Log.Info(
                                "Watcher: Periodic full sync skipped. ReadyPrimary={ReadyPrimary} ClaimedReadyPrimary={ClaimedReadyPrimary} InProgress={InProgress}",
                                readyPrimaryCount,
                                claimedReadyPrimaryCount,
                                inProgressCount);
                        }
                        else if (resumeReady)
                        {
                            Log.Debug(
                                "Watcher: Periodic resume waiting for ready foreground entries. ReadyPrimary={ReadyPrimary} ReadyHelper={ReadyHelper} ClaimedReadyPrimary={ClaimedReadyPrimary}",
                                readyPrimaryCount,
                                readyHelperCount,
                                claimedReadyPrimaryCount);
                        }
                        else
                        {
                            // Reached only with a resume pending and nothing ready, which leaves
                            // in-progress transfers as the blocker; it polls at
                            // WATCHER_RESUME_POLL_DELAY or on runNowSignal instead of a full
                            // interval.
                            var wait = Task.Delay(WATCHER_RESUME_POLL_DELAY, periodicCts.Token);
                            var runNow = runNowSignal.WaitAsync(periodicCts.Token);
                            await Task.WhenAny(wait, runNow).ConfigureAwait(false);
                        }
                        continue;
                    }

                    // The linked source lets a preemption cancel just this run, while periodicCts
                    // cancellation still flows through it; storing it in activeBackfillRunCts
                    // exposes it outside this method.
                    using (var backfillRunCts = CancellationTokenSource.CreateLinkedTokenSource(periodicCts.Token))
                    {
                        Volatile.Write(ref activeBackfillRunCts, backfillRunCts);
                        // Starting a run consumes the resume request, marks the cycle and run
                        // active, zeroes the transfer and remaining counters, and clears the due
                        // time and queue paths.
                        Interlocked.Exchange(ref backfillResumeRequested, 0);
                        Interlocked.Exchange(ref backfillPreemptRequested, 0);
                        Interlocked.Exchange(ref backfillActiveTransfers, 0);
                        Interlocked.Exchange(ref backfillCycleActive, 1);
                        Interlocked.Exchange(ref backfillInProgress, 1);
                        Interlocked.Exchange(ref backfillEstimatedRemainingCount, 0);
                        Volatile.Write(ref nextFullSyncDueUtcTicks, 0);
                        Volatile.Write(ref backfillQueuePaths, Array.Empty<string>());
                        PublishBackfillSnapshot();

                        // The mode is NEW_ONLY whenever PERIODIC_SYNC_NEW_ONLY is set, regardless
                        // of overwrite; otherwise it reflects the overwrite flag.
                        Log.Info(
                            "Watcher: Periodic sync start. Mode={Mode} Dir={Dir} Bucket={Bucket} Prefix={Prefix}",
                            PERIODIC_SYNC_NEW_ONLY ? "NEW_ONLY" : (overwrite ? "OVERWRITE" : "CREATE_ONLY"),
                            dir,
                            bucket,
                            prefix);

                        progress?.Report(new MirrorProgress
                        {
                            Lane = StorageTransferLane.BackfillFullSync,
                            Phase = Status.Scanning,
                            CurrentKey = string.Empty,
                            CurrentBytesDone = 0,
                            CurrentBytesTotal = 0
                        });

                        // Counts each started backfill transfer before forwarding, so
                        // FinalizeForwarder can tell when the last one ends.
                        Action<string> startForwarder = key =>
                        {
                            Interlocked.Increment(ref backfillActiveTransfers);
                            onFileStarted?.Invoke(key);
                        };

                        // The bookkeeping sits in finally so it runs even if the finalize callback
                        // throws. When the decremented count reaches zero and a preemption was
                        // requested, the run token is cancelled, so preemption waits for in-flight
                        // transfers instead of cutting them off.
                        void FinalizeForwarder(string key)
                        {
                            try
                            {
                                onFileFinalized?.Invoke(key);
                            }
                            finally
                            {
                                DecrementExternalChangeBackfillRemaining(key);
                                var remaining = Math.Max(0, Interlocked.Decrement(ref backfillActiveTransfers));
                                if (remaining == 0 && Volatile.Read(ref backfillPreemptRequested) != 0)
                                {
                                    try
                                    {
                                        backfillRunCts.Cancel();
                                    }
                                    catch
                                    {
                                        // Best effort cancellation.
                                    }
                                }
                            }
                        }

                        // Set only by the cancellation catch below; the finally block uses it to
                        // choose between resuming later and closing the cycle.
                        var preemptForegroundTransfer = false;

                        try
                        {
                            if (PERIODIC_SYNC_NEW_ONLY)
                            {
                                await UploadPeriodicNewOnlyFilesAsync(
                                    dir,
                                    bucket,
                                    prefix,
                                    includes,
                                    excludes,
                                    folderRegexMask,
                                    folderRegexExclude,
                                    fileRegexMask,
                                    fileRegexExclude,
                                    dateCreatedMin,
                                    dateCreatedMax,
                                    maxFileSizeBytes,
                                    startForwarder,
                                    onFileCompleted,
                                    onFileFailed,
                                    FinalizeForwarder,
                                    backfillRunCts.Token).ConfigureAwait(false);
                            }
                            else
                            {
                                IProgress<MirrorProgress>? progressForwarder = null;
                                if (progress != null)
                                {
                                    // Derives the remaining estimate as FilesTotal minus
                                    // FilesDone, so 120 total and 45 done gives 75. A snapshot is
                                    // published only when that value changes, samples with no
                                    // total leave it as is, and every sample is re-tagged to the
                                    // backfill lane.
                                    Action<MirrorProgress>? progressWrapper = sample =>
                                    {
                                        if (sample.FilesTotal > 0)
                                        {
                                            var remaining = Math.Max(0, sample.FilesTotal - sample.FilesDone);
                                            if (Interlocked.Exchange(ref backfillEstimatedRemainingCount, remaining) != remaining)
                                            {
                                                PublishBackfillSnapshot();
                                            }
                                        }

                                        progress.Report(new MirrorProgress
                                        {
                                            Lane = StorageTransferLane.BackfillFullSync,
                                            Phase = sample.Phase,
                                            CurrentKey = sample.CurrentKey,
                                            CurrentBytesDone = sample.CurrentBytesDone,
                                            CurrentBytesTotal = sample.CurrentBytesTotal,
                                            FilesDone = sample.FilesDone,
                                            FilesTotal = sample.FilesTotal,
                                            BytesDone = sample.BytesDone,
                                            BytesTotal = sample.BytesTotal
                                        });
                                    };

                                    // Progress<T> captures the current synchronization context
                                    // when constructed and invokes the wrapper asynchronously
                                    // through it or the thread pool.
                                    progressForwarder = new Progress<MirrorProgress>(progressWrapper);
                                }

                                // A blank or whitespace prefix is passed as null, and the literal
                                // 1 fills the fifth argument.
                                await MirrorLocalToBucketAsync(
                                    dir,
                                    bucket,
                                    string.IsNullOrWhiteSpace(prefix) ? null : prefix,
                                    overwrite,
                                    1,
                                    includes,
                                    excludes,
                                    folderRegexMask,
                                    folderRegexExclude,
                                    fileRegexMask,
                                    fileRegexExclude,
                                    dateCreatedMin,
                                    dateCreatedMax,
                                    maxFileSizeBytes,
                                    progressForwarder,
                                    startForwarder,
                                    onFileCompleted,
                                    onFileFailed,
                                    FinalizeForwarder,
                                    backfillRunCts.Token).ConfigureAwait(false);
                            }

                            progress?.Report(new MirrorProgress
                            {
                                Lane = StorageTransferLane.BackfillFullSync,
                                Phase = Status.Watching,
                                CurrentKey = string.Empty,
                                CurrentBytesDone = 0,
                                CurrentBytesTotal = 0
                            });
                            Log.Info("Watcher: Periodic sync done. Dir={Dir}", dir);
                        }
                        catch (OperationCanceledException) when (!periodicCts.Token.IsCancellationRequested)
                        {
                            // Setting this makes the finally block request a resume rather than
                            // close the cycle.
                            preemptForegroundTransfer = true;
                            progress?.Report(new MirrorProgress
                            {
                                Lane = StorageTransferLane.BackfillFullSync,
                                Phase = Status.Watching,
                                CurrentKey = string.Empty,
                                CurrentBytesDone = 0,
                                CurrentBytesTotal = 0
                            });
                            Log.Info("Watcher: Periodic sync canceled for foreground preemption. Dir={Dir}", dir);
                        }
                        finally
                        {
                            // Every run clears its token source and live counters. A preempted run
                            // keeps backfillCycleActive at 1 and sets the resume flag, so the next
                            // pass skips the interval wait; a finished or failed run closes the
                            // cycle and schedules the next start one interval ahead.
                            Volatile.Write(ref activeBackfillRunCts, null);
                            Interlocked.Exchange(ref backfillInProgress, 0);
                            Interlocked.Exchange(ref backfillActiveTransfers, 0);
                            Interlocked.Exchange(ref backfillEstimatedRemainingCount, 0);

                            if (preemptForegroundTransfer)
                            {
                                Interlocked.Exchange(ref backfillResumeRequested, 1);
                            }
                            else
                            {
                                Interlocked.Exchange(ref backfillCycleActive, 0);
                                Interlocked.Exchange(ref backfillResumeRequested, 0);
                                Volatile.Write(ref nextFullSyncDueUtcTicks, DateTime.UtcNow.Add(interval).Ticks);
                                Volatile.Write(ref backfillQueuePaths, Array.Empty<string>());
                            }
                            PublishBackfillSnapshot();
                            PublishWakeupSignal();

                            // The lane returns to the foreground watcher however the run ended.
                            progress?.Report(new MirrorProgress
                            {
                                Lane = StorageTransferLane.ForegroundWatcher,
                                Phase = Status.Watching,
                                CurrentKey = string.Empty,
                                CurrentBytesDone = 0,
                                CurrentBytesTotal = 0
                            });
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Normal shutdown.
                }
                catch (Exception ex)
                {
                    // A non-cancellation failure is logged and everything is reset, and the loop
                    // continues to the next pass, which begins with a full interval wait.
                    Log.Error(
                        ex,
                        "Watcher: Periodic full sync failed. Dir={Dir} Err={Err}",
                        dir,
                        ex.Message);
                    ResetBackfillAfterFailure();
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Normal shutdown.
        }
    }

    /// <summary>
    /// Streams the MinIO listing one item at a time. Because this is an async iterator,
    /// EnsureClient and the debug log run on the first MoveNextAsync rather than at the call. A
    /// null prefix becomes an empty one, so the listing covers the whole bucket, and a token
    /// supplied through WithCancellation by the caller arrives here through EnumeratorCancellation.
    /// </summary>
    private async IAsyncEnumerable<Item> ListObjectsEnumAsync(
        string bucket,
        string? prefix = null,
        bool recursive = true,
        bool versions = false,
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        EnsureClient();
        Log.Debug("MinIO: List. Bucket={Bucket} Prefix={Prefix} Recursive={Recursive} Versions={Versions}", bucket, prefix, (object)recursive, (object)versions);
        var args = new ListObjectsArgs()
            .WithBucket(bucket)
            .WithPrefix(prefix ?? string.Empty)
            .WithRecursive(recursive)
            .WithVersions(versions);
        // The cast selects the IBucketOperations enumeration method, and the same token is passed
        // to the call and to WithCancellation.
        await foreach (var item in ((IBucketOperations)_client).ListObjectsEnumAsync(args, ct).WithCancellation(ct).ConfigureAwait(false))
        {
            yield return item;
        }
    }
}
