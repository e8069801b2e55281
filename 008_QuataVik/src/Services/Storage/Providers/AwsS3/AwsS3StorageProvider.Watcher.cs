/*
 * Helpers for the folder watcher: a clock that tests can replace, debounce entries for new events,
 * a bounded retry schedule for failed paths, merging of queued entries, and relative-path
 * handling. The retry helpers only compute times and counts; the watcher decides whether to
 * requeue or give up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace QuataVik.Services.Storage.Providers.AwsS3;

internal partial class AwsS3StorageProvider
{
    /// <summary>
    /// If the replacement clock delegate throws, the code falls back to the system clock, so event
    /// handling never fails because of a test hook.
    /// </summary>
    private static DateTime GetWatcherUtcNow()
    {
        try
        {
            return WatcherUtcNowProvider?.Invoke() ?? DateTime.UtcNow;
        }
        catch
        {
            return DateTime.UtcNow;
        }
    }

    private static WatcherPendingState CreatePendingStateForEvent(
        DateTime nowUtc,
        int debounceIntervalMs,
        bool deleteRequested)
    {
        // The delay is at least 1 ms, so a new entry is never due at the same instant it is
        // created. FirstFailureUtc starts null and FailureCount starts at zero.
        var nextAttemptUtc = nowUtc.AddMilliseconds(Math.Max(1, debounceIntervalMs));
        return new WatcherPendingState(
            nowUtc,
            nextAttemptUtc,
            null,
            0,
            deleteRequested);
    }

    /// <summary>
    /// Failures 1 through 4 wait 5, 10, 15 and 30 seconds. Every later failure waits the steady
    /// one-minute delay.
    /// </summary>
    internal static readonly TimeSpan[] WATCHER_RETRY_DELAYS =
    [
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(10),
        TimeSpan.FromSeconds(15),
        TimeSpan.FromSeconds(30),
    ];

    internal static readonly TimeSpan WATCHER_RETRY_STEADY_DELAY = TimeSpan.FromMinutes(1);
    internal static readonly TimeSpan WATCHER_RETRY_MAX_WINDOW = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Counts below 1 are treated as 1. For example, GetWatcherRetryDelay(0) returns 5 s and
    /// GetWatcherRetryDelay(7) returns 1 min.
    /// </summary>
    internal static TimeSpan GetWatcherRetryDelay(int failureCount)
    {
        var safeFailureCount = Math.Max(1, failureCount);
        var delayIndex = safeFailureCount - 1;
        if (delayIndex < WATCHER_RETRY_DELAYS.Length)
        {
            return WATCHER_RETRY_DELAYS[delayIndex];
        }

        return WATCHER_RETRY_STEADY_DELAY;
    }

    /// <summary>
    /// A retry is allowed only if the next attempt lands within five minutes of the first failure.
    /// Ignoring processing time, a failure at t0 retries at 5, 15, 30, 60, 120, 180, 240 and 300 s.
    /// The ninth failure would schedule 360 s, so it returns false.
    /// </summary>
    internal static bool TryComputeWatcherRetryPlan(
        DateTime nowUtc,
        DateTime? firstFailureUtc,
        int previousFailureCount,
        out DateTime effectiveFirstFailureUtc,
        out int nextFailureCount,
        out TimeSpan delay,
        out DateTime nextAttemptUtc)
    {
        effectiveFirstFailureUtc = firstFailureUtc ?? nowUtc;
        nextFailureCount = Math.Max(0, previousFailureCount) + 1;
        delay = GetWatcherRetryDelay(nextFailureCount);
        nextAttemptUtc = nowUtc.Add(delay);
        var retryWindowEndUtc = effectiveFirstFailureUtc.Add(WATCHER_RETRY_MAX_WINDOW);
        return nextAttemptUtc <= retryWindowEndUtc;
    }

    /// <summary>
    /// When a key is in both maps, the entry with the later NextAttemptUtc wins.
    /// </summary>
    private static void MergePendingSnapshot(
        Dictionary<string, WatcherPendingState> merged,
        ConcurrentDictionary<string, WatcherPendingState> source)
    {
        foreach (var kvp in source)
        {
            if (!merged.TryGetValue(kvp.Key, out var existing) || existing.NextAttemptUtc < kvp.Value.NextAttemptUtc)
            {
                merged[kvp.Key] = kvp.Value;
            }
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the paths are invalid. Backslashes become forward
    /// slashes to match object-key form.
    /// </summary>
    internal static string? ToRelativeWatcherPath(string root, string fullPath)
    {
        try
        {
            return Path.GetRelativePath(root, fullPath).Replace('\\', '/');
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false when the path cannot be resolved. Callers then treat the path as not being a
    /// helper.
    /// </summary>
    internal static bool TryGetForegroundHelperFlag(string rootDir, string fullPath, out bool isHelper)
    {
        try
        {
            var relativePath = Path.GetRelativePath(rootDir, fullPath).Replace('\\', '/');
            isHelper = IsForegroundHelperOrInternalPath(relativePath);
            return true;
        }
        catch
        {
            isHelper = false;
            return false;
        }
    }

    /// <summary>
    /// Removes only the first case-insensitive match. If nothing matches, it returns the same array
    /// instance, and callers use that to detect "no change". Otherwise it returns a new array, so
    /// readers holding the old one never see it change.
    /// </summary>
    internal static string[] RemoveRelativePathCaseInsensitive(string[] currentPaths, string relativePath)
    {
        if (currentPaths.Length == 0)
        {
            return currentPaths;
        }

        var index = -1;
        for (var i = 0; i < currentPaths.Length; i++)
        {
            if (string.Equals(currentPaths[i], relativePath, StringComparison.OrdinalIgnoreCase))
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            return currentPaths;
        }

        if (currentPaths.Length == 1)
        {
            return Array.Empty<string>();
        }

        var updated = new string[currentPaths.Length - 1];
        if (index > 0)
        {
            Array.Copy(currentPaths, 0, updated, 0, index);
        }

        if (index < currentPaths.Length - 1)
        {
            Array.Copy(currentPaths, index + 1, updated, index, currentPaths.Length - index - 1);
        }

        return updated;
    }
}
