/*
 * Runs one fiscal terminal process in two stages. Session preparation loads the request data and
 * resolves the terminal endpoint. The terminal session runtime then connects and runs the session,
 * using callbacks taken from the run context. Any exception from either stage is caught here,
 * logged, and marked with an Error status. The context may then trigger an exit.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalRunProcessCoordinator
{
    private readonly LegacyFiskalPosSessionPreparationCoordinator _sessionPreparationCoordinator;
    private readonly LegacyTerminalSessionRuntimeCoordinator _terminalSessionRuntimeCoordinator;
    private readonly FastLog _logger;

    internal LegacyFiskalRunProcessCoordinator(
        LegacyFiskalPosSessionPreparationCoordinator sessionPreparationCoordinator,
        LegacyTerminalSessionRuntimeCoordinator terminalSessionRuntimeCoordinator,
        FastLog logger)
    {
        _sessionPreparationCoordinator = sessionPreparationCoordinator;
        _terminalSessionRuntimeCoordinator = terminalSessionRuntimeCoordinator;
        _logger = logger;
    }

    /// <summary>
    /// True means no exception escaped, not that a session ran; the early returns in
    /// RunCommandsAsync also yield true.
    /// </summary>
    internal async Task<bool> ProcessAsync(
        PosProcessInfo posProcessInfo,
        LegacyFiskalRunProcessContext context)
    {
        try
        {
            await RunCommandsAsync(posProcessInfo, context.Commands);
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "stage=fiskal_run_process code=RUN_PROCESS_FAIL");
            context.WriteLogItemStatus(LogFlag.Error);
            // When the context says not to exit, the caller just receives false and decides what
            // follows.
            if (context.ShouldExitAfterRunFailure())
            {
                await context.ExitAfterRunFailureAsync();
            }
        }
        return false;
    }

    private async Task RunCommandsAsync(
        PosProcessInfo posProcessInfo,
        LegacyFiskalRunCommandsContext context)
    {
        // The preparation coordinator receives only the loading, status, endpoint and exit
        // callbacks from the command context.
        var sessionPreparation = await _sessionPreparationCoordinator.TryPrepareAsync(
            posProcessInfo,
            new LegacyFiskalPosSessionPreparationContext
            {
                LoadRequestDataAsync = context.LoadRequestDataAsync,
                WriteLogItemStatus = context.WriteLogItemStatus,
                TryResolveRemoteEndpoint = context.TryResolveRemoteEndpoint,
                ExitAsync = context.ExitAsync
            });
        // A failed preparation returns here with no logging or exit of its own in this method.
        if (!sessionPreparation.Success)
        {
            return;
        }

        var remoteEp = sessionPreparation.RemoteEndpoint;
        // A successful preparation with a null endpoint is still treated as an error: Error
        // status, a log line, and exit.
        if (remoteEp == null)
        {
            context.WriteLogItemStatus(LogFlag.Error);
            _logger.Error("posConnect: remote endpoint resolution returned null");
            await context.ExitAsync();
            return;
        }

        // Both lambdas capture posProcessInfo and the same prepared update request and response,
        // so the failure handler and the connected session report through shared objects.
        await _terminalSessionRuntimeCoordinator.RunAsync(
            remoteEp,
            sessionPreparation.ResolvedPort,
            new LegacyTerminalConnectionPolicyContext
            {
                WriteConnectLogItem = context.WriteConnectLogItem,
                LogConnectAttempt = context.LogConnectAttempt,
                ConnectionTimeoutMs = context.ConnectionTimeoutMs,
                TryConnect = context.TryConnect,
                ShouldScanSubnet = context.ShouldScanSubnet,
                RunSubnetScanAsync = context.RunSubnetScanAsync
            },
            new LegacyTerminalSessionExecutionContext
            {
                SetConnectionState = context.SetConnectionState,
                HandleConnectionFailureAsync = () => context.HandleConnectionFailureAsync(
                    posProcessInfo,
                    sessionPreparation.UpdateRequest,
                    sessionPreparation.UpdateResponse),
                RunConnectedSessionAsync = () => context.RunConnectedSessionAsync(
                    posProcessInfo,
                    sessionPreparation.Response,
                    sessionPreparation.UpdateRequest,
                    sessionPreparation.UpdateResponse),
                ExitAfterSessionAsync = context.ExitAfterSessionAsync
            });
    }
}
