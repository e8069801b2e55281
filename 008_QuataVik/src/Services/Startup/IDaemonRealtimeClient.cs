/*
 * Pairs cancellable asynchronous StartAsync and StopAsync calls for the realtime client.
 */
namespace QuataVik.Services.Startup;

public interface IDaemonRealtimeClient
{
    Task StartAsync(CancellationToken token);
    Task StopAsync(CancellationToken token);
}
