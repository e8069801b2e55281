/*
 * Declares starting and stopping an S3 watch, with a running flag and an optional status callback
 * on stop.
 */
namespace QuataVik.Services.Abstractions;

public interface IS3WatchRuntime
{
    bool IsRunning { get; }
    Task StartAsync(S3WatchRuntimeRequest request);
    Task StopAsync(Action<string>? setStatus = null);
}
