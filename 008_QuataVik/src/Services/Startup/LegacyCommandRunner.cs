/*
 * Runs a command carried by a protocol URI inside the main window, switching to the UI thread
 * through the scheduler for each step. It first gets or creates the window, puts it in command
 * mode and either shows it or only prepares it hidden, as the visibility policy decides; check or
 * test URIs are always shown. It then starts window initialization, waits for the legacy runtime
 * to report ready and only then passes the URI to the window. These steps must run in this order,
 * and the method throws when readiness fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup;

internal sealed class LegacyCommandRunner : ILegacyCommandRunner
{
    private readonly IMainWindowFactory _mainWindowFactory;
    private readonly IUiVisibilityService _uiVisibility;
    private readonly IVisibilityPolicy _visibilityPolicy;
    private readonly ILegacyScheduler _scheduler;

    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    public LegacyCommandRunner(
        IMainWindowFactory mainWindowFactory,
        IUiVisibilityService uiVisibility,
        IVisibilityPolicy visibilityPolicy,
        ILegacyScheduler scheduler)
    {
        _mainWindowFactory = mainWindowFactory;
        _uiVisibility = uiVisibility;
        _visibilityPolicy = visibilityPolicy;
        _scheduler = scheduler;
    }


    public async Task RunAsync(StartupContext context, CancellationToken token)
    {
        // Returns silently unless the URI is a Torterex URI carrying a runnable command.
        if (string.IsNullOrWhiteSpace(context.ProtocolUri))
        {
            return;
        }

        if (!StartupHelpers.IsTorterexUri(context.ProtocolUri))
        {
            return;
        }

        if (!StartupHelpers.HasRunnableCommand(context.ProtocolUri))
        {
            return;
        }

        // Both values are worked out before the UI call so the lambda only does window work.
        var decision = _visibilityPolicy.Decide(context);
        var isCheckOrTest = ProtocolCommandRegistry.IsCheckOrTestUri(context.ProtocolUri);
        IMainWindowShell? window = null;

        // Window setup is not cancellable, so the window is never left half set up; the later
        // steps do honor the token.
        await _scheduler.InvokeOnUiAsync(() =>
        {
            window = _mainWindowFactory.GetOrCreate(context.Desktop);
            if (window == null)
            {
                return;
            }

            window.SetMode(AppWindowMode.Command);

            // Check or test URIs ignore the policy decision and are always shown in the taskbar.
            if (isCheckOrTest)
            {
                // The main window is assigned only when it is a different window, so an existing
                // assignment stays untouched.
                if (!ReferenceEquals(context.Desktop.MainWindow, window.Window))
                {
                    context.Desktop.MainWindow = window.Window;
                }

                _uiVisibility.Reveal(window.Window, showInTaskbar: true, reason: "check:lifecycle");
                return;
            }

            if (decision.ShowWindow)
            {
                if (!ReferenceEquals(context.Desktop.MainWindow, window.Window))
                {
                    context.Desktop.MainWindow = window.Window;
                }

                _uiVisibility.Reveal(window.Window, decision.ShowInTaskbar, reason: "uri:command");
            }
            else
            {
                // The hidden path still prepares the window so the command below can run against
                // it.
                _uiVisibility.PrepareForStartup(window.Window);
            }
        }, CancellationToken.None);

        // The factory returned no window, so nothing is initialized and the command is not run.
        if (window == null)
        {
            return;
        }

        await _scheduler.InvokeOnUiAsync(() => window.StartInit(), token);

        var isLegacyRuntimeReady = false;
        // The readiness result is written to a captured local because the scheduler call itself
        // returns no value.
        await _scheduler.InvokeOnUiAsync(async () =>
        {
            isLegacyRuntimeReady = await window.WaitForLegacyReadinessAsync(token);
        }, token);

        if (!isLegacyRuntimeReady)
        {
            _logger.Error("Legacy runtime readiness failed before lifecycle protocol command execution.");
            // Fails the whole run instead of running the command against a runtime that is not
            // ready.
            throw new InvalidOperationException("Legacy runtime readiness failed before protocol command execution.");
        }

        await _scheduler.InvokeOnUiAsync(async () =>
        {
            await window.RunCommandFromArgumentAsync(context.ProtocolUri);
        }, token);
    }
}
