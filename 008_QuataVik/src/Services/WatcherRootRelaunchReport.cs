namespace QuataVik.Services;

/// <summary>Counts of one pass of the watcher root relauncher.</summary>
internal sealed record WatcherRootRelaunchReport(int Checked, int Relaunched, int Deferred, int Unresolved, IReadOnlyList<string> Details);
