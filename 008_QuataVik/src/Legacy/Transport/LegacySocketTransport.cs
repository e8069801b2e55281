using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using QuataVik.Services.Logging;
using QuataVik.Services.UI;

namespace QuataVik.Legacy.Transport
{
    /// <summary>
    /// Centralizes fallback logging/failure reporting for terminal connection attempts
    /// that do not map to a more specific protocol handler.
    /// </summary>
    internal sealed class LegacyTerminalConnectionFailureHandler
    {
        /// <summary>
        /// The backend notification is always attempted before any exit callback, and its failure
        /// is logged but never stops the exit. In terminal mode only exitTerminalAsync runs;
        /// otherwise exitNonTerminalAsync runs if supplied, and nothing runs when it is null.
        /// </summary>
        internal async Task HandleAsync(Func<Task<bool>> sendTimeoutUpdateAsync, bool isTerminalMode, Func<Task> exitTerminalAsync, Func<Task>? exitNonTerminalAsync)
        {
            bool sent = await sendTimeoutUpdateAsync();
            logger.Info("stage=terminal_connect_failure code={Code} isTerminalMode={IsTerminalMode}",
                sent ? "BACKEND_NOTIFIED" : "BACKEND_NOTIFY_FAILED",
                isTerminalMode);

            if (isTerminalMode)
            {
                await exitTerminalAsync();
                return;
            }

            if (exitNonTerminalAsync is not null)
            {
                await exitNonTerminalAsync();
            }
        }

        private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    }

    /// <summary>
    /// Keeps request-result/update transport coordination out of the orchestration layer
    /// while preserving the existing retry and timeout semantics.
    /// </summary>
    internal sealed class LegacyTerminalRequestUpdateRunner
    {
        /// <summary>
        /// The result of sendUpdateAsync is ignored here; the timeout flag is read only after the
        /// send completes, so the accessor sees any state the send changed. A null flag counts as
        /// not timed out.
        /// </summary>
        internal async Task<bool> IsTimedOutAsync(Func<Task<bool>> sendUpdateAsync, Func<bool?> timeoutAccessor)
        {
            await sendUpdateAsync();
            return timeoutAccessor() ?? false;
        }

        /// <summary>
        /// Makes one initial attempt plus at most retryCount retries, so retryCount 2 means up to 3
        /// sends. A zero or negative retryCount gives a single send, and onRetry fires once before
        /// each retry, never before the first send.
        /// </summary>
        internal async Task<bool> TrySendWithRetriesAsync(Func<Task<bool>> sendUpdateAsync, int retryCount, TimeSpan retryDelay, Action onRetry)
        {
            bool sent = await sendUpdateAsync();
            for (int index = 0; index < retryCount && !sent; index++)
            {
                onRetry();
                // A zero or negative delay retries immediately instead of passing a negative span
                // to Task.Delay.
                if (retryDelay > TimeSpan.Zero)
                {
                    await Task.Delay(retryDelay);
                }

                sent = await sendUpdateAsync();
            }

            return sent;
        }
    }

    /// <summary>
    /// Parses terminal endpoint values without depending on orchestration-owned Designer state.
    /// </summary>
    internal static class LegacyTerminalEndpointResolver
    {
        /// <summary>
        /// Returns false for an unparsable or null address, or for a missing, zero or negative
        /// port; the out values are then null and 0. Ports above 65535 are not rejected here, so
        /// IPEndPoint will throw on them.
        /// </summary>
        internal static bool TryResolve(string? ipAddress, int? portValue, out IPEndPoint? remoteEp, out int port)
        {
            remoteEp = null;
            port = 0;

            if (!IPAddress.TryParse(ipAddress, out IPAddress? ipAddressValue) || portValue is null or <= 0)
            {
                return false;
            }

            port = portValue.Value;
            remoteEp = new IPEndPoint(ipAddressValue, port);
            return true;
        }
    }

    /// <summary>
    /// Owns the per-session connect/fail/scan sequencing after one terminal or
    /// cash-register execution thread has already been classified.
    /// </summary>
    internal sealed class LegacyTerminalSessionRuntimeCoordinator
    {
        private readonly LegacyTerminalConnectionAndScanCoordinator _connectionAndScanCoordinator;

        internal LegacyTerminalSessionRuntimeCoordinator(LegacyTerminalConnectionAndScanCoordinator connectionAndScanCoordinator)
        {
            _connectionAndScanCoordinator = connectionAndScanCoordinator;
        }

