/*
 * Starts a watcher's async work under a cancellation token and stops it later.
 */
namespace QuataVik.Services.Abstractions;

public interface IWatcherRuntimeScheduler
{
    void Start(WatcherItem item, Func<CancellationToken, Task> runAsync);

    Task StopAsync(WatcherItem item);
}
