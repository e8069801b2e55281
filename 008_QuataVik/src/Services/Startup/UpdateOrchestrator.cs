/*
 * Checks for and applies updates through `IUpdaterService`, with three entry points: after a
 * command, on a period, and on a manual request. All three pass restart arguments built from the
 * current command line and a pre-apply gate. In daemon mode that gate drains the foreground
 * watcher queue before an update is applied. Cancellation is rethrown and other exceptions are
 * logged and swallowed. The manual path also switches the main window into update mode on the UI
 * thread and feeds progress to its view model. If no update was found, it afterwards returns the
 * window to daemon mode and restores its earlier taskbar and visibility state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Properties;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.ViewModels;

namespace QuataVik.Services.Startup;

internal sealed class UpdateOrchestrator : IUpdateOrchestrator
{
    /// <summary>
    /// Passed to the watcher drain in `EnsureUpdateApplySafetyAsync`; if the queue is not empty
    /// within 60 seconds, the gate returns false.
    /// </summary>
    private static readonly TimeSpan UpdateApplyDrainTimeout = TimeSpan.FromSeconds(60);
    private readonly IUpdaterService _updaterService;
    private readonly IAppSettings _appSettings;
    private readonly IUiVisibilityService _uiVisibility;
    private readonly IMainWindowFactory _mainWindowFactory;
    private readonly IAppConfig _appConfig;
    private readonly IAppDiagnostics _appDiagnostics;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly ILegacyScheduler _scheduler;
    private readonly IWatchersBootstrapper _watchersBootstrapper;
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    public UpdateOrchestrator(
        IUpdaterService updaterService,
        IAppSettings appSettings,
        IUiVisibilityService uiVisibility,
        IMainWindowFactory mainWindowFactory,
        IAppConfig appConfig,
        IAppDiagnostics appDiagnostics,
        IViewModelFactory viewModelFactory,
        ILegacyScheduler scheduler,
        IWatchersBootstrapper watchersBootstrapper)
    {
        _updaterService = updaterService;
        _appSettings = appSettings;
        _uiVisibility = uiVisibility;
        _mainWindowFactory = mainWindowFactory;
        _appConfig = appConfig;
        _appDiagnostics = appDiagnostics;
        _viewModelFactory = viewModelFactory;
        _scheduler = scheduler;
        _watchersBootstrapper = watchersBootstrapper;
    }

    public async Task CheckAfterCommandAsync(CancellationToken token)
    {
        try
        {
            var restartArgs = BuildRestartArgsForUpdate();
            // `WaitAsync(token)` stops the wait as soon as the token fires, even if the updater's
            // own task is still running.
            await _updaterService.CheckAndApplyAsync(restartArgs, null, null, null, EnsureUpdateApplySafetyAsync, token)
                .WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Update check after command failed");
        }
    }

    public async Task CheckPeriodicAsync(CancellationToken token)
    {
        try
        {
            var restartArgs = BuildRestartArgsForUpdate();
            await _updaterService.CheckAndApplyAsync(restartArgs, null, null, null, EnsureUpdateApplySafetyAsync, token)
                .WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Periodic update check failed");
        }
    }

    public async Task CheckManualAsync(CancellationToken token)
    {
        // Without a classic desktop lifetime there is no window to host the update UI, so no check
        // is made at all.
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return;
        }

        // The locals below are written inside the UI-thread lambda and read again in `finally` to
        // decide how to restore the window.
        var showUi = _uiVisibility.IsUpdaterUiEnabled();
        MainViewModel? mainVm = null;
        IMainWindowShell? updateWindow = null;
        var previousMode = AppWindowMode.Command;
        var wasVisible = false;
        var wasInTaskbar = false;
        var keepVisible = false;
        var updateFound = false;

        if (showUi)
        {
            // Window state is read before the switch to Update mode, so `finally` can put back the
            // original taskbar flag and hide a window that was hidden.
            await _scheduler.InvokeOnUiAsync(() =>
            {
                updateWindow = _mainWindowFactory.GetOrCreate(desktop);
                previousMode = updateWindow.CurrentMode;
                wasVisible = updateWindow.Window.IsVisible;
                wasInTaskbar = updateWindow.Window.ShowInTaskbar;
                updateWindow.SetMode(AppWindowMode.Update);
                _uiVisibility.Reveal(updateWindow.Window, showInTaskbar: false, "manual:update");
                ShowWindow(updateWindow.Window);
                mainVm = EnsureMainViewModel(updateWindow.Window);
                mainVm?.StartUpdateUi();
            });
            keepVisible = true;
        }

        var runAsDaemon = _appSettings.GetLocal().RunAsDaemon;
        // A simulated progress run is used only when the UI is shown, the app runs as a daemon, a
        // view model exists and `IsDebugVersion` is true; it is passed as `onNoUpdateAsync`.
        var simulateUi = showUi && runAsDaemon && mainVm != null && IsDebugVersion();
        Func<Task>? mockUi = simulateUi ? () => _scheduler.InvokeOnUiAsync(() => SimulateUpdateUiAsync(mainVm!)) : null;

        try
        {
            await _updaterService.CheckAndApplyAsync(
                BuildRestartArgsForUpdate(),
                progress: mainVm?.UpdateProgress,
                onUpdateFound: (fromVersion, toVersion) =>
                {
                    // This flag decides in `finally` whether the window stays in update mode or is
                    // returned to daemon mode.
                    updateFound = true;
                    // Not awaited, so the callback returns to the updater at once while the
                    // versions are set on the UI thread.
                    _scheduler.InvokeOnUi(() => mainVm?.SetUpdateVersions(fromVersion, toVersion));
                },
                onNoUpdateAsync: mockUi,
                beforeApplyAsync: EnsureUpdateApplySafetyAsync,
                cancellationToken: token).WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Manual update check failed");
            // On failure the view model leaves mock mode, finishes the bar at 100 and shows the
            // feed-check error.
            if (mainVm != null)
            {
                await _scheduler.InvokeOnUiAsync(() =>
                {
                    mainVm.SetMockUpdateMode(false);
                    mainVm.UpdateProgress.Report(100);
                    mainVm.TopMessage = Resources.UPDATE_FEED_CHECK_ERROR;
                });
            }
        }
        finally
        {
            // `keepVisible` outlives the check only when an update was found, so a check with no
            // update always qualifies for the restore below.
            if (keepVisible && !updateFound)
            {
                keepVisible = false;
            }

            // Completes the progress bar when no update was found; on the error path this repeats
            // what the catch block already did.
            if (mainVm != null && !updateFound)
            {
                await _scheduler.InvokeOnUiAsync(() =>
                {
                    mainVm.SetMockUpdateMode(false);
                    mainVm.UpdateProgress.Report(100);
                });
            }

            // The window is restored only in daemon mode. `PostToUi` is not awaited, so this
            // method can return before the mode, taskbar flag and visibility are restored.
            if (!keepVisible && runAsDaemon && updateWindow != null)
            {
                _scheduler.PostToUi(() =>
                {
                    updateWindow.SetMode(AppWindowMode.Daemon);
                    updateWindow.Window.ShowInTaskbar = wasInTaskbar;
                    if (!wasVisible)
                    {
                        updateWindow.Window.Hide();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Returns an empty array outside daemon mode. Otherwise it copies the process arguments minus
    /// the executable, blanks, `--orchestration-*` flags and torterex URIs, removing
    /// case-insensitive duplicates. Example: `--Daemon --daemon --orchestration-id=7` becomes
    /// `[--Daemon]`, and `AddIfMissing` adds nothing because the comparison ignores case.
    /// </summary>
    private string[] BuildRestartArgsForUpdate()
    {
        if (!_appSettings.GetLocal().RunAsDaemon)
        {
            return [];
        }

        var args = Environment.GetCommandLineArgs()
            .Skip(1)
            .Where(a => !string.IsNullOrWhiteSpace(a))
            .Where(a => !a.StartsWith("--orchestration-", StringComparison.OrdinalIgnoreCase))
            .Where(a => !StartupHelpers.IsTorterexUri(a))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        void AddIfMissing(List<string> list, string value)
        {
            if (!list.Contains(value, StringComparer.OrdinalIgnoreCase))
            {
                list.Add(value);
            }
        }

        // Matches on prefix only, so a value already present, such as `--automation=stay`, is kept
        // and the default is not added.
        void AddIfMissingByPrefix(List<string> list, string prefix, string value)
        {
            if (!list.Any(x => x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                list.Add(value);
            }
        }

        AddIfMissing(args, "--daemon");

        var automationEnabled = _appConfig.Get<bool>("Local:Automation:Enabled");
        if (!automationEnabled)
        {
            return args.ToArray();
        }

        // With automation on and no session id, the example above grows to `--Daemon
        // --automation=quit --automation-delay-ms=1200 --automation-timeout-seconds=60`.
        AddIfMissingByPrefix(args, "--automation=", "--automation=quit");
        AddIfMissingByPrefix(args, "--automation-delay-ms=", "--automation-delay-ms=1200");
        AddIfMissingByPrefix(args, "--automation-timeout-seconds=", "--automation-timeout-seconds=60");

        var automationSessionId = _appConfig.Get<string>("Local:Automation:SessionId");
        if (!string.IsNullOrWhiteSpace(automationSessionId))
        {
            AddIfMissingByPrefix(args, "--automation-session-id=", $"--automation-session-id={automationSessionId}");
        }

        return args.ToArray();
    }

    /// <summary>
    /// Gate called by the updater before applying an update. Outside daemon mode it passes at once.
    /// In daemon mode it preempts backfill and waits up to `UpdateApplyDrainTimeout` for the
    /// foreground queue, and the drain result becomes the gate result.
    /// </summary>
    private async Task<bool> EnsureUpdateApplySafetyAsync(CancellationToken token)
    {
        if (!_appSettings.GetLocal().RunAsDaemon)
        {
            return true;
        }

        var drained = await _watchersBootstrapper
            .PreemptBackfillAndDrainForegroundAsync(UpdateApplyDrainTimeout, token)
            .ConfigureAwait(false);

        if (!drained)
        {
            Log.Warn("Update apply deferred because foreground watcher queue did not drain before timeout. TimeoutSeconds={TimeoutSeconds}", UpdateApplyDrainTimeout.TotalSeconds);
        }
        else
        {
            Log.Info("Update apply safety gate passed after backfill preemption and foreground drain.");
        }

        return drained;
    }

    /// <summary>
    /// Shows the window if it is hidden, restores it if minimized, then activates it so it comes to
    /// the front.
    /// </summary>
    private static void ShowWindow(Window w)
    {
        if (!w.IsVisible)
        {
            w.Show();
        }

        if (w.WindowState == WindowState.Minimized)
        {
            w.WindowState = WindowState.Normal;
        }

        w.Activate();
    }

    /// <summary>
    /// Reuses a `MainViewModel` already bound to the control; otherwise creates one and binds it,
    /// so later calls find the same instance.
    /// </summary>
    private MainViewModel EnsureMainViewModel(Control target)
    {
        var mainVm = target.DataContext as MainViewModel;
        if (mainVm != null)
        {
            return mainVm;
        }

        mainVm = _viewModelFactory.Create<MainViewModel>();
        target.DataContext = mainVm;
        return mainVm;
    }

    /// <summary>
    /// A blank Velopack version counts as debug, as does one containing "DBG". Otherwise the result
    /// depends on whether the assembly version string contains "DBG", and a missing assembly
    /// version gives false.
    /// </summary>
    private bool IsDebugVersion()
    {
        var appVer = _appDiagnostics.Collect().VelopackVersion;
        if (string.IsNullOrWhiteSpace(appVer))
        {
            return true;
        }

        if (appVer.Contains("DBG", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var asmVer = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        return !string.IsNullOrWhiteSpace(asmVer) &&
               asmVer.Contains("DBG", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Sets both the from and to versions to the current version and enters mock mode. It then
    /// reports 0, 20, 40, 60, 80 and 100 with a one-second delay after each (six steps, about six
    /// seconds) before leaving mock mode.
    /// </summary>
    private async Task SimulateUpdateUiAsync(MainViewModel mvm)
    {
        var currentVersion = _appDiagnostics.Collect().VelopackVersion ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        await _scheduler.InvokeOnUiAsync(() =>
        {
            mvm.SetUpdateVersions(currentVersion, currentVersion);
            mvm.SetMockUpdateMode(true);
        });

        for (var i = 0; i <= 100; i += 20)
        {
            await _scheduler.InvokeOnUiAsync(() => mvm.UpdateProgress.Report(i));
            await Task.Delay(TimeSpan.FromSeconds(1));
        }

        await _scheduler.InvokeOnUiAsync(() => mvm.SetMockUpdateMode(false));
    }
}
