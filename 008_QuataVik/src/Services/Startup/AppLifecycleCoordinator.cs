/*
 * Runs the app's lifecycle work (startup, protocol activations and tray activations) one at a time
 * on a background processor and tracks the resulting lifecycle state. Each entry point places its
 * work in a single pending slot for that kind; a later request of the same kind replaces the
 * waiting work, and both callers await the same completion. The processor picks startup first and
 * alternates protocol and tray when both wait. Each run is bounded by a configured timeout. A
 * startup timeout moves the state to Degraded and starts a backoff loop that re-queues startup.
 * Shutdown cancels everything, optionally drains for a bounded time, then clears watchers.
 */
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using MsBox.Avalonia;
using QuataVik.Handlers;
using QuataVik.Infrastructure.Windows;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Logging;
using QuataVik.Services.Runtime;
using QuataVik.Services.Settings;

namespace QuataVik.Services.Startup;

internal sealed class AppLifecycleCoordinator : IAppLifecycleCoordinator
{
    /// <summary>
    /// Every tunable read from Local:Lifecycle:* has a default and a min/max range; Clamp uses the
    /// default when the key is absent and pins out-of-range values to the nearest bound.
    /// </summary>
    private const int DefaultStartupTimeoutSeconds = 45;
    private const int MinStartupTimeoutSeconds = 1;
    private const int MaxStartupTimeoutSeconds = 300;
    private const int DefaultShutdownDrainSeconds = 10;
    private const int MinShutdownDrainSeconds = 1;
    private const int MaxShutdownDrainSeconds = 120;
    private const int DefaultRecoveryIntervalSeconds = 30;
    private const int MinRecoveryIntervalSeconds = 1;
    private const int MaxRecoveryIntervalSeconds = 600;
    private const int DefaultRecoveryMaxBackoffSeconds = 300;
    private const int MinRecoveryMaxBackoffSeconds = 1;
    private const int MaxRecoveryMaxBackoffSeconds = 1800;
    private const int DefaultIntentOverloadWarnEvery = 25;
    private const int MinIntentOverloadWarnEvery = 5;
    private const int MaxIntentOverloadWarnEvery = 500;
    private readonly FastLog _logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IStartupCoordinator _startupCoordinator;
    private readonly IActivationService _activationService;
    private readonly IAppConfig _appConfig;
    private readonly IAppSettings _appSettings;
    private readonly IProcessRunner _processRunner;
    private readonly ILegacyScheduler _scheduler;
    private readonly IAgentSetupRestartSignal _agentSetupRestartSignal;
    private readonly ICommandInvocationGuard _commandInvocationGuard;
    private readonly IDaemonBackgroundSupervisor _backgroundSupervisor;
    private readonly IWatchersBootstrapper _watchersBootstrapper;
    /// <summary>
    /// Guards the state, the three pending slots, the processor-running flag, the shutdown flag and
    /// recovery start/cancel.
    /// </summary>
    private readonly object _intentGate = new();
    /// <summary>
    /// Lets only one processor loop execute intents, even when a new processor task is started
    /// while the old one is still finishing.
    /// </summary>
    private readonly SemaphoreSlim _processorGate = new(1, 1);
    /// <summary>
    /// Cancelled once by BeginShutdownAsync. Every intent's token is linked to it, so shutdown also
    /// cancels the running intent.
    /// </summary>
    private readonly CancellationTokenSource _lifecycleCts = new();
    /// <summary>
    /// Completed when startup has been queued, or cancelled by shutdown. Forwarded-args protocol
    /// activations wait on it so they cannot run before startup is queued.
    /// </summary>
    private readonly TaskCompletionSource _startupAdmission = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private AppLifecycleState _state = AppLifecycleState.Booting;
    private Task _intentProcessorTask = Task.CompletedTask;
    private bool _intentProcessorRunning;
    private Task _recoveryTask = Task.CompletedTask;
    private CancellationTokenSource? _recoveryCts;
    /// <summary>
    /// Kept so recovery retries can rerun startup with the same arguments and so restart
    /// eligibility can be checked after startup.
    /// </summary>
    private string[] _lastStartupArgs = [];
    private bool _shutdownRequested;
    private int _recoveryAttemptCount;
    private int _intentCoalescedTotal;
    private int _intentDroppedTotal;
    private int _intentCoalescedProtocol;
    private int _intentCoalescedTray;
    private int _intentDroppedProtocol;
    private int _intentDroppedTray;
    /// <summary>
    /// One slot per intent kind. A non-null slot means work of that kind is waiting, and new
    /// requests of that kind coalesce into it.
    /// </summary>
    private PendingIntent? _pendingStartupIntent;
    private PendingIntent? _pendingProtocolIntent;
    private PendingIntent? _pendingTrayIntent;
    /// <summary>
    /// Decides which of protocol or tray runs next when both are pending, so neither can starve the
    /// other.
    /// </summary>
    private IntentKind _nextSecondaryIntent = IntentKind.Protocol;