        /// <summary>
        /// Flattens the bundled context into its two parts and then runs the same sequence.
        /// </summary>
        internal async Task RunAsync(IPEndPoint remoteEndpoint, int resolvedPort, LegacyTerminalSessionRuntimeContext context)
        {
            await RunAsync(remoteEndpoint, resolvedPort, context.ConnectionPolicy, context.Execution);
        }

        internal async Task RunAsync(
            IPEndPoint remoteEndpoint,
            int resolvedPort,
            LegacyTerminalConnectionPolicyContext connectionPolicy,
            LegacyTerminalSessionExecutionContext execution)
        {
            LegacyTerminalConnectionAndScanResult connectionResult = await _connectionAndScanCoordinator.TryConnectAsync(
                remoteEndpoint,
                resolvedPort,
                new LegacyTerminalConnectionAndScanContext
                {
                    WriteConnectLogItem = connectionPolicy.WriteConnectLogItem,
                    LogConnectAttempt = connectionPolicy.LogConnectAttempt,
                    ConnectionTimeoutMs = connectionPolicy.ConnectionTimeoutMs,
                    TryConnect = connectionPolicy.TryConnect,
                    ShouldScanSubnet = connectionPolicy.ShouldScanSubnet,
                    RunSubnetScanAsync = connectionPolicy.RunSubnetScanAsync
                });

            // Connection state is recorded before either branch, so failure handling and the
            // connected session both see the socket, which is null when connecting failed.
            execution.SetConnectionState(connectionResult.Connected, connectionResult.Socket);
            if (!connectionResult.Connected)
            {
                await execution.HandleConnectionFailureAsync();
                return;
            }

            // The exit hook runs only after a successful session, while a failed connection leaves
            // through HandleConnectionFailureAsync alone.
            await execution.RunConnectedSessionAsync();
            await execution.ExitAfterSessionAsync();
        }
    }

    /// <summary>
    /// Carries the full per-session policy and execution bundle into the
    /// transport-owned runtime coordinator without exposing the wrapper internals.
    /// </summary>
    internal sealed class LegacyTerminalSessionRuntimeContext
    {
        internal required LegacyTerminalConnectionPolicyContext ConnectionPolicy { get; init; }
        internal required LegacyTerminalSessionExecutionContext Execution { get; init; }
    }

    /// <summary>
    /// Groups the connection and subnet-scan policy hooks used before a specific
    /// terminal or cash-register execution thread is allowed to continue.
    /// </summary>
    internal sealed class LegacyTerminalConnectionPolicyContext
    {
        internal required Action WriteConnectLogItem { get; init; }
        internal required Action<IPEndPoint> LogConnectAttempt { get; init; }
        internal required int ConnectionTimeoutMs { get; init; }
        internal required LegacyTerminalConnectAttempt TryConnect { get; init; }
        internal required Func<bool> ShouldScanSubnet { get; init; }
        internal required Func<IPEndPoint, int, Task> RunSubnetScanAsync { get; init; }
    }

    /// <summary>
    /// Groups the per-session connection/log/timeout hooks so the transport layer
    /// can run the common execution thread without knowing orchestration internals.
    /// </summary>
    internal sealed class LegacyTerminalSessionExecutionContext
    {
        internal required Action<bool, Socket?> SetConnectionState { get; init; }
        internal required Func<Task> HandleConnectionFailureAsync { get; init; }
        internal required Func<Task> RunConnectedSessionAsync { get; init; }
        internal required Func<Task> ExitAfterSessionAsync { get; init; }
    }

