using System.Collections.Concurrent;

namespace MinIOS3;

/// <summary>State shared by the processing of one watcher's files.</summary>
public sealed class WatcherContext
{
    /// <summary>When each local path was last handled, so a burst of events uploads it once.</summary>
    public ConcurrentDictionary<string, DateTime> RecentlyProcessed { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Called with the storage key of a file whose upload finally failed.</summary>
    public Action<string>? OnFileFailed { get; set; }
}