    public AppLifecycleCoordinator(
        IStartupCoordinator startupCoordinator,
        IActivationService activationService,
        IAppConfig appConfig,
        IAppSettings appSettings,
        IProcessRunner processRunner,
        ILegacyScheduler scheduler,
        IAgentSetupRestartSignal agentSetupRestartSignal,
        ICommandInvocationGuard commandInvocationGuard,
        IDaemonBackgroundSupervisor backgroundSupervisor,
        IWatchersBootstrapper watchersBootstrapper)
    {
        _startupCoordinator = startupCoordinator;
        _activationService = activationService;
        _appConfig = appConfig;
        _appSettings = appSettings;
        _processRunner = processRunner;
        _scheduler = scheduler;
        _agentSetupRestartSignal = agentSetupRestartSignal;
        _commandInvocationGuard = commandInvocationGuard;
        _backgroundSupervisor = backgroundSupervisor;
        _watchersBootstrapper = watchersBootstrapper;
    }

    /// <summary>
    /// Uses a new LegacyScheduler for UI-thread calls.
    /// </summary>
    public AppLifecycleCoordinator(
        IStartupCoordinator startupCoordinator,
        IActivationService activationService,
        IAppConfig appConfig,
        IAppSettings appSettings,
        IProcessRunner processRunner,
        IAgentSetupRestartSignal agentSetupRestartSignal,
        ICommandInvocationGuard commandInvocationGuard,
        IDaemonBackgroundSupervisor backgroundSupervisor,
        IWatchersBootstrapper watchersBootstrapper)
        : this(startupCoordinator, activationService, appConfig, appSettings, processRunner, new LegacyScheduler(), agentSetupRestartSignal, commandInvocationGuard, backgroundSupervisor, watchersBootstrapper)
    {
    }

    /// <summary>
    /// Builds AppSettings from the given config, plus a new ProcessRunner, LegacyScheduler and
    /// AgentSetupRestartSignal.
    /// </summary>
    public AppLifecycleCoordinator(
        IStartupCoordinator startupCoordinator,
        IActivationService activationService,
        IAppConfig appConfig,
        ICommandInvocationGuard commandInvocationGuard,
        IDaemonBackgroundSupervisor backgroundSupervisor,
        IWatchersBootstrapper watchersBootstrapper)
        : this(
            startupCoordinator,
            activationService,
            appConfig,
            new AppSettings(appConfig),
            new ProcessRunner(),
            new LegacyScheduler(),
            new AgentSetupRestartSignal(),
            commandInvocationGuard,
            backgroundSupervisor,
            watchersBootstrapper)
    {
    }

    public AppLifecycleState CurrentState
    {
        get
        {
            // Read under the same lock that TransitionTo writes under, so readers see a settled
            // value.
            lock (_intentGate)
                return _state;
        }
    }

    public async Task RunStartupAsync(string[] startupArgs, CancellationToken token)
    {
        // A null argument array is treated as empty so later loops over the arguments need no null
        // checks.
        _lastStartupArgs = startupArgs ?? [];
        var request = new StartupRequest(_lastStartupArgs, ActivationSource.Startup);
        // The startup intent is queued before admission is released. A forwarded protocol
        // activation released by the admission therefore finds startup already pending, and
        // DequeueNextIntent always takes startup first.
        var task = EnqueueIntent(
            IntentKind.Startup,
            ct => _startupCoordinator.RunAsync(request, ct));
        ReleaseStartupAdmission();
        // The caller's token only stops this wait; the intent itself keeps running under its own
        // timeout and the lifecycle token.
        await task.WaitAsync(token).ConfigureAwait(false);
    }

    public async Task RunProtocolActivationAsync(
        string uri,
        ActivationSource source,
        bool markLegacy,
        bool isMacOs,
        CancellationToken token)
    {
        // Only forwarded arguments wait for admission. Other sources queue straight away. If
        // shutdown cancels the admission, the activation is counted as dropped and never queued.
        if (source == ActivationSource.ForwardedArgs && !await WaitForStartupAdmissionAsync(token).ConfigureAwait(false))
            return;

        // If another protocol activation is still waiting, this one replaces its operation and
        // both callers resume when this URI's dispatch finishes. The earlier URI is not
        // dispatched.
        await EnqueueIntent(
            IntentKind.Protocol,
            ct => _activationService.DispatchProtocolAsync(uri, source, markLegacy, isMacOs, ct))
            .WaitAsync(token)
            .ConfigureAwait(false);
    }

    public async Task RunTrayActivationAsync(string[] startupArgs, CancellationToken token)
    {
        // Tray activations always ask for the window to be shown and force daemon mode, whatever
        // the arguments say.
        var request = new StartupRequest(startupArgs, ActivationSource.Tray)
        {
            ShowWindow = true,
            ModeOverride = AppMode.Daemon
        };

        await EnqueueIntent(
            IntentKind.Tray,
            ct => _activationService.DispatchAsync(request, ct))
            .WaitAsync(token)
            .ConfigureAwait(false);
    }

