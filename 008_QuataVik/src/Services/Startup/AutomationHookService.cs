/*
 * Runs a scripted action, named by a --automation argument, after application startup has
 * finished. The action can be an update check, an availability check, a window show or hide, or
 * one or more protocol activations, optionally followed by closing all windows. Every step shares
 * one linked cancellation source that also carries a timeout, so a hung step ends the whole run
 * instead of hanging the process. Outcomes are reported only through log lines and are never
 * thrown to the caller. Health counters read through the configuration let the protocol burst
 * report how the lifecycle handled repeated activations.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.ApplicationLifetimes;
using NLog;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup
{
  internal sealed class AutomationHookService : IAutomationHookService
  {
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private readonly IAppLifecycleCoordinator _appLifecycleCoordinator;
    private readonly IUpdateOrchestrator _updateOrchestrator;
    private readonly IUpdaterService _updaterService;
    private readonly IAppConfig _appConfig;
    private readonly IWindowPresenter _windowPresenter;
    private readonly IMainWindowFactory _mainWindowFactory;
    private readonly ILegacyScheduler _scheduler;
    private readonly IQuitService _quitService;

    public AutomationHookService(
      IAppLifecycleCoordinator appLifecycleCoordinator,
      IUpdateOrchestrator updateOrchestrator,
      IUpdaterService updaterService,
      IAppConfig appConfig,
      IWindowPresenter windowPresenter,
      IMainWindowFactory mainWindowFactory,
      ILegacyScheduler scheduler,
      IQuitService quitService)
    {
      _appLifecycleCoordinator = appLifecycleCoordinator;
      _updateOrchestrator = updateOrchestrator;
      _updaterService = updaterService;
      _appConfig = appConfig;
      _windowPresenter = windowPresenter;
      _mainWindowFactory = mainWindowFactory;
      _scheduler = scheduler;
      _quitService = quitService;
    }

    public async Task RunIfRequestedAsync(string[] startupArgs, Task startupTask, CancellationToken token)
    {
      // With no --automation value this returns at once, and the startup task is never awaited
      // here.
      var args = startupArgs ?? Array.Empty<string>();
      var automationCommand = CliArgumentReader.GetStringArgument(args, "--automation");
      if (string.IsNullOrWhiteSpace(automationCommand))
        return;

      // Commands must not run until startup completes. If startup fails, nothing is executed.
      try
      {
        await startupTask.ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "automation startup failed before command execution command={Command}", automationCommand);
        return;
      }

      // The calls pass a default of 45 with bounds 1 and 300 for the timeout, and a default of 500
      // with bounds 0 and 60000 for the delay.
      var timeoutSeconds = CliArgumentReader.GetIntArgument(args, "--automation-timeout-seconds", 45, 1, 300);
      var delayMs = CliArgumentReader.GetIntArgument(args, "--automation-delay-ms", 500, 0, 60000);
      // Linking means that either the caller's token or the timeout cancels every step below, and
      // both end up in the same OperationCanceledException handler.
      using var automationCts = CancellationTokenSource.CreateLinkedTokenSource(token);
      automationCts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

      try
      {
        if (delayMs > 0)
          await Task.Delay(delayMs, automationCts.Token).ConfigureAwait(false);

        // Trimming and lowercasing let " Check-Update " match "check-update".
        var normalizedAutomationCommand = automationCommand.Trim().ToLowerInvariant();
        _logger.Info(
          "automation start command={Command} timeoutSeconds={TimeoutSeconds}",
          normalizedAutomationCommand,
          timeoutSeconds);
        switch (normalizedAutomationCommand)
        {
          case "check-update":
            await _updateOrchestrator.CheckManualAsync(automationCts.Token).ConfigureAwait(false);
            break;
          case "quit":
            _quitService.CloseAllWindows();
            break;
          case "check-update-and-quit":
            await _updateOrchestrator.CheckManualAsync(automationCts.Token).ConfigureAwait(false);
            // The short pauses before CloseAllWindows give the preceding step's effects a moment
            // to settle before the windows close.
            await Task.Delay(250, automationCts.Token).ConfigureAwait(false);
            _quitService.CloseAllWindows();
            break;
          case "check-update-availability":
            await RunAvailabilityCheckAsync(automationCts.Token).ConfigureAwait(false);
            break;
          case "check-update-availability-and-quit":
            await RunAvailabilityCheckAsync(automationCts.Token).ConfigureAwait(false);
            await Task.Delay(250, automationCts.Token).ConfigureAwait(false);
            _quitService.CloseAllWindows();
            break;
          case "tray-open":
            await ShowDaemonWindowAsync(automationCts.Token).ConfigureAwait(false);
            break;
          case "tray-hide":
            await HideMainWindowAsync(automationCts.Token).ConfigureAwait(false);
            break;
          case "tray-cycle":
            await ShowDaemonWindowAsync(automationCts.Token).ConfigureAwait(false);
            await Task.Delay(300, automationCts.Token).ConfigureAwait(false);
            await HideMainWindowAsync(automationCts.Token).ConfigureAwait(false);
            await Task.Delay(300, automationCts.Token).ConfigureAwait(false);
            _quitService.CloseAllWindows();
            break;
          case "protocol":
            await RunProtocolAsync(args, automationCts.Token).ConfigureAwait(false);
            break;
          case "protocol-and-quit":
            await RunProtocolAsync(args, automationCts.Token).ConfigureAwait(false);
            await Task.Delay(500, automationCts.Token).ConfigureAwait(false);
            _quitService.CloseAllWindows();
            break;
          case "protocol-burst-and-quit":
          {
            // The burst samples three health counters before and after a series of repeated
            // activations, and logs how much each changed.
            var repeat = CliArgumentReader.GetIntArgument(args, "--automation-repeat", 10, 1, 100);
            var intervalMs = CliArgumentReader.GetIntArgument(args, "--automation-interval-ms", 40, 0, 10000);
            var coalescedBefore = ReadCounter("Health:Lifecycle:IntentCoalescedProtocol");
            var droppedBefore = ReadCounter("Health:Lifecycle:IntentDroppedProtocol");
            var dedupSkippedBefore = ReadCounter("Health:Lifecycle:ProtocolDedupSkippedTotal");
            for (var i = 0; i < repeat; i++)
            {
              await RunProtocolAsync(args, automationCts.Token).ConfigureAwait(false);
              if (intervalMs > 0)
                await Task.Delay(intervalMs, automationCts.Token).ConfigureAwait(false);
            }

            // This settle delay lets late coalescing or dedup counts land before the counters are
            // read again.
            await Task.Delay(500, automationCts.Token).ConfigureAwait(false);
            // Each delta is floored at zero, so a counter reset during the burst reads as 0. For
            // example, a counter going from 3 to 7 gives a delta of 4, and one going from 5 to 2
            // gives 0.
            var coalescedDelta = Math.Max(0, ReadCounter("Health:Lifecycle:IntentCoalescedProtocol") - coalescedBefore);
            var droppedDelta = Math.Max(0, ReadCounter("Health:Lifecycle:IntentDroppedProtocol") - droppedBefore);
            var dedupSkippedDelta = Math.Max(0, ReadCounter("Health:Lifecycle:ProtocolDedupSkippedTotal") - dedupSkippedBefore);
            _logger.Info(
              "automation protocol-burst-summary submitted={Submitted} coalescedDelta={CoalescedDelta} droppedDelta={DroppedDelta} dedupSkippedDelta={DedupSkippedDelta}",
              repeat,
              coalescedDelta,
              droppedDelta,
              dedupSkippedDelta);
            _quitService.CloseAllWindows();
            break;
          }
          // An unknown command is only logged, yet the "automation end" line below is still
          // written.
          default:
            _logger.Warn("automation skipped unknown command={Command}", normalizedAutomationCommand);
            break;
        }

        _logger.Info("automation end command={Command}", normalizedAutomationCommand);
      }
      catch (OperationCanceledException)
      {
        // The raw, unnormalized command is logged here, and a cancellation from the caller's token
        // is reported as a timeout too.
        _logger.Warn("automation timeout command={Command}", automationCommand);
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "automation failed command={Command}", automationCommand);
      }
    }

    /// <summary>
    /// Hands one protocol URI to the lifecycle coordinator as a Protocol-sourced activation. The
    /// burst command calls it repeatedly.
    /// </summary>
    private async Task RunProtocolAsync(string[] args, CancellationToken token)
    {
      // --automation-uri takes precedence, otherwise the first torterex URI among the args is
      // used. If neither is present the command is skipped with a warning.
      var uri = CliArgumentReader.GetStringArgument(args, "--automation-uri")
        ?? args.FirstOrDefault(StartupHelpers.IsTorterexUri);
      if (string.IsNullOrWhiteSpace(uri))
      {
        _logger.Warn("automation protocol command skipped: missing --automation-uri.");
        return;
      }

      await _appLifecycleCoordinator.RunProtocolActivationAsync(
        uri,
        ActivationSource.Protocol,
        true,
        OperatingSystem.IsMacOS(),
        token).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs on the UI thread through the scheduler. It does nothing when no main window exists or
    /// the window is already hidden.
    /// </summary>
    private async Task HideMainWindowAsync(CancellationToken token)
    {
      await _scheduler.InvokeOnUiAsync(() =>
      {
        var shell = _mainWindowFactory.TryGet();
        if (shell is null)
          return;

        if (shell.Window.IsVisible)
        {
          shell.Window.Hide();
          _logger.Debug("ui.mainwindow.hidden mode={Mode} reason=automation", shell.CurrentMode);
        }
      }, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Presents the main window in Daemon mode on the UI thread. It silently does nothing unless
    /// the application uses a classic desktop lifetime.
    /// </summary>
    private async Task ShowDaemonWindowAsync(CancellationToken token)
    {
      await _scheduler.InvokeOnUiAsync(() =>
      {
        var lifetime = Avalonia.Application.Current?.ApplicationLifetime
          as IClassicDesktopStyleApplicationLifetime;
        if (lifetime is null)
          return;

        _windowPresenter.PresentMainWindow(
          lifetime,
          AppWindowMode.Daemon,
          true,
          false,
          "automation:tray-open");
      }, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Any failure while reading or converting the value yields 0, so a missing counter leaves the
    /// burst deltas at zero instead of aborting the command.
    /// </summary>
    private int ReadCounter(string key)
    {
      try
      {
        return _appConfig.Get<int>(key);
      }
      catch
      {
        return 0;
      }
    }

    private async Task RunAvailabilityCheckAsync(CancellationToken token)
    {
      // Null fields are replaced with empty strings so the structured log line always has a value
      // for each property.
      var status = await _updaterService.CheckAvailabilityAsync(token).ConfigureAwait(false);
      _logger.Info(
        "automation availability-check currentVersion={CurrentVersion} targetVersion={TargetVersion} isUpdateAvailable={IsUpdateAvailable} canApply={CanApply} errorMessage={ErrorMessage}",
        status.CurrentVersion ?? string.Empty,
        status.TargetVersion ?? string.Empty,
        status.IsUpdateAvailable,
        status.CanApply,
        status.ErrorMessage ?? string.Empty);
    }
  }
}
