using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Per-cycle re-check of the advanced watchers against the driver-reported root. Watcher
/// I/O is decoupled, so a re-check may stop work only once in-flight transfers have drained; the
/// drain/hysteresis decision lives in the pure <see cref="WatcherRootRelaunchPlanner"/>, this class
/// performs the guarded Stop->Remove->Add relaunch.
/// </summary>
internal sealed class WatcherRootRelauncher
{
    private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

    private readonly IWatcherManager _manager;
    private readonly IProfileFolderResolver _resolver;
    /// <summary>The box clock for the first-observed -> drain-timeout measurement
    /// (NEVER <c>DateTime.Now</c>/<c>UtcNow</c>). Injectable so tests drive elapsed time deterministically.</summary>
    private readonly TimeProvider _time;
    /// <summary>How long a changed root may wait for in-flight transfers to drain before the
    /// Dispatcher relaunch proceeds (with a warning). Bounds how long work may stay rooted on the old path.</summary>
    private readonly TimeSpan _drainTimeout;
    /// <summary>First time each watcher was observed on a root that differs from the
    /// currently stored one, for the drain-timeout bound (exclusive with the planner's hysteresis;
    /// survives row reorder). Cleared on relaunch, on match, and when the mismatch context ends.</summary>
    private readonly ConcurrentDictionary<string, DateTimeOffset> _mismatchSince =
        new(StringComparer.OrdinalIgnoreCase);

    internal WatcherRootRelauncher(
        IWatcherManager manager, IProfileFolderResolver resolver,
        TimeProvider? timeProvider = null, TimeSpan? drainTimeout = null)
    {
        _manager = manager;
        _resolver = resolver;
        _time = timeProvider ?? TimeProvider.System;
        _drainTimeout = drainTimeout ?? WatcherRootRelaunchPlanner.DefaultDrainTimeout;
    }

    internal async Task<WatcherRootRelaunchReport> RunOnceAsync(CancellationToken cancellationToken)
    {
        int checkedCount = 0, relaunched = 0, deferred = 0, unresolved = 0;
        var details = new List<string>();
        // Without a resolver nothing can be checked, so the report is all zeros and no watcher is
        // touched.
        if (_resolver is null)
        {
            return new WatcherRootRelaunchReport(0, 0, 0, 0, details);
        }

        // Iterates a snapshot, because a relaunch removes and re-adds items in the manager's
        // collection during the loop.
        foreach (var item in _manager.Items?.ToList() ?? new List<WatcherItem>())
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Watchers with no profile have no root to compare against and are not counted as
            // checked.
            if (item.ExternalDataProfileId == Guid.Empty)
            {
                continue;
            }

            checkedCount++;
            var resolution = _resolver.ResolveDetailed(item.ExternalDataProfileId, item.LocalFolder);
            // Track when this watcher first showed a root that differs from the one it
            // runs on, so a bounded drain-timeout can relaunch a wedged transfer. Exclusive with the
            // hysteresis below; cleared the moment the roots agree or a relaunch proceeds.
            var mismatchKey = (item.LocalFolder ?? string.Empty).Trim().TrimEnd('\\', '/');
            var candidate = resolution.Folder?.Trim().TrimEnd('\\', '/');
            var mismatchContext = !string.IsNullOrWhiteSpace(candidate)
                && !string.Equals(candidate, mismatchKey, StringComparison.OrdinalIgnoreCase);
            if (mismatchContext)
            {
                // TryAdd keeps the first observation time, so the age keeps growing across cycles
                // instead of resetting each pass. For example, first seen at 10:00 and checked
                // again at 10:07 gives an age of 7 minutes.
                _mismatchSince.TryAdd(mismatchKey, _time.GetUtcNow());
            }
            else
            {
                // A blank candidate also counts as no mismatch, so an unresolved folder drops any
                // running timer.
                _mismatchSince.TryRemove(mismatchKey, out _);
            }
            // Age is zero outside a mismatch, so the planner never sees a timeout for a watcher
            // whose roots agree.
            var mismatchAge = mismatchContext && _mismatchSince.TryGetValue(mismatchKey, out var since)
                ? _time.GetUtcNow() - since
                : TimeSpan.Zero;

            var decision = WatcherRootRelaunchPlanner.Decide(
                resolution.Folder, item.LocalFolder, item.ActiveTransfers,
                item.PendingQueueCount, mismatchAge, _drainTimeout);
            switch (decision)
            {
                case WatcherRootRelaunchDecision.NoChange:
                    continue;
                case WatcherRootRelaunchDecision.Unresolved:
                    unresolved++;
                    details.Add($"{item.LocalFolder} -> {resolution.Problem ?? "unresolved"}");
                    continue;
                case WatcherRootRelaunchDecision.Deferred:
                    deferred++;
                    continue;
                case WatcherRootRelaunchDecision.Relaunch:
                    var target = resolution.Folder;
                    // Reaching Relaunch with work still queued means the drain wait was cut short
                    // by the timeout rather than completed.
                    if (item.ActiveTransfers > 0 || item.PendingQueueCount > 0)
                    {
                        Log.Warn("Watcher root drain timed out; switching with work outstanding. From={From} To={To} Active={Active} Pending={Pending} Waited={Waited}",
                            item.LocalFolder, target, item.ActiveTransfers, item.PendingQueueCount, mismatchAge);
                    }
                    try
                    {
                        // The decision is Relaunch only when a folder was resolved, which is why
                        // target is treated as non-null.
                        await RelaunchAsync(item, target!, cancellationToken).ConfigureAwait(false);
                        relaunched++;
                        // Cleared only on success. A failed relaunch keeps its timer, so the next
                        // cycle still sees the accumulated age.
                        _mismatchSince.TryRemove(mismatchKey, out _);
                        details.Add($"{item.LocalFolder} -> {target}");
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        deferred++;
                        details.Add($"{item.LocalFolder} -> {target} failed: {ex.Message}");
                        Log.Warn(ex, "Watcher root relaunch failed. From={From} To={To}", item.LocalFolder, target);
                    }
                    continue;
            }
        }

