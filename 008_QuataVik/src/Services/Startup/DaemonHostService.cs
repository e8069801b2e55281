/*
 * Runs the app's background tray mode. StartAsync runs only once: it builds the tray icon and menu
 * on the UI thread, starts daemon initialization on a thread-pool task, and registers periodic
 * loops with the background supervisor for settings refresh, update checks, audit snapshots and
 * memory logging. Initialization is retried up to three times. A one-slot semaphore makes startup,
 * the tray reload item and the auto-refresh loop wait for each other instead of initializing at
 * the same time. Results are written to Health:* config keys, which decide whether watchers are
 * rebuilt and whether a connect-failed overlay or alert window appears. The application Exit event
 * stops the loops, the realtime client and the metadata store.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.VisualTree;
using NLog;
using QuataVik.Properties;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Views;

namespace QuataVik.Services.Startup;

internal sealed class DaemonHostService : IDaemonHostService
{
    /// <summary>
    /// Longest wait for the foreground queue to drain before watchers are rebuilt. If it has not
    /// drained in 60 seconds, the rebuild is skipped and the current watchers stay in place.
    /// </summary>
    private static readonly TimeSpan ForegroundDrainTimeout = TimeSpan.FromSeconds(60);

    private readonly IAppConfig _appConfig;
    private readonly IAppSettings _appSettings;
    private readonly IUpdateOrchestrator _updateOrchestrator;
    private readonly IWatchersBootstrapper _watchersBootstrapper;
    private readonly IDaemonInitializer _daemonInitializer;
    private readonly IDaemonRealtimeClient _daemonRealtimeClient;
    private readonly IAuditSnapshotPublisher _auditSnapshotPublisher;
    private readonly ILocalFileSyncMetadataStore _metadataStore;
    private readonly IDaemonBackgroundSupervisor _backgroundSupervisor;
    private readonly IWindowPresenter _windowPresenter;
    private readonly IQuitService _quitService;
    private readonly ILegacyScheduler _scheduler;
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// One-slot gate that serializes RunDaemonInitializationWithRetryAsync. A caller that arrives
    /// while a cycle is running waits for it, which can take up to 30 minutes because of the retry
    /// delays.
    /// </summary>
    private readonly SemaphoreSlim _initCycleGate = new(1, 1);

    private TrayIcon? _tray;
    /// <summary>
    /// Environment.TickCount64 value of the previous tray click, used to detect a double click. It
    /// starts at 0, so the first click after start is never treated as the second half of a double
    /// click.
    /// </summary>
    private long _lastTrayClickTicks;
    /// <summary>
    /// Set from 0 to 1 atomically by the first StartAsync call; any later call sees 1 and takes the
    /// early-return path.
    /// </summary>
    private int _daemonSetupStarted;
    /// <summary>
    /// Standalone alert shown when initialization fails and no main window is visible. Its Closed
    /// handler sets it back to null, and a successful initialization closes it.
    /// </summary>
    private AlertWindow? _alertWindow;

    public DaemonHostService(
        IAppConfig appConfig,
        IAppSettings appSettings,
        IUpdateOrchestrator updateOrchestrator,
        IWatchersBootstrapper watchersBootstrapper,
        IDaemonInitializer daemonInitializer,
        IDaemonRealtimeClient daemonRealtimeClient,
        IAuditSnapshotPublisher auditSnapshotPublisher,
        ILocalFileSyncMetadataStore metadataStore,
        IDaemonBackgroundSupervisor backgroundSupervisor,
        IWindowPresenter windowPresenter,
        IQuitService quitService,
        ILegacyScheduler scheduler)
    {
        _appConfig = appConfig;
        _appSettings = appSettings;
        _updateOrchestrator = updateOrchestrator;
        _watchersBootstrapper = watchersBootstrapper;
        _daemonInitializer = daemonInitializer;
        _daemonRealtimeClient = daemonRealtimeClient;
        _auditSnapshotPublisher = auditSnapshotPublisher;
        _metadataStore = metadataStore;
        _backgroundSupervisor = backgroundSupervisor;
        _windowPresenter = windowPresenter;
        _quitService = quitService;
        _scheduler = scheduler;
    }

    public async Task StartAsync(StartupContext context, CancellationToken token)
    {
        // Guard против повторного запуска StartAsync.
        // Без этой защиты создавался бы второй
        // TrayIcon + вторая Exit-подписка → двойной cleanup.
        if (Interlocked.CompareExchange(ref _daemonSetupStarted, 1, 0) != 0)
        {
            // Tray уже создан — раннее возвращение вместо повторного создания
            if (_tray is not null)
            {
                // A repeated start only makes the existing icon visible again. If the first call
                // has not created the tray yet, nothing happens here.
                await _scheduler.InvokeOnUiAsync(() => _tray.IsVisible = true, token);
            }
            return;
        }

        // Awaited so the tray and the Exit handler exist before any loop is registered.
        await _scheduler.InvokeOnUiAsync(() => SetupTray(context), token);

        // Not awaited, because a failing initialization can take about 30 minutes with its
        // retries. StartAsync therefore returns as soon as the loops are registered.
        _ = Task.Run(() => InitializeDaemonAsync(context, token), token);
        StartAutoRefreshLoop(context);
        StartPeriodicUpdateLoop();
        StartPeriodicAuditSnapshotLoop();
        StartMemoryDiagnosticsLoop(context);
        _auditSnapshotPublisher.RequestPublish();
    }

    private void StartMemoryDiagnosticsLoop(StartupContext context)
    {
        _backgroundSupervisor.StartPeriodicLoop(
            loopName: "daemon:memory",
            period: TimeSpan.FromMinutes(10),
            errorMessage: "Periodic memory diagnostics failed",
            tickAsync: _ =>
            {
                LogMemoryFootprint(context);
                return Task.CompletedTask;
            });

        // Logs one sample right away in addition to the ten-minute loop, so a figure exists from
        // startup.
        LogMemoryFootprint(context);
    }

    private void LogMemoryFootprint(StartupContext context)
    {
        try
        {
            // The Process object is disposed by using. Refresh makes sure the sizes read below are
            // current rather than cached.
            using var process = Process.GetCurrentProcess();
            process.Refresh();

            var managedBytes = GC.GetTotalMemory(forceFullCollection: false);
            // Byte counts become MiB by dividing by 1024 twice, for example 52428800 bytes gives
            // 50.0. windowCreated is true when the desktop lifetime has any open window.
            _logger.Info(
                "Daemon memory: workingSet={WorkingSetMb:F1}MB private={PrivateMb:F1}MB managedHeap={ManagedMb:F1}MB gen0={Gen0} gen2={Gen2} threads={Threads} assemblies={Assemblies} windowCreated={WindowCreated}",
                process.WorkingSet64 / 1024d / 1024d,
                process.PrivateMemorySize64 / 1024d / 1024d,
                managedBytes / 1024d / 1024d,
                GC.CollectionCount(0),
                GC.CollectionCount(2),
                process.Threads.Count,
                AppDomain.CurrentDomain.GetAssemblies().Length,
                context.Desktop.Windows.Count > 0);
        }
        catch (Exception ex)
        {
            // Failures are only logged, so one bad sample does not throw out of the loop tick.
            _logger.Warn(ex, "Daemon memory diagnostics failed.");
        }
    }

    private void SetupTray(StartupContext context)
    {
        IClassicDesktopStyleApplicationLifetime desktop = context.Desktop;

        // With explicit shutdown, closing the last window does not end the process, and the app
        // keeps running in the tray.
        desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;

        var trayMenu = new NativeMenu();

        var openWindowItem = new NativeMenuItem(Resources.TRAY_OPEN_WINDOW);
        openWindowItem.Click += (_, _) => PresentDaemonWindow(context, showWindow: true);
        
        var reloadItem = new NativeMenuItem(Resources.TRAY_RELOAD_SETTINGS);
        // This handler is async void, so the try/catch keeps an exception from escaping the event
        // handler; the reload always forces a watcher rebuild.
        reloadItem.Click += async (_, _) =>
        {
            try
            {
                await AttemptInitAndRecreateWatchersAsync(context, CancellationToken.None, forceWatcherReinit: true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Tray reload failed");
            }
        };

        var exitItem = new NativeMenuItem(Resources.TRAY_QUIT);
        exitItem.Click += async (_, _) => await ShowQuitOverlayAsync(context);
        
        var updateItem = new NativeMenuItem(Resources.TRAY_CHECK_UPDATES);
        updateItem.Click += async (_, _) => await _updateOrchestrator.CheckManualAsync(CancellationToken.None);

        // Disabled item that serves only as a header label at the top of the menu.
        var titleItem = new NativeMenuItem("TORTEREX AGENT") { IsEnabled = false };

        trayMenu.Items.Add(titleItem);
        trayMenu.Items.Add(new NativeMenuItemSeparator());
        trayMenu.Items.Add(openWindowItem);
        trayMenu.Items.Add(updateItem);
        trayMenu.Items.Add(reloadItem);
        trayMenu.Items.Add(new NativeMenuItemSeparator());
        trayMenu.Items.Add(exitItem);

        _tray = new TrayIcon
        {
            Icon = LoadDefaultIcon(),
            ToolTipText = Resources.TRAY_TOOLTIP,
            Menu = trayMenu
        };

        // Two clicks within 500 ms open the window. For example, clicks at 10000 and 10300 ms
        // differ by 300, which is at most 500, so the window opens. A third quick click is
        // compared with the second and opens it again.
        _tray.Clicked += (_, _) =>
        {
            var now = Environment.TickCount64;

            if (now - _lastTrayClickTicks <= 500)
            {
                PresentDaemonWindow(context, showWindow: true);
            }

            _lastTrayClickTicks = now;
        };

        _tray.IsVisible = true;

        // Avalonia 12 shows a tray icon once it is among the application's tray icons.
        if (Application.Current is { } app)
        {
            // Adds to the application's existing tray icon collection, or to a new one if there is
            // none, then stores it back so any other icons are kept.
            var icons = TrayIcon.GetIcons(app) ?? new TrayIcons();
            icons.Add(_tray);
            TrayIcon.SetIcons(app, icons);
        }

        desktop.Exit += (_, _) =>
        {
            // Остановить все периодические задачи (CancellationTokenSources, ITimers) ДО остального.
            // Без этого таймеры продолжают тикать во время teardown и вызывают use-after-dispose.
            try { _backgroundSupervisor.StopAll(); } catch { /* best-effort */ }

            // The stop task is discarded so that exit is not held up waiting for the realtime
            // client.
            try { _ = _daemonRealtimeClient.StopAsync(CancellationToken.None); } catch { /* best-effort */ }
            // Dispose TrayIcon чтобы убрать иконку из трея при выходе.
            _tray?.Dispose();

            // The metadata store is shut down last, after the loops have stopped. Each step has
            // its own try, so one failure does not skip the steps after it.
            try { _metadataStore.Shutdown(); } catch { /* best-effort */ }
        };
    }

    private async Task InitializeDaemonAsync(StartupContext context, CancellationToken token)
    {

        // Startup variant: on success, watchers start from profiles without being cleared first.
        // With the delay on final failure, attempts run at 0, 10 and 20 minutes, and the failure
        // state and overlay come at about 30 minutes.
        await RunDaemonInitializationWithRetryAsync(
            context,
            token,
            clearWatchersOnSuccess: false,
            delayOnFinalFailure: true,
            errorLogMessage: "Daemon init/watchers startup failed");
    }

    private async Task AttemptInitAndRecreateWatchersAsync(StartupContext context, CancellationToken token, bool forceWatcherReinit = false)
    {
        // Taken before initialization so that watcher settings reloaded by init can be detected by
        // comparing fingerprints.
        var beforeFingerprint = _watchersBootstrapper.GetWatcherConfigFingerprint();

        // Watchers are not reconciled inside the cycle; this method rebuilds them below only when
        // needed. With no final delay, a failed cycle ends about 20 minutes after the first
        // attempt.
        await RunDaemonInitializationWithRetryAsync(
            context,
            token,
            clearWatchersOnSuccess: false,
            delayOnFinalFailure: false,
            errorLogMessage: "AttemptInit failed",
            reconcileWatchersOnSuccess: false);

        // Health:Init is "Ok" only after a successful attempt, so a failed or aborted cycle leaves
        // the watchers untouched.
        if (!string.Equals(_appConfig.Get<string>("Health:Init"), "Ok", StringComparison.OrdinalIgnoreCase))
        {
            _logger.Warn("Watcher reinit skipped because daemon initialization did not complete successfully.");
            return;
        }
        var afterFingerprint = _watchersBootstrapper.GetWatcherConfigFingerprint();
        var configChanged = !string.Equals(beforeFingerprint, afterFingerprint, StringComparison.Ordinal);
        // A rebuild happens when it is forced, as from the tray reload item, or when the two
        // fingerprints differ in an ordinal comparison.
        if (!forceWatcherReinit && !configChanged)
        {
            _logger.Debug("Watcher reinit skipped because watcher configuration fingerprint did not change.");
            return;
        }
        // Draining first lets in-flight foreground work finish before the watchers are torn down.
        // A false result means the timeout expired.
        var drained = await _watchersBootstrapper.PreemptBackfillAndDrainForegroundAsync(ForegroundDrainTimeout, token);
        if (!drained)
        {
            _logger.Warn("Watcher reinit postponed because foreground queue did not drain before timeout.");
            return;
        }
        await _watchersBootstrapper.ClearAllAsync(token);
        // The watchers are cleared before they are recreated from the profiles, so old and new
        // watchers do not overlap.
        await _watchersBootstrapper.StartFromProfilesAsync(token);
        _logger.Info(
            forceWatcherReinit
                ? "Watcher reinit completed after forced refresh."
                : "Watcher reinit completed after configuration change.");
    }

    private async Task RunDaemonInitializationWithRetryAsync(
        StartupContext context,
        CancellationToken token,
        bool clearWatchersOnSuccess,
        bool delayOnFinalFailure,
        string errorLogMessage,
        bool reconcileWatchersOnSuccess = true)
    {
        // The wait sits outside the try, so the finally block releases only a gate that was
        // actually acquired.
        await _initCycleGate.WaitAsync(token);
        try
        {
            const int maxAttempts = 3;
            var attemptDelay = TimeSpan.FromMinutes(10);

            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                token.ThrowIfCancellationRequested();

                // Health is marked Fail with the current attempt number before each try, so
                // anything reading it sees a failed state until an attempt succeeds.
                _appConfig.Set("Health:Init", "Fail");
                _appConfig.Set("Health:InitAttempts", attempt);

                // A false result leads to a retry. An exception instead goes to the catch below,
                // which ends the whole cycle with no further attempts.
                if (await _daemonInitializer.RunAsync(token))
                {
                    _appConfig.Set("Health:Init", "Ok");
                    _appConfig.Set("Health:InitAttempts", 0);
                    _appConfig.Set("Health:ApiCore", "Ok");

                    // On success, any connect-failed alert is closed on the UI thread; errors
                    // while closing it are ignored.
                    await _scheduler.InvokeOnUiAsync(() =>
                    {
                        try
                        {
                            _alertWindow?.Close();
                            _alertWindow = null;
                        }
                        catch
                        {
                        }
                    }, token);

                    if (reconcileWatchersOnSuccess)
                    {
                        if (clearWatchersOnSuccess)
                        {
                            await _watchersBootstrapper.ClearAllAsync(token);
                        }

                        await _watchersBootstrapper.StartFromProfilesAsync(token);
                    }
                    // The realtime client is started only after a successful initialization.
                    await _daemonRealtimeClient.StartAsync(token);
                    return;
                }

                // This is logged after every failed attempt, including the last one, even when no
                // delay follows.
                _logger.Warn("Daemon init attempt {Attempt} failed. Retrying in {Minutes} minute(s)...", attempt, (int)attemptDelay.TotalMinutes);

                // With delayOnFinalFailure set, the code waits after attempts 1, 2 and 3; without
                // it, only after 1 and 2. If the token is cancelled, Task.Delay throws and the
                // catch below handles it.
                if (delayOnFinalFailure || attempt < maxAttempts)
                {
                    await Task.Delay(attemptDelay, token);
                }
            }

            // Reached only after all three attempts have returned false.
            if (ShouldShowConnectFailedOverlay())
            {
                await _scheduler.InvokeOnUiAsync(() =>
                {
                    ShowConnectFailedOverlay(context);
                }, token);
            }

            _appConfig.Set("Health:Init", "Fail");
            _appConfig.Set("Health:InitAttempts", maxAttempts);
            _appConfig.Set("Health:ApiCore", "Fail");

            _logger.Error("Service could not connect to ApiCore after {Max} attempts.", maxAttempts);
        }
        catch (Exception ex)
        {
            // This also catches cancellation from the token checks and delays, and marks ApiCore
            // as failed.
            _logger.Error(ex, errorLogMessage);
            _appConfig.Set("Health:ApiCore", "Fail");
        }
        finally
        {
            _initCycleGate.Release();
        }
    }

    private void StartAutoRefreshLoop(StartupContext context)
    {
        // Every 11 minutes the settings are re-initialized without forcing a rebuild, so watchers
        // are recreated only when their fingerprint changed. A tick that falls during another
        // cycle waits on the gate.
        _backgroundSupervisor.StartPeriodicLoop(
            loopName: "daemon:auto-refresh",
            period: TimeSpan.FromMinutes(11),
            errorMessage: "Periodic settings refresh failed",
            tickAsync: token => AttemptInitAndRecreateWatchersAsync(context, token, forceWatcherReinit: false));
    }

    private void StartPeriodicUpdateLoop()
    {
        // The interval is read once, so a later change to UpdateIntervalMinutes does not change
        // this loop's period.
        var intervalMinutes = _appSettings.GetLocal().UpdateIntervalMinutes;
        _backgroundSupervisor.StartPeriodicLoop(
            loopName: "daemon:periodic-update",
            period: TimeSpan.FromMinutes(intervalMinutes),
            errorMessage: "Periodic update check failed",
            tickAsync: _updateOrchestrator.CheckPeriodicAsync);
    }

    private void StartPeriodicAuditSnapshotLoop()
    {
        _backgroundSupervisor.StartPeriodicLoop(
            loopName: "daemon:audit-snapshot",
            period: TimeSpan.FromMinutes(5),
            errorMessage: "Periodic audit snapshot publish failed",
            tickAsync: async token => await _auditSnapshotPublisher.PublishNowAsync(token));
    }

    private async Task ShowQuitOverlayAsync(StartupContext context)
    {
        // The window is presented first so that its visual tree can hold the overlay host.
        PresentDaemonWindow(context, showWindow: true);

        var mainWindow = context.Desktop.MainWindow;

        if (mainWindow is not null)
        {
            try
            {
                // If the window contains no DaemonContentHost, the method returns without showing
                // any confirmation.
                var host = mainWindow.GetVisualDescendants()
                    .OfType<DaemonContentHost>()
                    .FirstOrDefault();

                if (host is null)
                {
                    return;
                }

                // The overlay closes itself through the callback, and the quit service handles the
                // actual quit choice.
                host.ShowOverlay(new InternalQuitConfirmView(() => host.CloseOverlay(), _quitService), maxHeight: 520);
                return;
            }
            catch
            {
                // This fallback runs only when finding or showing the overlay throws. The modal
                // dialog is owned by the main window. If there is no main window at all, nothing
                // is shown.
                var dlg = new QuitConfirmWindow(_quitService);
                await dlg.ShowDialog(mainWindow);
            }
        }
    }

    private void PresentDaemonWindow(StartupContext context, bool showWindow)
    {
        _windowPresenter.PresentMainWindow(
            context.Desktop,
            AppWindowMode.Daemon,
            showWindow,
            false,
            "tray:open");
    }

    private void ShowConnectFailedOverlay(StartupContext context)
    {
        try
        {
            var mainWindow = context.Desktop.MainWindow;

            // A visible main window gets an in-window overlay. If it has no content host, nothing
            // is shown and the method still returns.
            if (mainWindow is not null && mainWindow.IsVisible)
            {
                var host = mainWindow
                    .GetVisualDescendants()
                    .OfType<DaemonContentHost>()
                    .FirstOrDefault();

                host?.ShowOverlay(new InternalConnectFailedView(() => host.CloseOverlay()), maxHeight: 560);
                return;
            }

            // An alert that is already visible is reused so that repeated failures do not stack
            // windows; a missing or hidden one is replaced.
            if (_alertWindow is null || !_alertWindow.IsVisible)
            {
                _alertWindow = new AlertWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                // Clearing the field on close lets the next failure create a fresh window.
                _alertWindow.Closed += (_, _) => _alertWindow = null;
                _alertWindow.Show();
            }
        }
        catch
        {
            // ignored
        }
    }

    private bool ShouldShowConnectFailedOverlay()
    {
        // Only an explicit false suppresses the overlay; a missing value (null) falls through to
        // the next checks.
        var isSyncActive = _appConfig.Get<bool?>("DeviceSettings:IsSyncActive");
        if (isSyncActive == false)
        {
            _logger.Info("Suppressing connect-failed overlay because DeviceSettings:IsSyncActive is false.");
            return false;
        }

        // The checks run in order, and the first one that matches suppresses the overlay and logs
        // why.
        if (string.Equals(_appConfig.Get<string>("Health:DeviceSettings"), "Fail", StringComparison.OrdinalIgnoreCase))
        {
            _logger.Info("Suppressing connect-failed overlay because Health:DeviceSettings is Fail (non-actionable backend/settings failure).");
            return false;
        }

        // Нет включённых профилей.
        // Без активных профилей бэкенд ожидаемо недоступен,
        // и оверлей «потеряно соединение с сервером» вводит в заблуждение.
        var profilesHealth = _appConfig.Get<string>("Health:Profiles");
        if (string.Equals(profilesHealth, "Fail", StringComparison.OrdinalIgnoreCase)
            || string.Equals(profilesHealth, "Degraded", StringComparison.OrdinalIgnoreCase))
        {
            _logger.Info("Suppressing connect-failed overlay because profile health is {ProfilesHealth}.", profilesHealth);
            return false;
        }

        // If no check suppressed it, the overlay is shown.
        return true;
    }

    private static WindowIcon? LoadDefaultIcon()
    {
        try
        {
            // The icon is an embedded Avalonia resource. Any load failure returns null, and the
            // tray is then created without an icon.
            var uri = new Uri("avares://QuataVik/Assets/favicon.ico");
            using var stream = AssetLoader.Open(uri);

            return new WindowIcon(stream);
        }
        catch
        {
            // ignored
        }

        return null;
    }

}
