/*
 * Runs daemon initialization asynchronously and reports its outcome as a boolean.
 */
namespace QuataVik.Services.Startup;

public interface IDaemonInitializer
{
    Task<bool> RunAsync(CancellationToken token);
}
