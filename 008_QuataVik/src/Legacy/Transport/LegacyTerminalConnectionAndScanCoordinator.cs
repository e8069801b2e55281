/*
 * Makes one connect attempt through delegates supplied in a context object and, when that attempt
 * fails and the context allows it, awaits a subnet scan before returning.
 */
using System.Net;
using System.Net.Sockets;

namespace QuataVik.Legacy.Transport;

/// <summary>
/// Runs a terminal connect attempt with an optional subnet scan fallback.
/// </summary>
internal sealed class LegacyTerminalConnectionAndScanCoordinator
{
    internal async Task<LegacyTerminalConnectionAndScanResult> TryConnectAsync(
        IPEndPoint remoteEndpoint,
        int resolvedPort,
        LegacyTerminalConnectionAndScanContext context)
    {
        // Both log callbacks run before the attempt; no exception from any delegate is caught
        // here.
        context.WriteConnectLogItem();
        context.LogConnectAttempt(remoteEndpoint);

        var connected = context.TryConnect(remoteEndpoint, context.ConnectionTimeoutMs, out var socket);
        // The scan's findings are not put into the result: Connected stays false, and Socket is
        // whatever the failed attempt left in its out value.
        if (!connected && context.ShouldScanSubnet())
        {
            await context.RunSubnetScanAsync(remoteEndpoint, resolvedPort);
        }

        return new LegacyTerminalConnectionAndScanResult
        {
            Connected = connected,
            Socket = socket,
        };
    }
}

internal sealed class LegacyTerminalConnectionAndScanResult
{
    internal required bool Connected { get; init; }
    internal Socket? Socket { get; init; }
}

internal sealed class LegacyTerminalConnectionAndScanContext
{
    internal required Action WriteConnectLogItem { get; init; }
    internal required Action<IPEndPoint> LogConnectAttempt { get; init; }
    internal required int ConnectionTimeoutMs { get; init; }
    internal required LegacyTerminalConnectAttempt TryConnect { get; init; }
    internal required Func<bool> ShouldScanSubnet { get; init; }
    internal required Func<IPEndPoint, int, Task> RunSubnetScanAsync { get; init; }
}
