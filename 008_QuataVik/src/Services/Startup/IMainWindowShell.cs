/*
 * Extends ILegacyCommandHost with the Avalonia Window, a settable AppWindowMode, an init call, and
 * an awaitable legacy-readiness check that returns a bool.
 */
using Avalonia.Controls;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Startup;

public interface IMainWindowShell : ILegacyCommandHost
{
    Window Window { get; }
    AppWindowMode CurrentMode { get; }

    void SetMode(AppWindowMode mode);
    void StartInit();
    Task<bool> WaitForLegacyReadinessAsync(CancellationToken token);
}
