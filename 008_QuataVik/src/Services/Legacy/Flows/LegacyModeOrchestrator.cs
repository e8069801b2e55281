/*
 * Handles application start in the startup mode read from the host. It logs the mode, prepares the
 * host for it, dispatches it, and logs a false dispatch result or any exception. The host calls
 * must run in order: the mode is set and the command context synced before visibility is applied
 * and the dispatcher runs.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;
using QuataVik.Services.Startup;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyModeOrchestrator : ILegacyModeOrchestrator
{
    private readonly ICommandModeDispatcher _modeDispatcher;
    private readonly IAuditSnapshotPublisher _auditSnapshotPublisher;

    public LegacyModeOrchestrator(ICommandModeDispatcher modeDispatcher, IAuditSnapshotPublisher auditSnapshotPublisher)
    {
        _modeDispatcher = modeDispatcher;
        _auditSnapshotPublisher = auditSnapshotPublisher;
    }

    public async Task ProcessApplicationStartAsync(ILegacyModeOrchestratorHost host, CancellationToken token)
    {
        ModeFlag startupMode = host.StartupMode;
        try
        {
            host.WriteStartupModeLog(startupMode);
            host.SetModeForExecution(startupMode);
            host.SyncCommandContextForModeExecution();
            host.ApplyModeStartVisibility();

            // The mode is passed as its int value, so the dispatcher selects the handler by
            // number.
            if (!await _modeDispatcher.DispatchAsync(host, (int)startupMode, token))
            {
                host.WriteModeDispatchFailure(startupMode);
            }
        }
        catch (System.Exception ex)
        {
            host.WriteModeDispatchException(ex);
        }
        finally
        {
            // This runs even after a failed or thrown dispatch, but skips mode 0 and
            // ModeFlag.Error.
            if (startupMode != 0 && startupMode != ModeFlag.Error)
            {
                _auditSnapshotPublisher.RequestPublish();
            }
        }
    }
}
