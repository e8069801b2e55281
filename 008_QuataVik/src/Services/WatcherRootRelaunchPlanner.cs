namespace QuataVik.Services;

/// <summary>
/// Decides, for one watcher, whether it moves to the root its profile now resolves to: not when the
/// roots agree, not while transfers or queued work remain (unless the mismatch outlasted the drain
/// timeout), and never to an unresolved root.
/// </summary>
internal static class WatcherRootRelaunchPlanner
{
    internal static readonly TimeSpan DefaultDrainTimeout = TimeSpan.FromMinutes(5);

    internal static WatcherRootRelaunchDecision Decide(
        string? resolvedFolder,
        string? currentFolder,
        int activeTransfers,
        int pendingQueueCount,
        TimeSpan mismatchAge,
        TimeSpan drainTimeout)
    {
        if (string.IsNullOrWhiteSpace(resolvedFolder))
        {
            return WatcherRootRelaunchDecision.Unresolved;
        }

        if (string.Equals(Normalize(resolvedFolder), Normalize(currentFolder), StringComparison.OrdinalIgnoreCase))
        {
            return WatcherRootRelaunchDecision.NoChange;
        }

        if (activeTransfers <= 0 && pendingQueueCount <= 0)
        {
            return WatcherRootRelaunchDecision.Relaunch;
        }

        return mismatchAge >= drainTimeout
            ? WatcherRootRelaunchDecision.Relaunch
            : WatcherRootRelaunchDecision.Deferred;
    }

    private static string Normalize(string? folder) => (folder ?? string.Empty).Trim().TrimEnd('\\', '/');
}