    public async Task BeginShutdownAsync(CancellationToken token)
    {
        // Under the lock so that a second call returns at once, and so that
        // ReleaseStartupAdmission cannot complete the admission after it has been cancelled here.
        lock (_intentGate)
        {
            if (_shutdownRequested)
                return;

            _shutdownRequested = true;
            // Cancels the running intent through its linked token. ExecuteIntentAsync then sees
            // _shutdownRequested and completes it without marking a failure.
            _lifecycleCts.Cancel();
            _startupAdmission.TrySetCanceled(_lifecycleCts.Token);
        }

        TransitionTo(AppLifecycleState.ShuttingDown, "shutdown-begin");
        // Stops any recovery loop so it does not queue startup again. EnqueueIntent would drop
        // that startup anyway.
        CancelRecoveryLoop();
        var shutdownDrainTimeout = TimeSpan.FromSeconds(GetShutdownDrainSeconds());
        var shutdownMode = GetShutdownMode();

        // In graceful mode the processor gets up to the drain timeout to finish. On timeout,
        // shutdown only logs and moves on. Fast mode skips this wait and the foreground drain.
        if (shutdownMode == ShutdownMode.Graceful)
        {
            try
            {
                await _intentProcessorTask.WaitAsync(shutdownDrainTimeout, token).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                _logger.Warn("event={EventId} timeoutSeconds={TimeoutSeconds}",
                    "lifecycle.shutdown.drain_timeout",
                    shutdownDrainTimeout.TotalSeconds);
            }
        }
        else
        {
            _logger.Info("event={EventId} mode={Mode}", "lifecycle.shutdown.fast_mode", shutdownMode);
        }

        // Background supervisors are stopped in both modes, after the intent drain and before
        // watchers are drained or cleared.
        _backgroundSupervisor.StopAll();

        if (shutdownMode == ShutdownMode.Graceful)
        {
            try
            {
                _logger.Debug(
                    "event={EventId} timeoutSeconds={TimeoutSeconds}",
                    "lifecycle.shutdown.foreground_drain_begin",
                    shutdownDrainTimeout.TotalSeconds);

                // Returns false when the foreground did not drain within the timeout. This is
                // logged the same way as a cancellation.
                var foregroundDrained = await _watchersBootstrapper
                    .PreemptBackfillAndDrainForegroundAsync(shutdownDrainTimeout, token)
                    .ConfigureAwait(false);
                if (!foregroundDrained)
                {
                    _logger.Warn(
                        "event={EventId} timeoutSeconds={TimeoutSeconds}",
                        "lifecycle.shutdown.foreground_drain_timeout",
                        shutdownDrainTimeout.TotalSeconds);
                }
                else
                {
                    _logger.Info(
                        "event={EventId} timeoutSeconds={TimeoutSeconds}",
                        "lifecycle.shutdown.foreground_drain_complete",
                        shutdownDrainTimeout.TotalSeconds);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Warn(
                    "event={EventId} timeoutSeconds={TimeoutSeconds}",
                    "lifecycle.shutdown.foreground_drain_timeout",
                    shutdownDrainTimeout.TotalSeconds);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "event={EventId}", "lifecycle.shutdown.foreground_drain_failed");
            }
        }

        try
        {
            // Clearing watchers runs in every mode. It is bounded by the drain timeout as well as
            // the caller's token, so a stuck watcher cannot hold shutdown indefinitely.
            using var clearWatchersCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            clearWatchersCts.CancelAfter(shutdownDrainTimeout);
            await _watchersBootstrapper.ClearAllAsync(clearWatchersCts.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            _logger.Warn("event={EventId} timeoutSeconds={TimeoutSeconds}",
                "lifecycle.shutdown.watchers_clear_timeout",
                shutdownDrainTimeout.TotalSeconds);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "event={EventId}", "lifecycle.shutdown.watchers_clear_failed");
        }

        // Gives buffered log targets up to two seconds to write before the process exits.
        NLog.LogManager.Flush(TimeSpan.FromSeconds(2));
        _logger.Info("event={EventId}", "lifecycle.shutdown.complete");
    }

    /// <summary>
    /// Decides whether a window-close request should be turned down. A busy command is checked
    /// before an update in progress. Both cases ask the caller to hide the window rather than close
    /// it.
    /// </summary>
    public bool ShouldCancelShutdown(bool isUpdating, out bool hideWindow)
    {
        if (_commandInvocationGuard.IsBusy)
        {
            // Command is active — defer shutdown and hide to tray
            hideWindow = true;
            _logger.Warn("lifecycle-shutdown-cancel reason=command-busy");
            return true;
        }

        if (isUpdating)
        {
            hideWindow = true;
            _logger.Debug("lifecycle-shutdown-cancel reason=updating");
            return true;
        }

        hideWindow = false;
        return false;
    }

    private void ReleaseStartupAdmission()
    {
        lock (_intentGate)
        {
            // After shutdown the admission has already been cancelled, so it is left alone here.
            // TrySetResult on a cancelled source would have no effect anyway.
            if (!_shutdownRequested)
                _startupAdmission.TrySetResult();
        }
    }

    private async Task<bool> WaitForStartupAdmissionAsync(CancellationToken token)
    {
        try
        {
            await _startupAdmission.Task.WaitAsync(token).ConfigureAwait(false);
            return true;
        }
        catch (OperationCanceledException) when (_lifecycleCts.IsCancellationRequested)
        {
            RecordIntentDropped(IntentKind.Protocol, "shutdown-before-startup-admission");
            _logger.Debug(
                "event={EventId} intent={Intent} reason={Reason}",
                "lifecycle.intent.dropped",
                IntentKind.Protocol,
                "shutdown-before-startup-admission");
            return false;
        }
    }

