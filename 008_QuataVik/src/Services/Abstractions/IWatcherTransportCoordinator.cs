/*
 * Runs a watcher's transfer work with the given options under a cancellation token.
 */
namespace QuataVik.Services.Abstractions;

public interface IWatcherTransportCoordinator
{
    Task RunAsync(WatcherItem item, WatcherTransportOptions options, CancellationToken ct);
}
