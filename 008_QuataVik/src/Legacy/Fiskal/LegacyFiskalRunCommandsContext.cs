/*
 * Carries the callbacks and the timeout a command run uses. These run from loading request data
 * and resolving the terminal endpoint, through connecting, an optional subnet scan and recording
 * the connection state with its socket. They end either in running the connected session or in
 * handling a failed connection, followed by an exit. Its first four members match those of the
 * session preparation context.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using QuataVik.Legacy.Transport;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalRunCommandsContext
{
    internal required Func<PosProcessInfo, GetRequestDataResponse, Task<bool>> LoadRequestDataAsync { get; init; }
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required TryResolveTerminalEndpointDelegate<PosProcessInfo> TryResolveRemoteEndpoint { get; init; }
    internal required Func<Task> ExitAsync { get; init; }
    internal required Action WriteConnectLogItem { get; init; }
    internal required Action<IPEndPoint> LogConnectAttempt { get; init; }
    internal required int ConnectionTimeoutMs { get; init; }
    internal required LegacyTerminalConnectAttempt TryConnect { get; init; }
    internal required Func<bool> ShouldScanSubnet { get; init; }
    internal required Func<IPEndPoint, int, Task> RunSubnetScanAsync { get; init; }
    internal required Action<bool, Socket> SetConnectionState { get; init; }
    internal required Func<PosProcessInfo, UpdatePosRequest, UpdatePosResponse, Task> HandleConnectionFailureAsync { get; init; }
    internal required Func<PosProcessInfo, GetRequestDataResponse, UpdatePosRequest, UpdatePosResponse, Task> RunConnectedSessionAsync { get; init; }
    internal required Func<Task> ExitAfterSessionAsync { get; init; }
}
