/*
 * Starts the daemon host asynchronously from a StartupContext and a cancellation token.
 */
namespace QuataVik.Services.Startup;

public interface IDaemonHostService
{
    Task StartAsync(StartupContext context, CancellationToken token);
}