        // Quiet cycles where every watcher matches are not logged.
        if (relaunched > 0 || deferred > 0 || unresolved > 0)
        {
            Log.Info("Watcher root re-check. Checked={Checked} Relaunched={Relaunched} Deferred={Deferred} Unresolved={Unresolved}",
                checkedCount, relaunched, deferred, unresolved);
        }

        return new WatcherRootRelaunchReport(checkedCount, relaunched, deferred, unresolved, details);
    }

    // Stop (cancel + await drain, so no new file starts under the old root), Remove, then
    // re-Add through the entry point so insert + log-open + folder provisioning take the same path as a
    // fresh watcher. Remove only after the await.
    private async Task RelaunchAsync(WatcherItem item, string target, CancellationToken cancellationToken)
    {
        Log.Info("Watcher root moved; draining and re-adding. From={From} To={To}", item.LocalFolder, target);
        // Stop must finish before Remove, so no transfer is still running under the old root when
        // the item leaves the list.
        await _manager.StopWatcherAsync(item).ConfigureAwait(false);
        await _manager.RemoveWatcherAsync(item).ConfigureAwait(false);
        // Checked after Remove and before Add. A cancellation here leaves the watcher removed and
        // not re-added.
        cancellationToken.ThrowIfCancellationRequested();
        // Every setting except the folder is copied from the old item, so the new watcher differs
        // only in its root.
        await _manager.AddWatcherAsync(
            target, item.Bucket, item.Prefix, item.AccessKey, item.SecretKey, item.Overwrite,
            item.RemoveOnDelete, item.Includes, item.Excludes, item.FolderRegexMask, item.FolderRegexExclude,
            item.FileRegexMask, item.FileRegexExclude, item.DateCreatedMin, item.DateCreatedMax,
            item.MaxFileSizeBytes, item.ExternalDataProfileId).ConfigureAwait(false);
    }
}
