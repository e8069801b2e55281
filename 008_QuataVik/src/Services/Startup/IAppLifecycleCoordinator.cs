/*
 * Declares the app lifecycle contract: a readable current state, asynchronous startup, protocol,
 * tray and shutdown calls, and a synchronous shutdown check.
 */
namespace QuataVik.Services.Startup;

public interface IAppLifecycleCoordinator
{
    AppLifecycleState CurrentState { get; }
    Task RunStartupAsync(string[] startupArgs, CancellationToken token);
    Task RunProtocolActivationAsync(string uri, ActivationSource source, bool markLegacy, bool isMacOs, CancellationToken token);
    Task RunTrayActivationAsync(string[] startupArgs, CancellationToken token);
    Task BeginShutdownAsync(CancellationToken token);
    /// <summary>
    /// Every implementation must assign hideWindow before returning, as C# requires of out
    /// parameters.
    /// </summary>
    bool ShouldCancelShutdown(bool isUpdating, out bool hideWindow);
}
