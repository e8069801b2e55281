/*
 * Fixes the scan range to hosts 1 through 254 on the base address's last octet, binds the scan
 * timeout into the connect probe and leaves the traversal to the adapter's ScanSubnet.
 */
using System.Net;
using System.Net.Sockets;

namespace QuataVik.Legacy.Transport;

/// <summary>
/// Coordinates legacy subnet scan traversal with transport callbacks.
/// </summary>
internal static class LegacySubnetScanner
{
    internal static List<IPAddress> ScanSubnet(
        LegacySocketTransportAdapter transport,
        IPAddress baseIp,
        int port,
        int scanTimeoutMs,
        Action<int>? reportProgress,
        Action<IPAddress>? reportHit,
        Func<IPAddress, bool> isHostReachable,
        Func<IPEndPoint, int, Socket?> tryOpenSocket)
    {
        // The timeout is bound once here, so every probe gets the same value.
        return transport.ScanSubnet(
            baseIp,
            port,
            1,
            254,
            reportProgress,
            reportHit,
            isHostReachable,
            endpoint => tryOpenSocket(endpoint, scanTimeoutMs));
    }
}
