/*
 * Connects, sends, receives and closes fiscal terminal sockets through the socket runner and
 * transport adapter, logging each sent or received buffer by its length and hex form. ScanSubnet
 * drives the shared subnet scanner with a 500 ms connect timeout and a 250 ms reachability check.
 * Each probe it makes goes through TryConnectToEndpoint, so a host found by a probe gets the same
 * keep-alive and log as a normal connect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalTerminalTransportOrchestrator
{
    private readonly LegacySocketTransportAdapter _socketTransport;
    private readonly LegacySocketTransportRunner _socketRunner;
    private readonly FastLog _logger;

    internal LegacyFiskalTerminalTransportOrchestrator(
        LegacySocketTransportAdapter socketTransport,
        LegacySocketTransportRunner socketRunner,
        FastLog logger)
    {
        _socketTransport = socketTransport;
        _socketRunner = socketRunner;
        _logger = logger;
    }

    internal bool TryConnectToEndpoint(IPEndPoint remoteEp, int timeoutMs, out Socket? socket, out string? socketError)
    {
        var connectResult = _socketRunner.TryConnect(_socketTransport, remoteEp, timeoutMs, out socket, out socketError);
        // Keep-alive and the connected log need both a true result and a socket; the runner's
        // result is returned unchanged either way.
        if (connectResult && socket != null)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            _logger.Info("stage=fiskal_transport_connect code=CONNECTED endpoint={Endpoint}", socket.RemoteEndPoint);
        }

        return connectResult;
    }

    internal List<IPAddress> ScanSubnet(
        IPAddress baseIp,
        int port,
        Action<int> reportProgress,
        Action<IPAddress> reportHit)
    {
        // The 500 passed here is the probe connect timeout in milliseconds, separate from the 250
        // ms reachability timeout.
        return LegacySubnetScanner.ScanSubnet(
            _socketTransport,
            baseIp,
            port,
            500,
            reportProgress,
            reportHit,
            IsHostReachable,
            (endpoint, timeoutMs) => TryConnectToEndpoint(endpoint, timeoutMs, out var s, out var _) ? s! : null!);
    }

    internal bool IsHostReachable(IPAddress address)
    {
        return _socketTransport.IsHostReachable(address, 250);
    }

    internal bool TryReceive(Socket client, int timeoutMs, FiskalResponse responseData)
    {
        // A true runner result with a null buffer counts as no data, and responseData is left
        // untouched.
        if (_socketRunner.TryReceive(client, timeoutMs, out var buffer) && buffer != null)
        {
            responseData.SetBuffer(buffer, buffer.Length);
            _logger.Info("stage=fiskal_transport_receive code=BUFFER_CHUNK value={Chunk}", FiskalProFunc.FormatLenHex(buffer));
            return true;
        }
        return false;
    }

    internal bool TrySend(Socket socket, byte[] data, int timeoutMs)
    {
        // The buffer is logged before sending, so it appears in the log even when the send fails.
        _logger.Info("stage=fiskal_transport_send code=BUFFER_CHUNK value={Chunk}", FiskalProFunc.FormatLenHex(data));
        // The runner's error output is dropped; callers see only the success flag.
        return _socketRunner.TrySend(socket, data, timeoutMs, out _);
    }

    internal void Close(Socket socket)
    {
        _socketRunner.TryClose(socket);
    }
}
