/*
 * Single asynchronous entry that runs startup for a StartupRequest, with cancellation.
 */
namespace QuataVik.Services.Startup;

public interface IStartupCoordinator
{
    Task RunAsync(StartupRequest request, CancellationToken token);
}