    /// <summary>
    /// Runs one intent and maps its outcome to state, health keys and the intent's completion.
    /// Success returns non-startup intents to Ready, or back to Degraded or ShuttingDown.
    /// Cancellation is treated as a timeout or as shutdown. Any other exception sets Faulted and
    /// passes the exception to the awaiting callers.
    /// </summary>
    private async Task ExecuteIntentAsync(PendingIntent intent)
    {
        var startedAt = System.Diagnostics.Stopwatch.GetTimestamp();
        // The startup timeout bounds every intent kind, not only startup. For example, with the
        // default of 45, a protocol dispatch still running after 45 seconds is cancelled.
        var timeout = TimeSpan.FromSeconds(GetStartupTimeoutSeconds());
        // Captured before the Busy transition so RestoreOperationalState can return to Degraded
        // instead of Ready when an activation runs while startup recovery is pending.
        var previousState = CurrentState;
        try
        {
            _logger.Debug("event={EventId} action={Action}", "lifecycle.action.begin", intent.Kind);
            if (intent.Kind == IntentKind.Startup)
                TransitionTo(AppLifecycleState.Initializing, "startup-begin");
            else
                TransitionTo(AppLifecycleState.Busy, "intent-begin");

            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_lifecycleCts.Token);
            linkedCts.CancelAfter(timeout);

            await intent.Operation(linkedCts.Token).ConfigureAwait(false);

            if (intent.Kind == IntentKind.Startup)
            {
                _appConfig.Set("Health:Startup", "Ok");
                _appConfig.Set("Health:StartupRecovery", "Ok");
                TransitionTo(AppLifecycleState.Ready, "startup-ready");
            }
            else
            {
                RestoreOperationalState(previousState, "intent-complete");
            }

            _logger.Debug(
                "event={EventId} action={Action} durationMs={DurationMs}",
                "lifecycle.action.end",
                intent.Kind,
                System.Diagnostics.Stopwatch.GetElapsedTime(startedAt).TotalMilliseconds);

            // Callers are released before any restart handling, so their awaits do not depend on
            // the relaunch or the UI shutdown request.
            intent.Completion.TrySetResult();
            await HandleDeferredAgentSetupRestartAsync(intent).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // A cancellation that happens during shutdown is not a timeout: no health keys change
            // and callers complete normally.
            if (_shutdownRequested)
            {
                RestoreOperationalState(AppLifecycleState.ShuttingDown, "intent-canceled-shutdown");
                intent.Completion.TrySetResult();
                return;
            }

            if (intent.Kind == IntentKind.Startup)
            {
                _appConfig.Set("Health:Startup", "DegradedTimeout");
                _appConfig.Set("Health:StartupRecovery", "Pending");
                _appConfig.Set("Health:StartupRecoveryLastError", "Timeout");
                TransitionTo(AppLifecycleState.Degraded, "startup-timeout");
                // Called on the processor before this intent's completion is set. When the
                // timed-out startup came from the recovery loop, that loop is still awaiting this
                // completion, so no second loop starts and the running loop simply tries again.
                EnsureRecoveryLoopStarted();
            }
            else
            {
                RestoreOperationalState(previousState, "intent-timeout");
            }

            _logger.Warn(
                "event={EventId} action={Action} timeoutSeconds={TimeoutSeconds}",
                "lifecycle.action.timeout",
                intent.Kind,
                timeout.TotalSeconds);
            intent.Completion.TrySetResult();
        }
        catch (Exception ex)
        {
            if (intent.Kind == IntentKind.Startup)
            {
                _appConfig.Set("Health:Startup", "Fail");
                _appConfig.Set("Health:StartupRecovery", "Fail");
                _appConfig.Set("Health:StartupRecoveryLastError", ex.GetType().Name);
                TransitionTo(AppLifecycleState.Faulted, "startup-failed");
            }
            else
            {
                TransitionTo(AppLifecycleState.Faulted, "intent-failed");
            }

            _logger.Error(ex, "event={EventId} action={Action}", "lifecycle.action.failed", intent.Kind);
            // Only this path makes awaiting callers throw. Timeouts and shutdown cancellations
            // complete normally.
            intent.Completion.TrySetException(ex);
        }
    }

    /// <summary>
    /// After a successful eligible intent, a pending restart request from the restart signal is
    /// honoured only in daemon mode. A new daemon process is scheduled first, and the app is shut
    /// down only if scheduling succeeded.
    /// </summary>
    private async Task HandleDeferredAgentSetupRestartAsync(PendingIntent intent)
    {
        if (!IsAgentSetupRestartEligibleIntent(intent))
            return;

        // Checked after the eligibility test, so the signal is only queried for intents that may
        // restart.
        if (!_agentSetupRestartSignal.TryConsumeRestartRequest())
            return;

        // Force-relaunch path is daemon-only.
        if (!_appSettings.GetLocal().RunAsDaemon)
        {
            _logger.Info("event=lifecycle.restart.skip reason=not-daemon");
            return;
        }

        if (!TryScheduleDaemonRelaunch())
        {
            _logger.Error("event=lifecycle.restart.failed reason=relaunch-schedule");
            return;
        }

        _logger.Info("event=lifecycle.restart.requested reason=agentsetup");
        await RequestAppShutdownAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Protocol intents always qualify. Tray intents never do. Startup qualifies only when at least
    /// one remembered startup argument passes StartupHelpers.HasRunnableCommand, and that includes
    /// startups rerun by recovery.
    /// </summary>
    private bool IsAgentSetupRestartEligibleIntent(PendingIntent intent)
    {
        if (intent.Kind == IntentKind.Protocol)
            return true;

        if (intent.Kind != IntentKind.Startup)
            return false;

        foreach (var arg in _lastStartupArgs)
        {
            if (StartupHelpers.HasRunnableCommand(arg))
                return true;
        }

        return false;
    }

    private Task EnqueueIntent(IntentKind kind, Func<CancellationToken, Task> operation)
    {
        PendingIntent intent;
        // The shutdown check and the slot update share one lock with BeginShutdownAsync, so no
        // intent can be queued after shutdown has started.
        lock (_intentGate)
        {
            if (_shutdownRequested)
            {
                RecordIntentDropped(kind, "shutdown");
                _logger.Debug(
                    "event={EventId} intent={Intent} reason={Reason}",
                    "lifecycle.intent.dropped",
                    kind,
                    "shutdown");
                // A dropped intent returns an already-completed task, so the caller's await ends
                // as if the work had run.
                return Task.CompletedTask;
            }

            intent = kind switch
            {
                IntentKind.Startup => UpsertIntent(ref _pendingStartupIntent, kind, operation),
                IntentKind.Protocol => UpsertIntent(ref _pendingProtocolIntent, kind, operation),
                IntentKind.Tray => UpsertIntent(ref _pendingTrayIntent, kind, operation),
                _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null),
            };

            EnsureIntentProcessorStarted();
        }

        // The returned task is the slot's shared completion. When the intent was coalesced, it is
        // the same task earlier callers are awaiting.
        return intent.Completion.Task;
    }

    /// <summary>
    /// Replaces only the operation of a waiting intent, so its Kind and Completion stay the same.
    /// For example, three tray clicks while startup runs produce one tray dispatch, the last one,
    /// and all three callers resume when it ends.
    /// </summary>
    private PendingIntent UpsertIntent(ref PendingIntent? existing, IntentKind kind, Func<CancellationToken, Task> operation)
    {
        if (existing is not null)
        {
            existing.Operation = operation;
            RecordIntentCoalesced(kind);
            _logger.Debug(
                "event={EventId} intent={Intent}",
                "lifecycle.intent.coalesced",
                kind);
            return existing;
        }

        existing = new PendingIntent
        {
            Kind = kind,
            Operation = operation
        };

        _logger.Debug(
            "event={EventId} intent={Intent}",
            "lifecycle.intent.enqueued",
            kind);
        return existing;
    }

    /// <summary>
    /// This is only called under _intentGate. A new processor starts only after the previous one
    /// has completed or has found the queue empty; _processorGate additionally keeps at most one
    /// processor running intents at a time.
    /// </summary>
    private void EnsureIntentProcessorStarted()
    {
        // The flag is cleared in the same lock where the processor finds the queue empty. After
        // that point any enqueue starts a fresh processor, even if the old task has not finished.
        if (!_intentProcessorTask.IsCompleted && _intentProcessorRunning)
            return;

        _intentProcessorRunning = true;
        _intentProcessorTask = Task.Run(ProcessPendingIntentsAsync);
    }

    private async Task ProcessPendingIntentsAsync()
    {
        await _processorGate.WaitAsync().ConfigureAwait(false);
        try
        {
            while (true)
            {
                PendingIntent? intent;
                lock (_intentGate)
                {
                    // Dequeuing and clearing the flag happen together under the lock. An enqueue
                    // therefore either sees the flag still set and its intent is picked up by this
                    // loop, or sees it cleared and starts a new processor.
                    intent = DequeueNextIntent();
                    if (intent is null)
                        _intentProcessorRunning = false;
                }

                if (intent is null)
                    break;

                // Runs outside the lock so new intents can be queued or coalesced while this one
                // executes.
                await ExecuteIntentAsync(intent).ConfigureAwait(false);
            }
        }
        finally
        {
            // Released in finally so that a processor waiting to start is not blocked if this loop
            // throws.
            _processorGate.Release();
        }
    }

    /// <summary>
    /// Must be called under _intentGate. Startup always wins. If protocol and tray are both
    /// waiting, the one named by _nextSecondaryIntent runs and the turn passes to the other. If
    /// only one is waiting, it runs and the turn passes to the other kind.
    /// </summary>
    private PendingIntent? DequeueNextIntent()
    {
        if (_pendingStartupIntent is not null)
        {
            var startupIntent = _pendingStartupIntent;
            _pendingStartupIntent = null;
            return startupIntent;
        }

        if (_pendingProtocolIntent is not null && _pendingTrayIntent is not null)
        {
            var selected = _nextSecondaryIntent == IntentKind.Protocol
                ? _pendingProtocolIntent
                : _pendingTrayIntent;

            if (_nextSecondaryIntent == IntentKind.Protocol)
            {
                _pendingProtocolIntent = null;
                _nextSecondaryIntent = IntentKind.Tray;
            }
            else
            {
                _pendingTrayIntent = null;
                _nextSecondaryIntent = IntentKind.Protocol;
            }

            return selected;
        }

        if (_pendingProtocolIntent is not null)
        {
            var protocolIntent = _pendingProtocolIntent;
            _pendingProtocolIntent = null;
            _nextSecondaryIntent = IntentKind.Tray;
            return protocolIntent;
        }

        if (_pendingTrayIntent is not null)
        {
            var trayIntent = _pendingTrayIntent;
            _pendingTrayIntent = null;
            _nextSecondaryIntent = IntentKind.Protocol;
            return trayIntent;
        }

        return null;
    }

    /// <summary>
    /// Starts a new daemon instance of the current executable and returns whether the process
    /// started. It returns false when the executable path is unknown.
    /// </summary>
    private bool TryScheduleDaemonRelaunch()
    {
        var processPath = Environment.ProcessPath;
        if (string.IsNullOrWhiteSpace(processPath))
        {
            _logger.Error("event=lifecycle.restart.failed reason=process-path-empty");
            return false;
        }

        if (OperatingSystem.IsWindows())
        {
            // On Windows the release server is started before the child process, so the child can
            // connect over the named pipe and wait for this parent process, identified by its id,
            // to exit.
            var pipeName = WindowsRestartOrchestration.CreatePipeName();
            WindowsRestartOrchestration.StartReleaseServer(pipeName, _logger);

            var args = string.Join(
                ' ',
                "--daemon",
                "--orchestration-command=await-restart",
                $"--orchestration-pipe={pipeName}",
                $"--orchestration-parent-pid={Environment.ProcessId}");

            return _processRunner.TryStart(new ProcessStartRequest(
                processPath,
                args,
                null,
                false));
        }

        return _processRunner.TryStart(new ProcessStartRequest(
            processPath,
            "--daemon",
            null,
            false));
    }

    private async Task RequestAppShutdownAsync()
    {
        // Shutdown can only be requested through a classic desktop lifetime. Otherwise the restart
        // is logged and skipped, and the new daemon has already been started.
        var lifetime = Application.Current?.ApplicationLifetime;
        if (lifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            _logger.Warn("event=lifecycle.restart.shutdown-skip reason=no-desktop-lifetime");
            return;
        }

        // Desktop shutdown must run on the UI thread, so it goes through the scheduler with exit
        // code 0.
        await _scheduler.InvokeOnUiAsync(() => desktop.Shutdown(0), default);
    }

    private void EnsureRecoveryLoopStarted()
    {
        lock (_intentGate)
        {
            if (_shutdownRequested)
                return;

            // A loop that is still running is reused. A new one is created only after the previous
            // task has ended.
            if (!_recoveryTask.IsCompleted)
                return;

            // The previous token source is disposed only after its loop has completed, so no
            // running loop still holds it.
            _recoveryCts?.Dispose();
            _recoveryCts = new CancellationTokenSource();
            _recoveryAttemptCount = 0;
            _appConfig.Set("Health:StartupRecoveryAttemptCount", _recoveryAttemptCount);
            _recoveryTask = Task.Run(() => RunRecoveryLoopAsync(_recoveryCts.Token));
        }
    }

    /// <summary>
    /// Each pass waits for a backoff delay, then re-queues startup with the remembered arguments
    /// and awaits it. The loop ends when cancelled, when the state has left Degraded by the end of
    /// the wait, or when a retry reaches Ready. The attempt count and next delay are published as
    /// health keys.
    /// </summary>
    private async Task RunRecoveryLoopAsync(CancellationToken token)
    {
        var baseInterval = TimeSpan.FromSeconds(GetRecoveryIntervalSeconds());
        var maxBackoff = TimeSpan.FromSeconds(GetRecoveryMaxBackoffSeconds());
        while (!token.IsCancellationRequested)
        {
            _recoveryAttemptCount++;
            _appConfig.Set("Health:StartupRecoveryAttemptCount", _recoveryAttemptCount);
            var delay = ComputeRecoveryDelay(baseInterval, maxBackoff, _recoveryAttemptCount);
            _appConfig.Set(
                "Health:StartupRecoveryNextDelaySeconds",
                (int)Math.Max(1, Math.Round(delay.TotalSeconds)));

            try
            {
                await Task.Delay(delay, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            // The state is checked after the wait. A recovery that happened meanwhile through
            // another path, or a move to Faulted or ShuttingDown, ends the loop without another
            // retry.
            if (token.IsCancellationRequested || CurrentState != AppLifecycleState.Degraded)
                break;

            _logger.Debug(
                "event={EventId} attempt={Attempt} nextDelaySeconds={NextDelaySeconds}",
                "lifecycle.recovery.attempt",
                _recoveryAttemptCount,
                (int)Math.Max(1, Math.Round(delay.TotalSeconds)));
            var request = new StartupRequest(_lastStartupArgs, ActivationSource.Startup);
            // Awaited to completion, so the Ready check below sees the outcome of this retry and
            // not of an earlier run.
            await EnqueueIntent(
                    IntentKind.Startup,
                    ct => _startupCoordinator.RunAsync(request, ct))
                .ConfigureAwait(false);

            if (CurrentState == AppLifecycleState.Ready)
            {
                _logger.Info("event={EventId} attempts={Attempts}", "lifecycle.recovery.complete", _recoveryAttemptCount);
                _appConfig.Set("Health:StartupRecoveryLastError", string.Empty);
                _appConfig.Set("Health:StartupRecoveryNextDelaySeconds", 0);
                break;
            }
        }
    }

    private void CancelRecoveryLoop()
    {
        lock (_intentGate)
        {
            try
            {
                // Cancellation happens under the lock so it cannot interleave with
                // EnsureRecoveryLoopStarted replacing the token source.
                _recoveryCts?.Cancel();
            }
            catch
            {
                // Ignore; disposal later is defensive.
            }
        }
    }

    /// <summary>
    /// Used when a non-startup intent ends without failing. It returns to Degraded or ShuttingDown
    /// if the app was in that state before the intent, and otherwise to Ready.
    /// </summary>
    private void RestoreOperationalState(AppLifecycleState previousState, string reason)
    {
        if (previousState == AppLifecycleState.Degraded)
        {
            TransitionTo(AppLifecycleState.Degraded, reason);
            return;
        }

        if (previousState == AppLifecycleState.ShuttingDown)
        {
            TransitionTo(AppLifecycleState.ShuttingDown, reason);
            return;
        }

        TransitionTo(AppLifecycleState.Ready, reason);
    }

    /// <summary>
    /// Every state change goes through this method. Same-state requests are ignored.
    /// AppLifecycleTransitionPolicy.IsAllowed vetoes a transition by logging it and leaving the
    /// state unchanged, so callers cannot assume the requested state was reached.
    /// </summary>
    private void TransitionTo(AppLifecycleState nextState, string reason)
    {
        AppLifecycleState previous;
        lock (_intentGate)
        {
            previous = _state;
            if (previous == nextState)
                return;

            if (!AppLifecycleTransitionPolicy.IsAllowed(previous, nextState))
            {
                _logger.Warn(
                    "event={EventId} from={From} to={To} reason={Reason}",
                    "lifecycle.state.transition_rejected",
                    previous,
                    nextState,
                    reason);
                return;
            }

            _state = nextState;
        }

        // Logged outside the lock so logging never extends the time the lock is held.
        _logger.Debug(
            "event={EventId} from={From} to={To} reason={Reason}",
            "lifecycle.state.transition",
            previous,
            nextState,
            reason);
    }

    private int GetStartupTimeoutSeconds()
    {
        return Clamp(
            _appConfig.Get<int?>("Local:Lifecycle:StartupTimeoutSeconds"),
            DefaultStartupTimeoutSeconds,
            MinStartupTimeoutSeconds,
            MaxStartupTimeoutSeconds);
    }

    private int GetShutdownDrainSeconds()
    {
        return Clamp(
            _appConfig.Get<int?>("Local:Lifecycle:ShutdownDrainSeconds"),
            DefaultShutdownDrainSeconds,
            MinShutdownDrainSeconds,
            MaxShutdownDrainSeconds);
    }

    private int GetRecoveryIntervalSeconds()
    {
        return Clamp(
            _appConfig.Get<int?>("Local:Lifecycle:RecoveryIntervalSeconds"),
            DefaultRecoveryIntervalSeconds,
            MinRecoveryIntervalSeconds,
            MaxRecoveryIntervalSeconds);
    }

    private int GetRecoveryMaxBackoffSeconds()
    {
        return Clamp(
            _appConfig.Get<int?>("Local:Lifecycle:RecoveryMaxBackoffSeconds"),
            DefaultRecoveryMaxBackoffSeconds,
            MinRecoveryMaxBackoffSeconds,
            MaxRecoveryMaxBackoffSeconds);
    }

    private int GetIntentOverloadWarnEvery()
    {
        return Clamp(
            _appConfig.Get<int?>("Local:Lifecycle:IntentOverloadWarnEvery"),
            DefaultIntentOverloadWarnEvery,
            MinIntentOverloadWarnEvery,
            MaxIntentOverloadWarnEvery);
    }

    private ShutdownMode GetShutdownMode()
    {
        // Only the value "Fast", in any letter case, selects fast mode. Missing, empty or other
        // values mean graceful.
        var raw = _appConfig.Get<string>("Local:Lifecycle:ShutdownMode");
        if (string.Equals(raw, "Fast", StringComparison.OrdinalIgnoreCase))
            return ShutdownMode.Fast;

        return ShutdownMode.Graceful;
    }

    /// <summary>
    /// Called while _intentGate is held, from UpsertIntent. Startup coalescing only adds to the
    /// total because startup has no per-kind counter. All three counters are republished as health
    /// keys on every call.
    /// </summary>
    private void RecordIntentCoalesced(IntentKind kind)
    {
        _intentCoalescedTotal++;
        switch (kind)
        {
            case IntentKind.Protocol:
                _intentCoalescedProtocol++;
                break;
            case IntentKind.Tray:
                _intentCoalescedTray++;
                break;
        }

        _appConfig.Set("Health:Lifecycle:IntentCoalescedTotal", _intentCoalescedTotal);
        _appConfig.Set("Health:Lifecycle:IntentCoalescedProtocol", _intentCoalescedProtocol);
        _appConfig.Set("Health:Lifecycle:IntentCoalescedTray", _intentCoalescedTray);
        MaybeWarnIntentOverload("coalesced", kind, _intentCoalescedTotal);
    }

    /// <summary>
    /// Dropped intents use their own totals, separate from coalesced ones. The reason given here is
    /// also the reason shown in the overload warning.
    /// </summary>
    private void RecordIntentDropped(IntentKind kind, string reason)
    {
        _intentDroppedTotal++;
        switch (kind)
        {
            case IntentKind.Protocol:
                _intentDroppedProtocol++;
                break;
            case IntentKind.Tray:
                _intentDroppedTray++;
                break;
        }

        _appConfig.Set("Health:Lifecycle:IntentDroppedTotal", _intentDroppedTotal);
        _appConfig.Set("Health:Lifecycle:IntentDroppedProtocol", _intentDroppedProtocol);
        _appConfig.Set("Health:Lifecycle:IntentDroppedTray", _intentDroppedTray);
        MaybeWarnIntentOverload(reason, kind, _intentDroppedTotal);
    }

    /// <summary>
    /// Warns once per multiple of the threshold instead of on every event. With the default of 25,
    /// warnings appear at totals 25, 50 and 75.
    /// </summary>
    private void MaybeWarnIntentOverload(string reason, IntentKind kind, int total)
    {
        var warnEvery = GetIntentOverloadWarnEvery();
        if (total <= 0 || total % warnEvery != 0)
            return;

        _logger.Warn(
            "event={EventId} reason={Reason} intent={Intent} total={Total} threshold={Threshold}",
            "lifecycle.intent.overload_warning",
            reason,
            kind,
            total,
            warnEvery);
    }

    /// <summary>
    /// Doubles the base interval per attempt, with the exponent capped at 10. The result is held
    /// between the base interval and the maximum backoff, and up to one second of jitter is added
    /// below the maximum. With the defaults of 30 and 300, attempts 1 to 4 wait about 30, 60, 120
    /// and 240 seconds, and attempt 5 onward waits 300.
    /// </summary>
    private static TimeSpan ComputeRecoveryDelay(TimeSpan baseInterval, TimeSpan maxBackoff, int attempt)
    {
        var exponent = Math.Min(DefaultShutdownDrainSeconds, Math.Max(0, attempt - 1));
        var multiplier = Math.Pow(2, exponent);
        var rawSeconds = baseInterval.TotalSeconds * multiplier;
        // The base interval acts as the floor even when the maximum backoff is lower. With a base
        // of 60 and a maximum of 30, the cap gives 30, but the final Max returns 60.
        var cappedSeconds = Math.Min(maxBackoff.TotalSeconds, Math.Max(baseInterval.TotalSeconds, rawSeconds));

        // Deterministic jitter (no thread-local Random dependency under test).
        var jitterSeed = HashCode.Combine(attempt, (int)cappedSeconds);
        var jitterUnit = (Math.Abs(jitterSeed) % 1000) / 1000d;
        var jitterPercent = baseInterval.TotalSeconds * 0.25;
        // The jitter is a quarter of the base interval, limited to one second, and scaled by a
        // fraction between 0 and 0.999. A base of 2 seconds allows up to 0.5 seconds; a base of 30
        // allows up to about 1 second.
        var jitterSeconds = Math.Min(1d, jitterPercent) * jitterUnit;
        var cappedWithJitter = Math.Min(maxBackoff.TotalSeconds, cappedSeconds + jitterSeconds);
        return TimeSpan.FromSeconds(Math.Max(baseInterval.TotalSeconds, cappedWithJitter));
    }

    /// <summary>
    /// Returns the default for a missing value and pins others into range. For the startup timeout,
    /// null gives 45, 0 gives 1 and 1000 gives 300.
    /// </summary>
    private static int Clamp(int? configured, int defaultValue, int min, int max)
    {
        if (!configured.HasValue)
            return defaultValue;

        if (configured.Value < min)
            return min;

        if (configured.Value > max)
            return max;

        return configured.Value;
    }

    private enum IntentKind
    {
        Startup,
        Protocol,
        Tray
    }

    private enum ShutdownMode
    {
        Graceful,
        Fast
    }

    /// <summary>
    /// Holds a queued unit of work. Operation is settable so coalescing can swap in the newest
    /// request.
    /// </summary>
    private sealed class PendingIntent
    {
        internal required IntentKind Kind { get; init; }
        internal required Func<CancellationToken, Task> Operation { get; set; }
        /// <summary>
        /// Created with asynchronous continuations, so callers resuming from this completion do not
        /// run inline on the processor thread.
        /// </summary>
        internal TaskCompletionSource Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