    /// <summary>
    /// Owns the visible scan/log presentation around a transport-triggered subnet
    /// search while still delegating the actual scan algorithm back to orchestration.
    /// </summary>
    internal sealed class LegacyTerminalSubnetScanCoordinator
    {
        /// <summary>
        /// The order matters: failure logging and UI setup happen before the scan starts, and the
        /// finished line and progress end come only after the scan returns. If the scan throws,
        /// EndHeaderProgress is skipped.
        /// </summary>
        internal async Task RunAsync(IPEndPoint remoteEndpoint, int resolvedPort, LegacyTerminalSubnetScanContext context)
        {
            context.LogConnectFailure(remoteEndpoint);
            context.ShowScanStartUi();
            context.BeginHeaderProgress(context.ScanStartedMessage);
            await context.AppendUiLogLineAsync(context.BuildConnectFailMessage(remoteEndpoint), LogItemSeverity.Error);
            await context.AppendUiLogLineAsync(context.ScanStartedMessage, LogItemSeverity.Neutral);
            // The synchronous scan runs on the thread pool so the awaiting caller is not blocked.
            // The scan's returned list is discarded, and hits are handled only through the
            // callback.
            await Task.Run(() => context.ScanSubnet(remoteEndpoint.Address, resolvedPort, context.ReportHeaderProgress, foundIp =>
            {
                context.LogScanHit(foundIp, resolvedPort);
                context.ShowScanWarningUi();
                // Each hit's log line is started without being awaited, so hit lines may still be
                // pending when the finished line is appended.
                _ = context.AppendUiLogLineAsync(context.BuildScanHitMessage(foundIp, resolvedPort), LogItemSeverity.Neutral);
            }));
            await context.AppendUiLogLineAsync(context.ScanFinishedMessage, LogItemSeverity.End);
            context.EndHeaderProgress();
        }
    }

    /// <summary>
    /// Groups the reusable logging, UI, progress, and scan hooks required by the
    /// terminal subnet search flow so the transport layer can stay result-oriented.
    /// </summary>
    internal sealed class LegacyTerminalSubnetScanContext
    {
        internal required Action<IPEndPoint> LogConnectFailure { get; init; }
        internal required Action<IPAddress, int> LogScanHit { get; init; }
        internal required Action ShowScanStartUi { get; init; }
        internal required Action ShowScanWarningUi { get; init; }
        internal required Action<string> BeginHeaderProgress { get; init; }
        internal required Action EndHeaderProgress { get; init; }
        internal required Func<string, LogItemSeverity, Task> AppendUiLogLineAsync { get; init; }
        internal required Func<IPEndPoint, string> BuildConnectFailMessage { get; init; }
        internal required Func<IPAddress, int, string> BuildScanHitMessage { get; init; }
        internal required string ScanStartedMessage { get; init; }
        internal required string ScanFinishedMessage { get; init; }
        internal required Func<IPAddress, int, Action<int>, Action<IPAddress>, List<IPAddress>> ScanSubnet { get; init; }
        internal required Action<int> ReportHeaderProgress { get; init; }
    }

    /// <summary>
    /// Provides a transport-facing subnet-scan entrypoint so orchestration only needs
    /// to supply its existing scan algorithm and UI/log hooks.
    /// </summary>
    internal sealed class LegacyTerminalSubnetScanRunner
    {
        private readonly LegacyTerminalSubnetScanCoordinator _subnetScanCoordinator;

        internal LegacyTerminalSubnetScanRunner(LegacyTerminalSubnetScanCoordinator subnetScanCoordinator)
        {
            _subnetScanCoordinator = subnetScanCoordinator;
        }

        /// <summary>
        /// Fills in the message builders and texts from resources, so callers supply only the hooks
        /// that depend on the live session.
        /// </summary>
        internal async Task RunAsync(IPEndPoint remoteEndpoint, int resolvedPort, LegacyTerminalSubnetScanRunnerContext context)
        {
            await _subnetScanCoordinator.RunAsync(remoteEndpoint, resolvedPort, new LegacyTerminalSubnetScanContext
            {
                LogConnectFailure = context.LogConnectFailure,
                LogScanHit = context.LogScanHit,
                ShowScanStartUi = context.ShowScanStartUi,
                ShowScanWarningUi = context.ShowScanWarningUi,
                BeginHeaderProgress = context.BeginHeaderProgress,
                EndHeaderProgress = context.EndHeaderProgress,
                AppendUiLogLineAsync = context.AppendUiLogLineAsync,
                BuildConnectFailMessage = endpoint => string.Format(Properties.Resources.SUBNET_SCAN_REASON_CONNECT_FAIL, endpoint),
                BuildScanHitMessage = (foundIp, port) => string.Format(Properties.Resources.SUBNET_SCAN_HIT, $"{foundIp}:{port}"),
                ScanStartedMessage = Properties.Resources.SUBNET_SCAN_STARTED,
                ScanFinishedMessage = Properties.Resources.SUBNET_SCAN_FINISHED,
                ScanSubnet = context.ScanSubnet,
                ReportHeaderProgress = context.ReportHeaderProgress
            });
        }
    }

