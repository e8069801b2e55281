/*
 * Wraps TCP sockets for talking to terminals. The adapter opens a connection with BeginConnect and
 * waits on a ManualResetEvent for at most a timeout; it also pings hosts and walks the last octet
 * of an IPv4 subnet for hosts that accept a connection on a port. The runner turns the Begin/End
 * calls for connect, send and receive into blocking Try methods. Each callback goes through
 * CompleteSocketCallback, which records a socket or disposal exception and always signals the
 * event, so the waiting thread wakes on failure as well as success. Errors come back as compact
 * key=value strings with messages cut to 96 characters.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace QuataVik.Legacy.Transport;

/// <summary>
/// Receive state for legacy terminal snapshot sockets.
/// </summary>
internal sealed class LegacySocketStateObject
{
    /// <summary>
    /// One receive reads at most this many bytes; TryReceive and TryProbeReceive return only that
    /// first chunk, so a longer reply needs further calls.
    /// </summary>
    internal const int BufferSize = 6000;

    internal Socket? Socket { get; set; }
    internal byte[] Buffer { get; } = new byte[BufferSize];
    internal StringBuilder Builder { get; } = new StringBuilder();
}

/// <summary>
/// Replaceable transport adapter for legacy terminal snapshot sockets.
/// </summary>
internal sealed class LegacySocketTransportAdapter
{
    /// <summary>
    /// Each connect attempt takes a fresh socket from this factory; the public constructor supplies
    /// an IPv4 TCP socket.
    /// </summary>
    private readonly Func<Socket> _socketFactory;

    public LegacySocketTransportAdapter()
        : this(() => new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
    {
    }

    /// <summary>
    /// A null factory is stored as is; the first connect then throws inside TryConnectToEndpoint
    /// and is reported through its generic catch as false.
    /// </summary>
    internal LegacySocketTransportAdapter(Func<Socket> socketFactory)
    {
        _socketFactory = socketFactory;
    }

    /// <summary>
    /// Opens a socket to the provided endpoint using asynchronous begin-connect.
    /// </summary>
    public bool TryConnectToEndpoint(
        IPEndPoint remoteEndPoint,
        int timeoutMs,
        ManualResetEvent connectDone,
        AsyncCallback connectCallback,
        out Socket? socket,
        out string socketError)
    {
        socket = null;
        socketError = string.Empty;

        Socket? candidateSocket = null;
        try
        {
            candidateSocket = _socketFactory();
            candidateSocket.NoDelay = true;
            // The same timeout also becomes the socket's receive and send timeouts for later
            // synchronous calls.
            candidateSocket.ReceiveTimeout = timeoutMs;
            candidateSocket.SendTimeout = timeoutMs;

            // Reset clears any signal left from an earlier use of the same event, which would
            // otherwise make WaitOne return at once.
            connectDone.Reset();
            candidateSocket.BeginConnect(remoteEndPoint, connectCallback, candidateSocket);

            // On timeout the candidate socket is closed and no socket is handed out; with a 3000
            // ms timeout the error reads phase=connect_wait kind=timeout timeoutMs=3000.
            if (!connectDone.WaitOne(timeoutMs))
            {
                try { candidateSocket.Close(); } catch { }
                socketError = $"phase=connect_wait kind=timeout timeoutMs={timeoutMs}";
                return false;
            }

            // The callback signals the event even when EndConnect fails, so the signal alone does
            // not prove a connection; Connected decides.
            if (!candidateSocket.Connected)
            {
                try { candidateSocket.Close(); } catch { }
                socketError = "phase=connect_wait kind=not_connected";
                return false;
            }

            socket = candidateSocket;
            return true;
        }
        catch (SocketException ex)
        {
            try { candidateSocket?.Close(); } catch { }
            socketError = BuildCompactSocketError("connect_begin", ex, timeoutMs);
            return false;
        }
        catch (Exception ex)
        {
            try { candidateSocket?.Close(); } catch { }
            socketError = BuildCompactSocketError("connect_begin", ex, timeoutMs);
            return false;
        }
    }

    /// <summary>
    /// Performs a lightweight remote reachability probe used by legacy scanner flow.
    /// </summary>
    public bool IsHostReachable(IPAddress address, int pingTimeoutMs)
    {
        // Any exception from Ping counts as not reachable, as do a null reply and any status other
        // than Success.
        try
        {
            using var ping = new Ping();
            var reply = ping.Send(address, pingTimeoutMs);
            return reply?.Status == IPStatus.Success;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Scans the local subnet and returns reachable hosts that answer at the requested port.
    /// </summary>
    public List<IPAddress> ScanSubnet(
        IPAddress baseIp,
        int port,
        int startHost,
        int endHost,
        Action<int>? reportProgress,
        Action<IPAddress>? reportHit,
        Func<IPAddress, bool> isHostReachable,
        Func<IPEndPoint, Socket?> connectProbe)
    {
        var results = new List<IPAddress>();
        var basePrefix = baseIp.GetAddressBytes();
        // Only 4-byte IPv4 addresses are scanned; any other address family returns an empty list.
        if (basePrefix.Length != 4)
        {
            return results;
        }

        // Math.Max keeps the divisor at least 1 when endHost is below startHost, and in that case
        // the loop never runs. With hosts 1 to 254, totalHosts is 254, and host 127 reports 127 *
        // 100 / 254 = 50 percent.
        var totalHosts = Math.Max(1, endHost - startHost + 1);
        var scannedHosts = 0;

        for (var host = startHost; host <= endHost; host++)
        {
            scannedHosts++;
            // Progress is reported before the skip checks, so skipped hosts still count toward 100
            // percent.
            reportProgress?.Invoke((int)Math.Round(scannedHosts * 100d / totalHosts));

            // Only the last octet of the shared byte array is replaced; the byte cast wraps values
            // outside 0 to 255.
            basePrefix[3] = (byte)host;
            var candidate = new IPAddress(basePrefix);
            if (IPAddress.IsLoopback(candidate) || candidate.Equals(baseIp))
            {
                continue;
            }

            if (!isHostReachable(candidate))
            {
                continue;
            }

            Socket? socket = null;
            try
            {
                // connectProbe returns an open socket when the port accepted a connection, or null
                // otherwise; the finally closes that socket either way, since the scan only
                // records the address.
                socket = connectProbe(new IPEndPoint(candidate, port));
                if (socket is null)
                {
                    continue;
                }

                results.Add(candidate);
                reportHit?.Invoke(candidate);
            }
            finally
            {
                try { socket?.Close(); } catch { }
            }
        }

        return results;
    }

    /// <summary>
    /// SocketException adds its SocketErrorCode and native ErrorCode; any other exception gives its
    /// type name. Both forms carry the phase, the timeout and the trimmed message.
    /// </summary>
    private static string BuildCompactSocketError(string phase, Exception exception, int timeoutMs)
    {
        return exception switch
        {
            SocketException se => $"phase={phase} kind=socket_exception code={se.SocketErrorCode} native={se.ErrorCode} timeoutMs={timeoutMs} msg={Trim(se.Message, 96)}",
            _ => $"phase={phase} kind={exception.GetType().Name} timeoutMs={timeoutMs} msg={Trim(exception.Message, 96)}",
        };
    }

    /// <summary>
    /// Null or blank input gives n/a; longer text is cut to maxLength characters.
    /// </summary>
    private static string Trim(string? input, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return "n/a";
        }

        return input.Length <= maxLength ? input : input[..maxLength];
    }
}

/// <summary>
/// Runs legacy socket delegates and normalizes callback completion behavior.
/// </summary>
internal sealed class LegacySocketTransportRunner
{
    /// <summary>
    /// Connects through the adapter with a callback that finishes EndConnect via
    /// CompleteSocketCallback and stores any exception in the captured callbackException.
    /// </summary>
    internal bool TryConnect(
        LegacySocketTransportAdapter transport,
        IPEndPoint remoteEndPoint,
        int timeoutMs,
        out Socket? socket,
        out string socketError)
    {
        var connectDone = new ManualResetEvent(false);
        Exception? callbackException = null;
        var connected = transport.TryConnectToEndpoint(
            remoteEndPoint,
            timeoutMs,
            connectDone,
            ar => CompleteSocketCallback(connectDone, () =>
            {
                ((Socket)ar.AsyncState!).EndConnect(ar);
            }, out callbackException),
            out socket,
            out socketError);

        // When the connect failed and the callback caught an exception, the error is rebuilt under
        // phase connect_callback with the adapter's message kept as a fallback suffix, for
        // instance ... kind=socket_exception ... fallback=phase=connect_wait kind=not_connected; a
        // timeout where the callback has not run yet keeps the adapter's message.
        if (!connected && callbackException is not null)
        {
            socketError = BuildCompactSocketError("connect_callback", callbackException, socketError, timeoutMs);
        }

        return connected;
    }

    internal bool TrySend(Socket? socket, byte[] data, int timeoutMs, out int bytesSent)
    {
        bytesSent = 0;
        if (socket is null)
        {
            return false;
        }

        var sendDone = new ManualResetEvent(false);
        var sentBytes = 0;
        Exception? callbackException = null;
        try
        {
            socket.BeginSend(
                data,
                0,
                data.Length,
                SocketFlags.None,
                ar => CompleteSocketCallback(sendDone, () =>
                {
                    var callbackSocket = (Socket)ar.AsyncState!;
                    sentBytes = callbackSocket.EndSend(ar);
                }, out callbackException),
                socket);

            // bytesSent is filled only when the callback signals within the timeout and records no
            // exception; a timeout returns false with bytesSent 0 even if the send completes
            // later.
            var completed = sendDone.WaitOne(timeoutMs);
            if (completed && callbackException is null)
            {
                bytesSent = sentBytes;
            }

            return completed && callbackException is null;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Waits for a single BeginReceive of up to BufferSize bytes and returns only what that one
    /// call delivered.
    /// </summary>
    internal bool TryReceive(Socket? socket, int timeoutMs, out byte[]? buffer)
    {
        buffer = null;
        if (socket is null)
        {
            return false;
        }

        var receiveDone = new ManualResetEvent(false);
        var state = new LegacySocketStateObject { Socket = socket };
        var success = false;
        byte[]? localBuffer = null;
        Exception? callbackException = null;

        try
        {
            socket.BeginReceive(
                state.Buffer,
                0,
                LegacySocketStateObject.BufferSize,
                SocketFlags.None,
                ar => CompleteSocketCallback(receiveDone, () =>
                {
                    var callbackState = (LegacySocketStateObject)ar.AsyncState!;
                    var callbackSocket = callbackState.Socket;
                    if (callbackSocket is null)
                    {
                        return;
                    }

                    var read = callbackSocket.EndReceive(ar);
                    // A read of 0 bytes, which on a stream socket means the peer closed, leaves
                    // success false, so the method returns false with a null buffer.
                    if (read > 0)
                    {
                        localBuffer = new byte[read];
                        Array.Copy(callbackState.Buffer, localBuffer, read);
                        success = true;
                    }
                }, out callbackException),
                state);

            if (!receiveDone.WaitOne(timeoutMs))
            {
                return false;
            }

            if (callbackException is not null)
            {
                return false;
            }

            buffer = localBuffer;
            return success;
        }
        catch
        {
            return false;
        }
    }

    internal bool TryProbeReceive(Socket? socket, int timeoutMs, out byte[]? buffer)
    {
        buffer = null;
        if (socket is null)
        {
            return false;
        }

        try
        {
            // The ReceiveTimeout set here stays on the socket after this call; the synchronous
            // Receive throws on timeout, and that is returned as false.
            socket.ReceiveTimeout = timeoutMs;
            var probeBuffer = new byte[LegacySocketStateObject.BufferSize];
            var read = socket.Receive(probeBuffer);
            if (read <= 0)
            {
                return false;
            }

            buffer = new byte[read];
            Array.Copy(probeBuffer, buffer, read);
            return true;
        }
        catch
        {
            return false;
        }
    }

    internal void TryClose(Socket? socket)
    {
        if (socket is null)
        {
            return;
        }

        // Shutdown and Close are tried separately so that a Shutdown failure, such as on a socket
        // that never connected, does not stop the Close.
        try { socket.Shutdown(SocketShutdown.Both); } catch { }
        try { socket.Close(); } catch { }
    }

    /// <summary>
    /// Only SocketException and ObjectDisposedException are captured; any other exception
    /// propagates from the callback. The finally sets the event in every case, so the thread in
    /// WaitOne is released whatever EndConnect, EndSend or EndReceive did.
    /// </summary>
    internal static void CompleteSocketCallback(
        ManualResetEvent doneEvent,
        Action callbackAction,
        out Exception? callbackException)
    {
        callbackException = null;
        try
        {
            callbackAction();
        }
        catch (SocketException ex)
        {
            callbackException = ex;
        }
        catch (ObjectDisposedException ex)
        {
            callbackException = ex;
        }
        finally
        {
            doneEvent.Set();
        }
    }

    /// <summary>
    /// Uses the adapter's format plus an object_disposed kind and an optional fallback suffix, each
    /// message cut to 96 characters.
    /// </summary>
    private static string BuildCompactSocketError(string phase, Exception exception, string? fallback, int timeoutMs)
    {
        var baseError = exception switch
        {
            SocketException socketException => $"phase={phase} kind=socket_exception code={socketException.SocketErrorCode} native={socketException.ErrorCode} timeoutMs={timeoutMs} msg={Trim(socketException.Message, 96)}",
            ObjectDisposedException disposed => $"phase={phase} kind=object_disposed timeoutMs={timeoutMs} msg={Trim(disposed.Message, 96)}",
            _ => $"phase={phase} kind={exception.GetType().Name} timeoutMs={timeoutMs} msg={Trim(exception.Message, 96)}",
        };

        return string.IsNullOrWhiteSpace(fallback)
            ? baseError
            : $"{baseError} fallback={Trim(fallback, 96)}";
    }

    private static string Trim(string? input, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return "n/a";
        }

        return input.Length <= maxLength ? input : input[..maxLength];
    }
}
