/*
 * Holds a point-in-time view of a watcher's fast and slow path queues and its full-sync state, and
 * Normalize turns any such snapshot into a consistent copy. Normalize maps null to Empty, drops
 * blank paths and turns backslashes into forward slashes, clamps counts at zero, and converts
 * times to UTC. Slow-queue data and the foreground preempt flag are kept only while a full sync
 * runs, and the next full-sync time only while none runs.
 */
namespace QuataVik.Services.Storage.Abstractions;

public sealed record WatcherQueueSnapshot(
    int FastQueueCount,
    IReadOnlyList<string> FastQueuePaths,
    int SlowQueueCount,
    IReadOnlyList<string> SlowQueuePaths,
    bool IsFullSyncRunning,
    DateTime? NextFullSyncAtUtc = null,
    IReadOnlyList<WatcherQueuePathSnapshot>? FastQueueDetails = null,
    bool IsForegroundPreemptRequested = false,
    int FastQueueReadyCount = 0)
{
    /// <summary>
    /// The preempt flag and ready count are left at their defaults of false and 0.
    /// </summary>
    public static WatcherQueueSnapshot Empty { get; } = new(
        FastQueueCount: 0,
        FastQueuePaths: Array.Empty<string>(),
        SlowQueueCount: 0,
        SlowQueuePaths: Array.Empty<string>(),
        IsFullSyncRunning: false,
        NextFullSyncAtUtc: null,
        FastQueueDetails: Array.Empty<WatcherQueuePathSnapshot>());

    public static WatcherQueueSnapshot Normalize(WatcherQueueSnapshot? snapshot)
    {
        if (snapshot == null)
        {
            return Empty;
        }

        var normalizedFastPaths = NormalizePaths(snapshot.FastQueuePaths);
        var normalizedSlowPaths = NormalizePaths(snapshot.SlowQueuePaths);
        var normalizedFastDetails = NormalizeFastQueueDetails(snapshot.FastQueueDetails);
        var normalizedFastCount = Math.Max(0, snapshot.FastQueueCount);
        // Bounds the ready count by the fast count: fast 4 with ready 7 gives 4, and fast -3
        // becomes 0, which forces ready to 0.
        var normalizedReadyCount = Math.Clamp(snapshot.FastQueueReadyCount, 0, normalizedFastCount);
        var fullSyncRunning = snapshot.IsFullSyncRunning;
        // A preempt request is dropped unless a full sync is running.
        var isPreemptRequested = fullSyncRunning && snapshot.IsForegroundPreemptRequested;
        DateTime? normalizedNextFullSyncAtUtc = null;
        // Values of Unspecified kind are treated as local time by ToUniversalTime.
        if (!fullSyncRunning && snapshot.NextFullSyncAtUtc is { } nextFullSyncAtUtc)
        {
            normalizedNextFullSyncAtUtc = nextFullSyncAtUtc.Kind == DateTimeKind.Utc
                ? nextFullSyncAtUtc
                : nextFullSyncAtUtc.ToUniversalTime();
        }
        // Without a running full sync the slow count and paths are emptied; the count is not
        // checked against the number of paths.
        return new WatcherQueueSnapshot(
            normalizedFastCount,
            normalizedFastPaths,
            fullSyncRunning ? Math.Max(0, snapshot.SlowQueueCount) : 0,
            fullSyncRunning ? normalizedSlowPaths : Array.Empty<string>(),
            fullSyncRunning,
            normalizedNextFullSyncAtUtc,
            normalizedFastDetails,
            isPreemptRequested,
            normalizedReadyCount);
    }

    /// <summary>
    /// Skips null entries and blank paths, and normalizes both timestamps through NormalizeUtc.
    /// </summary>
    private static IReadOnlyList<WatcherQueuePathSnapshot> NormalizeFastQueueDetails(IReadOnlyList<WatcherQueuePathSnapshot>? details)
    {
        if (details == null || details.Count <= 0)
        {
            return Array.Empty<WatcherQueuePathSnapshot>();
        }

        return details
            .Where(static item => item != null && !string.IsNullOrWhiteSpace(item.Path))
            .Select(static item => new WatcherQueuePathSnapshot(
                item.Path.Replace('\\', '/'),
                NormalizeUtc(item.LastEventUtc),
                NormalizeUtc(item.NextAttemptUtc)))
            .ToArray();
    }

    private static DateTime? NormalizeUtc(DateTime? value)
    {
        if (value == null)
        {
            return null;
        }

        return value.Value.Kind == DateTimeKind.Utc
            ? value.Value
            : value.Value.ToUniversalTime();
    }

    /// <summary>
    /// Blank entries are filtered before slashes are converted, e.g. "a\b" becomes "a/b", so the
    /// result can be shorter than the input.
    /// </summary>
    private static IReadOnlyList<string> NormalizePaths(IReadOnlyList<string>? paths)
    {
        if (paths == null || paths.Count <= 0)
        {
            return Array.Empty<string>();
        }

        return paths
            .Where(static path => !string.IsNullOrWhiteSpace(path))
            .Select(static path => path.Replace('\\', '/'))
            .ToArray();
    }
}