    /// <summary>
    /// Carries only the orchestration-owned callbacks that cannot be derived from
    /// static resources or transport-local socket handling.
    /// </summary>
    internal sealed class LegacyTerminalSubnetScanRunnerContext
    {
        internal required Action<IPEndPoint> LogConnectFailure { get; init; }
        internal required Action<IPAddress, int> LogScanHit { get; init; }
        internal required Action ShowScanStartUi { get; init; }
        internal required Action ShowScanWarningUi { get; init; }
        internal required Action<string> BeginHeaderProgress { get; init; }
        internal required Action EndHeaderProgress { get; init; }
        internal required Func<string, LogItemSeverity, Task> AppendUiLogLineAsync { get; init; }
        internal required Func<IPAddress, int, Action<int>, Action<IPAddress>, List<IPAddress>> ScanSubnet { get; init; }
        internal required Action<int> ReportHeaderProgress { get; init; }
    }

    /// <summary>
    /// Builds the default transport-side adapter/runner/coordinators once so
    /// orchestration can stay focused on configuration instead of object wiring.
    /// </summary>
    internal static class LegacyTerminalTransportDefaultsFactory
    {
        /// <summary>
        /// The session runtime coordinator and subnet runner are built on the same coordinator
        /// instances stored in the result, including any passed in, so the graph shares one
        /// connection and one scan coordinator.
        /// </summary>
        internal static LegacyTerminalTransportDefaults Create(
            LegacyTerminalConnectionAndScanCoordinator? connectionAndScanCoordinator = null,
            LegacyTerminalSubnetScanCoordinator? subnetScanCoordinator = null)
        {
            LegacyTerminalConnectionAndScanCoordinator connectionCoordinator = connectionAndScanCoordinator
                ?? new LegacyTerminalConnectionAndScanCoordinator();
            LegacyTerminalSubnetScanCoordinator scanCoordinator = subnetScanCoordinator
                ?? new LegacyTerminalSubnetScanCoordinator();
            return new LegacyTerminalTransportDefaults
            {
                SocketTransportAdapter = new LegacySocketTransportAdapter(),
                SocketTransportRunner = new LegacySocketTransportRunner(),
                ConnectionAndScanCoordinator = connectionCoordinator,
                SessionRuntimeCoordinator = new LegacyTerminalSessionRuntimeCoordinator(connectionCoordinator),
                SubnetScanCoordinator = scanCoordinator,
                SubnetScanRunner = new LegacyTerminalSubnetScanRunner(scanCoordinator)
            };
        }
    }

    /// <summary>
    /// Carries the transport-side object graph back to orchestration after the
    /// default wiring has been created in one place.
    /// </summary>
    internal sealed class LegacyTerminalTransportDefaults
    {
        internal required LegacySocketTransportAdapter SocketTransportAdapter { get; init; }
        internal required LegacySocketTransportRunner SocketTransportRunner { get; init; }
        internal required LegacyTerminalConnectionAndScanCoordinator ConnectionAndScanCoordinator { get; init; }
        internal required LegacyTerminalSessionRuntimeCoordinator SessionRuntimeCoordinator { get; init; }
        internal required LegacyTerminalSubnetScanCoordinator SubnetScanCoordinator { get; init; }
        internal required LegacyTerminalSubnetScanRunner SubnetScanRunner { get; init; }
    }

    /// <summary>
    /// Decides when the payment-terminal subnet search should run so orchestration
    /// keeps only the command-building and scan side effects it still owns.
    /// </summary>
    internal static class LegacyTerminalExecutionContext
    {
        internal static bool ShouldScanPaymentSubnet(ModeFlag currentMode, string commandType)
        {
            return ShouldScanSubnet(currentMode, commandType, ModeFlag.Terminal, ModeFlag.ProcessPayment);
        }

        /// <summary>
        /// Both conditions must hold: the mode is one of allowedModes, and the command is TEST in
        /// any case. An empty allowedModes always gives false.
        /// </summary>
        internal static bool ShouldScanSubnet(ModeFlag currentMode, string commandType, params ModeFlag[] allowedModes)
        {
            return IsAllowedMode(currentMode, allowedModes) && IsTerminalTestCommand(commandType);
        }

        private static bool IsAllowedMode(ModeFlag currentMode, params ModeFlag[] allowedModes)
        {
            for (int index = 0; index < allowedModes.Length; index++)
            {
                if (currentMode == allowedModes[index])
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsTerminalTestCommand(string commandType)
        {
            return string.Equals(commandType, "TEST", StringComparison.OrdinalIgnoreCase);
        }
    }
}
