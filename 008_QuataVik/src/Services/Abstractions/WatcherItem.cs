namespace QuataVik.Services.Abstractions;

/// <summary>One folder watcher: the local folder, its transport settings and its run state.</summary>
public sealed class WatcherItem
{
}
