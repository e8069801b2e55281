/*
 * Sits between payment code and the socket helpers: it connects with keep-alive, scans a subnet,
 * sends, receives, probes and closes sockets. It also runs the session receive loop. Received
 * bytes are copied into the shared ResponseData. The loop keeps going for as long as the run
 * context's PaymentProcess flag stays true.
 */
using System.Net;
using System.Net.Sockets;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalTransportOrchestrator
{
    private readonly Transport.LegacySocketTransportAdapter _socketTransport;
    private readonly Transport.LegacySocketTransportRunner _socketRunner;
    private readonly Services.Logging.FastLog _logger;

    internal LegacyPaymentTerminalTransportOrchestrator(
        Transport.LegacySocketTransportAdapter socketTransport,
        Transport.LegacySocketTransportRunner socketRunner,
        Services.Logging.FastLog logger)
    {
        _socketTransport = socketTransport;
        _socketRunner = socketRunner;
        _logger = logger;
    }

    /// <summary>
    /// Keep-alive is set and the connection is logged only when the runner reports success and also
    /// returns a socket. The return value is the runner's result unchanged.
    /// </summary>
    internal bool TryConnectToEndpoint(IPEndPoint remoteEp, int timeoutMs, out Socket? socket, out string socketError)
    {
        var connected = _socketRunner.TryConnect(_socketTransport, remoteEp, timeoutMs, out socket, out socketError);
        if (connected && socket != null)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            _logger.Info("stage=payment_transport_connect code=CONNECTED endpoint={Endpoint}", socket.RemoteEndPoint);
        }

        return connected;
    }

    /// <summary>
    /// The scanner is handed this class's own reachability check and a connect callback, so both
    /// use the same keep-alive connect path. That callback returns null on a failed connect, and
    /// otherwise whatever socket came back.
    /// </summary>
    internal List<IPAddress> ScanSubnet(IPAddress baseIp, int port, Action<int> reportProgress, Action<IPAddress> reportHit)
    {
        return Transport.LegacySubnetScanner.ScanSubnet(
            _socketTransport,
            baseIp,
            port,
            scanTimeoutMs: Define.PaymentTerminalSubnetScanTimeout,
            reportProgress,
            reportHit,
            IsHostReachable,
            (endpoint, timeoutMs) =>
            {
                if (!TryConnectToEndpoint(endpoint, timeoutMs, out var socket, out _))
                {
                    return null;
                }

                return socket;
            });
    }

    internal bool IsHostReachable(IPAddress address)
    {
        return _socketTransport.IsHostReachable(address, pingTimeoutMs: Define.PaymentTerminalSubnetPingTimeout);
    }

    /// <summary>
    /// On failure, or when no data comes back, responseData is left untouched and false is
    /// returned.
    /// </summary>
    internal bool TryReceive(Socket? client, int timeoutMs, ResponseData responseData)
    {
        if (_socketRunner.TryReceive(client, timeoutMs, out var receivedData) && receivedData != null)
        {
            responseData.SetBuffer(receivedData, receivedData.Length);
            return true;
        }

        return false;
    }

    internal bool TrySend(Socket? socket, byte[]? data, int timeoutMs, out int bytesSent)
    {
        return _socketRunner.TrySend(socket, data, timeoutMs, out bytesSent);
    }

    internal bool TryProbeReceive(Socket? socket, int timeoutMs, ResponseData responseData)
    {
        if (_socketRunner.TryProbeReceive(socket, timeoutMs, out var receivedData) && receivedData != null)
        {
            responseData.SetBuffer(receivedData, receivedData.Length);
            return true;
        }

        return false;
    }

    internal void Close(Socket? socket)
    {
        _socketRunner.TryClose(socket);
    }

    /// <summary>
    /// The loop exits only when a callback clears runContext.PaymentProcess. Receive timeouts just
    /// call the timeout handler and loop again.
    /// </summary>
    internal async Task RunPacketLoopAsync(
        LegacyPaymentRunContext runContext,
        Func<string, int, Task> handleChunkAsync,
        Func<Task> handleReceiveTimeoutAsync)
    {
        while (runContext.PaymentProcess)
        {
            // Cleared each pass so text from the previous receive cannot be handed to the chunk
            // handler again.
            runContext.ResponseData.SetBuffer([], 0);

            if (TryReceive(runContext.Socket, Define.PaymentTerminalRecvTimeout, runContext.ResponseData))
            {
                // Each index from 0 to GetLength() - 1 is handed to the handler along with its
                // GetString text.
                for (var packetIndex = 0; packetIndex < runContext.ResponseData.GetLength(); packetIndex++)
                {
                    var packetDataText = runContext.ResponseData.GetString(packetIndex);
                    await handleChunkAsync(packetDataText, packetIndex);

                    // Checked after each chunk so a packet that ends the run stops the remaining
                    // chunks at once, without the delay.
                    if (!runContext.PaymentProcess)
                    {
                        break;
                    }

                    // Waits 100 ms between chunks from one receive.
                    await Task.Delay(TimeSpan.FromMilliseconds(100));
                }
            }
            else
            {
                await handleReceiveTimeoutAsync();
            }
        }
    }
}
