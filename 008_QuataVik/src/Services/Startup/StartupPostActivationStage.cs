/*
 * Runs the legacy command runner for a protocol-URI activation once four checks pass. The URI must
 * be non-blank, must be a torterex URI to `StartupHelpers`, and must hold a runnable command; the
 * guard's `TryBegin` must also accept it. Each failed check returns without running anything, and
 * the two helper checks log a warning with the request source. Before the runner starts, the
 * activation context is told to skip its next init-URI consumption and its next startup-mode
 * execution.
 */
using NLog;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup;

internal sealed class StartupPostActivationStage : IStartupPostActivationStage
{
    private readonly ILegacyCommandRunner _legacyCommandRunner;
    private readonly IUpdateOrchestrator _updateOrchestrator;
    private readonly ICommandInvocationGuard _commandInvocationGuard;
    private readonly IActivationContext _activationContext;
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    public StartupPostActivationStage(
        ILegacyCommandRunner legacyCommandRunner,
        IUpdateOrchestrator updateOrchestrator,
        ICommandInvocationGuard commandInvocationGuard,
        IActivationContext activationContext)
    {
        _legacyCommandRunner = legacyCommandRunner;
        _updateOrchestrator = updateOrchestrator;
        _commandInvocationGuard = commandInvocationGuard;
        _activationContext = activationContext;
    }

    public async Task ExecuteAsync(StartupContext context, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(context.ProtocolUri))
        {
            return;
        }

        if (!StartupHelpers.IsTorterexUri(context.ProtocolUri))
        {
            _logger.Warn("Skipping LegacyCommandRunner for non-torterex protocol uri. source={Source}", context.Request.Source);
            return;
        }

        if (!StartupHelpers.HasRunnableCommand(context.ProtocolUri))
        {
            _logger.Warn("Skipping LegacyCommandRunner for incomplete protocol uri. source={Source}", context.Request.Source);
            return;
        }

        // A false result from the guard ends the stage silently, so the runner does not start and
        // `End` is not called.
        if (!_commandInvocationGuard.TryBegin(context.ProtocolUri, context.Request.Source))
        {
            return;
        }

        try
        {
            _activationContext.SuppressNextInitUriConsumption();
            _activationContext.SuppressNextStartupModeExecution();
            await _legacyCommandRunner.RunAsync(context, token);
            _logger.Debug("Skipping post-command update check for protocol command; handled by legacy exit flow.");
        }
        finally
        {
            // Runs even when the runner throws or is cancelled, so every accepted `TryBegin` is
            // paired with one `End`.
            _commandInvocationGuard.End();
        }
    }
}
