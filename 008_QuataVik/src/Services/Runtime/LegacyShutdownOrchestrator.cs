using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Startup;
using QuataVik.Services.UI;

namespace QuataVik.Services.Runtime;

/// <summary>
/// End of a legacy run: looks for an update first (unless a manual command suppressed it), then a
/// daemon hides a command's window (not its own, opened from the tray) and keeps running, while any other run writes its exit diagnostics and
/// closes every window with the run's exit code.
/// </summary>
internal sealed class LegacyShutdownOrchestrator : ILegacyShutdownOrchestrator
{
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IAppSettings _appSettings;
    private readonly ILegacyScheduler _scheduler;

    public LegacyShutdownOrchestrator(IAppSettings appSettings, ILegacyScheduler scheduler)
    {
        _appSettings = appSettings;
        _scheduler = scheduler;
    }

    public async Task HandleAsync(ILegacyShutdownHost host, bool errorInitExit)
    {
        var isDaemon = _appSettings.GetLocal().RunAsDaemon;
        var updater = host.GetUpdaterService();
        if (!host.IsManualUpdateSuppressed && updater is not null)
        {
            try
            {
                await updater.CheckAndApplyAsync(isDaemon ? ["--daemon"] : [], host.GetUpdateProgress());
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Update check at exit failed.");
            }
        }

        if (isDaemon)
        {
            // The daemon's own window, opened from the tray, had no command to finish: it stays.
            _scheduler.PostToUi(() =>
            {
                if (host.Window is not IMainWindowShell { CurrentMode: AppWindowMode.Daemon })
                {
                    host.Window.Hide();
                }
            });
            return;
        }

        host.WriteExitDiagnostics(errorInitExit);
        QuitHelper.CloseAllWindows(errorInitExit ? Environment.ExitCode : 0);
    }
}
