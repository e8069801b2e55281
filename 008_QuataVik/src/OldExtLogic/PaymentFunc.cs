/*
 * Runs one payment-terminal session over TCP. It builds a request frame for the chosen terminal
 * type and payment type, sends it, and then reads and classifies the terminal's replies until a
 * final result, an error or silence ends the session. StartThread awaits ProcessPayment, which
 * connects with BeginConnect and blocks on static ManualResetEvents that the connect, send and
 * receive callbacks signal. Outgoing frames come from GetData (fields), GetPacket (header and
 * confirm template) and UpdatePacket (STX/ETX wrapping), while replies go through CheckPacket down
 * to GetPacketTypeForPaymentType. Each step is reported through _mainForm.NetFunc.UpdateRequest,
 * and the session ends in _mainForm.ExitPrg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.OldExtLogic;

/// <summary>
/// _firstResponse starts true and is only ever cleared, so terminal ID extraction and confirm
/// framing happen once per instance of this class.
/// </summary>
internal class PaymentFunc
{
    /// <summary>
    /// Supplies the status log (WriteLogItem, WriteLogItemStatus), the server client NetFunc, the
    /// CRC helper ExFunc and ExitPrg, which ends the program.
    /// </summary>
    private readonly MainForm _mainForm;

    /// <summary>
    /// ConnectCallback, SendCallback and ReceiveCallback signal these events, and ProcessPayment
    /// waits on them; being static, they are shared by every instance.
    /// </summary>
    private static readonly ManualResetEvent ConnectDone = new ManualResetEvent(false);
    private static readonly ManualResetEvent SendDone = new ManualResetEvent(false);
    private static readonly ManualResetEvent ReceiveDone = new ManualResetEvent(false);
    /// <summary>
    /// Static buffer that ReceiveCallback fills with SetBuffer and that the receive loop reads by
    /// index with GetLength, GetString and GetBuffer.
    /// </summary>
    private static readonly ResponseData ResponseData = new ResponseData();
    private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    private Task _cTask;
    private bool _bTask;

    private Socket _sSock;
    /// <summary>
    /// Loop flag of ProcessPayment. It is true after a successful connect and is cleared by a
    /// failed send or receive, a closed peer, a server timeout or a final packet; the I/O callbacks
    /// clear it from their own threads.
    /// </summary>
    private bool _paymentProcess;
    /// <summary>
    /// Empty until the first reply, so GetPacket's {2,-8} writes eight spaces in its place. After
    /// that reply it holds characters 5 to 12 of it.
    /// </summary>
    private string _terminalId = string.Empty;
    private bool _firstResponse = true;
    /// <summary>
    /// Acknowledgement template built by GetPacket. On the first reply it gets the terminal ID and
    /// is framed once, and after that it is sent back for each packet that
    /// GetConfirmPacketSendStatus approves.
    /// </summary>
    private byte[] _confirmPacket;
    /// <summary>
    /// Message of the last connect SocketException, passed to ExitPrg in Terminal mode so the exit
    /// can show why connecting failed.
    /// </summary>
    private string _lastSocketError = string.Empty;

    internal PaymentFunc(MainForm mForm)
    {
        try
        {
            _mainForm = mForm;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    // ----------- Diagnostics helpers -----------
    private static string Hex(byte[] b, int count = -1)
        => b == null ? "<null>" : (count < 0 || count >= b.Length ? BitConverter.ToString(b) : BitConverter.ToString(b, 0, count));

    /// <summary>
    /// Escapes CR and LF so sent or received text stays on one log line; a null string passes
    /// through as null.
    /// </summary>
    private static string Safe(string s)
        => s?.Replace("\r", "\\r").Replace("\n", "\\n");

    /// <summary>
    /// Writes fixed literal values to the log, and only STX_CHAR and ETX_CHAR are read from Define.
    /// The empty catch keeps a logging failure from stopping the session.
    /// </summary>
    private void LogDefineSnapshot()
    {
        try
        {
            logger.Info($"[DEF] STX={Define.STX_CHAR:X2} ETX={Define.ETX_CHAR:X2} DataPartLen={4}");
            logger.Info("[DEF] VER=01 INGENICO=B0");
            logger.Info("[DEF] PAX0=B0 PAX1=B1 PAX2=B2");
            logger.Info("[DEF] ActivityCRC=0000 IngenicoConfirmCRC=A5A5");
            logger.Info($"[DEF] TerminalIdStart={5} Len={8}");
        }
        catch {}
    }

    /// <summary>
    /// Maps the exact upper-case name to PaymentType. Any other text, including other casing or
    /// null, falls to the discard arm and yields PaymentType.None.
    /// </summary>
    internal PaymentType GetPaymentType(string paymentTypeStr)
    {
        try
        {
            return paymentTypeStr switch
            {
                "SALE"             => PaymentType.Sale,
                "REVERSAL"         => PaymentType.Reversal,
                "REFUND"           => PaymentType.Refund,
                "TOTAL"            => PaymentType.Total,
                "HOST_HANDSHAKE"   => PaymentType.HostHandshake,
                "LAST_TRANSACTION" => PaymentType.LastTransaction,
                "POS_HANDSHAKE"    => PaymentType.PosHandshake,
                "INFO"             => PaymentType.Info,
                "HANDSHAKE"        => PaymentType.Handshake,
                _                  => PaymentType.None
            };
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return PaymentType.None;
        }
    }

    /// <summary>
    /// Awaits ProcessPayment to the end, so true means the session ran to completion, not that the
    /// payment was accepted. False comes only from an exception reaching this method's catch.
    /// </summary>
    internal async Task<bool> StartThread(PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            logger.Info($"[BOOT] TerminalType={paymentProcInfo.TerminalType} PaymentType={paymentProcInfo.PaymentType} Amount={paymentProcInfo.Amount} Invoice={paymentProcInfo.InvoiceNum}");
            LogDefineSnapshot();

            var info = paymentProcInfo;
            _mainForm.WriteLogItem(LogFlag.PaymentTerminalInit);
            _bTask = true;
            _cTask = ProcessPayment(info);
            await _cTask;
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Completes BeginConnect on an I/O thread. Only success sets ConnectDone; on a SocketException
    /// the event stays unsignalled, ProcessPayment's 10-second wait returns false and takes the
    /// EXT_TIMEOUT branch, and _lastSocketError keeps the message for ExitPrg.
    /// </summary>
    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            var client = (Socket)ar.AsyncState;
            client.EndConnect(ar);
            logger.Info($"[NET] Connected to {client.RemoteEndPoint}");
            ConnectDone.Set();
        }
        catch (SocketException se)
        {
            logger.Error(se);
            _lastSocketError = se.Message;
            logger.Error($"[NET][ERR] Connect SocketException: {se.SocketErrorCode} {se.Message}");
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            logger.Error("[NET][ERR] ConnectCallback: " + ex);
        }
    }

    private async Task DisconnectCallback(IAsyncResult ar)
    {
        try
        {
            await _mainForm.ExitPrg(false);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            logger.Error("[NET][ERR] DisconnectCallback: " + ex);
        }
    }

    /// <summary>
    /// Starts one asynchronous read of up to 6000 bytes into a new StateObject. If BeginReceive
    /// throws, this method itself sets ReceiveDone with _paymentProcess cleared, so the waiting
    /// loop wakes at once and stops instead of waiting 60 seconds.
    /// </summary>
    private void Receive(Socket client)
    {
        try
        {
            var state = new StateObject{ cSocket = client };
            ReceiveDone.Reset();
            client.BeginReceive(state.buffer, 0, 6000, SocketFlags.None, ReceiveCallback, state);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            logger.Error("[RECV][ERR] Receive: " + ex);
            _paymentProcess = false;
            ReceiveDone.Set();
        }
    }

    /// <summary>
    /// Copies exactly bytesRead bytes into a new array before passing them to ResponseData, since
    /// the read buffer may hold fewer valid bytes than its length. A zero-byte read means the
    /// remote side closed the TCP connection, so the flag is cleared. ReceiveDone is set on every
    /// path so the loop does not wait out its timeout after a finished read.
    /// </summary>
    private void ReceiveCallback(IAsyncResult ar)
    {
        try
        {
            var state = (StateObject)ar.AsyncState;
            Socket client = state.cSocket;
            int bytesRead = client.EndReceive(ar);

            if (bytesRead > 0)
            {
                var chunk = new byte[bytesRead];
                Array.Copy(state.buffer, chunk, bytesRead);
                ResponseData.SetBuffer(chunk, bytesRead);
                logger.Info($"[RECV] BYTES={bytesRead}");
                logger.Info("[RECV] HEX  =" + Hex(chunk));
                logger.Info("[RECV] TEXT =\"" + Safe(ResponseData.GetString()) + "\"");
            }
            else
            {
                logger.Info("[RECV] Peer closed or no data.");
                _paymentProcess = false;
            }

            ReceiveDone.Set();
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            logger.Error("[RECV][ERR] ReceiveCallback: " + ex);
            _paymentProcess = false;
            ReceiveDone.Set();
        }
    }

    /// <summary>
    /// Logs the raw bytes and then round-trips them through ASCII into the string overload, so
    /// frames must be 7-bit ASCII: any byte above 0x7F would go out as '?'. Null data makes
    /// GetString throw, which is caught and returns false.
    /// </summary>
    private bool Send(Socket sock, byte[] data)
    {
        try
        {
            logger.Info($"[SEND] BYTES={(data != null ? data.Length : 0)}");
            logger.Info("[SEND] HEX  =" + Hex(data));
            string str = Encoding.ASCII.GetString(data);
            return Send(sock, str);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Returns true as soon as BeginSend has queued the bytes; SendCallback reports completion
    /// later through SendDone. False means BeginSend itself threw, and the form status is set to
    /// Error here.
    /// </summary>
    private bool Send(Socket sock, string data)
    {
        try
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            logger.Info("[SEND] STR =\"" + Safe(data) + "\"");
            logger.Info($"[SEND] BYTES={bytes.Length}");
            logger.Info("[SEND] HEX  =" + Hex(bytes));
            sock.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, SendCallback, sock);
            return true;
        }
        catch (Exception ex)
        {
            logger.Error("[SEND][ERR] " + ex);
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Sets SendDone on success and on failure alike. A failed EndSend clears _paymentProcess,
    /// which ProcessPayment reads right after its wait to show Success or Error.
    /// </summary>
    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            Socket client = (Socket)ar.AsyncState;
            int bytesSent = client.EndSend(ar);
            logger.Info($"[SEND] Sent={bytesSent} bytes");
            SendDone.Set();
        }
        catch (Exception ex)
        {
            logger.Error("[SEND][ERR] SendCallback: " + ex);
            _paymentProcess = false;
            SendDone.Set();
        }
    }

    private void ProbeSyncReceive()
    {
        try
        {
            _sSock.ReceiveTimeout = 3000;
            byte[] hdr = new byte[4096];
            int n = _sSock.Receive(hdr);
            logger.Info($"[PROBE] SYNC BYTES={n}");
            if (n > 0)
            {
                var arr = hdr.Take(n).ToArray();
                logger.Info("[PROBE] HEX =" + Hex(arr));
                ResponseData.SetBuffer(arr, n);
                ReceiveDone.Set();
            }
        }
        catch (SocketException se)
        {
            logger.Error($"[PROBE][ERR] SocketError={se.SocketErrorCode} {se.Message}");
        }
        catch (Exception ex)
        {
            logger.Error("[PROBE][ERR] " + ex);
        }
    }

    /// <summary>
    /// Runs the whole session in order: connect, build and frame the request, report it to the
    /// server, send it, then read replies until _paymentProcess is false, and finally close the
    /// socket and call ExitPrg. Any exception in that sequence ends in the catch below, which in
    /// Terminal mode exits with a failed result.
    /// </summary>
    internal async Task ProcessPayment(PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            // PAX terminals start with a host handshake
            if (paymentProcInfo.TerminalType == TerminalType.Pax && paymentProcInfo.PaymentType == PaymentType.Handshake)
            {
                logger.Info("[BOOT][FIX] PAX: Handshake -> HostHandshake first");
                // From here on GetData sees HostHandshake, so the request body carries T90 instead
                // of T80.
                paymentProcInfo.PaymentType = PaymentType.HostHandshake;
            }

            bool bProcessComplete = false;
            byte[] dataPacket = null;
            var paymentUpdateReq = new UpdatePaymentTerminalRequest();
            var paymentUpdateRes = new UpdatePaymentTerminalResponse();

            _mainForm.WriteLogItemStatus(LogFlag.Success);

            // IPAddress.Parse throws on a malformed address and Port.Value throws when no port is
            // set. Either one lands in the outer catch before any socket exists.
            var remoteEP = new IPEndPoint(IPAddress.Parse(paymentProcInfo.IpAddress), paymentProcInfo.Port.Value);

            // NoDelay turns off Nagle's algorithm so short frames and acknowledgements are sent at
            // once instead of being held back and merged.
            _sSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true
            };
            _sSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

            logger.Info($"[NET] Connecting to {remoteEP}");
            _mainForm.WriteLogItem(LogFlag.PaymentTerminalConnect);
            _sSock.BeginConnect(remoteEP, ConnectCallback, _sSock);
            // Blocks for up to 10 seconds, and the result becomes the loop flag. A connect that
            // fails or takes longer goes straight to the EXT_TIMEOUT branch.
            _paymentProcess = ConnectDone.WaitOne(10000, true);

            if (_paymentProcess)
            {
                _mainForm.WriteLogItemStatus(LogFlag.Success);
                _mainForm.WriteLogItem(LogFlag.PaymentTerminalDataPacket);

                // Besides filling dataPacket with header plus fields, this call rebuilds
                // _confirmPacket through GetPacket.
                if (!GetDataPacket(ref paymentProcInfo, ref dataPacket))
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("[PACKET][ERR] Empty header or data. Aborting send.");
                    _paymentProcess = false;
                }

                if (_paymentProcess)
                {
                    logger.Info($"[PACKET] Before STX/ETX: LEN={dataPacket.Length} HEX={Hex(dataPacket)}");
                    _mainForm.WriteLogItemStatus(LogFlag.Success);
                    // Framing comes after the unframed bytes are logged and before the server
                    // report, so the server gets the exact bytes that go on the wire.
                    UpdatePacket(ref dataPacket);
                    logger.Info($"[PACKET] After STX/ETX : LEN={dataPacket.Length} HEX={Hex(dataPacket)}");
                    _mainForm.WriteLogItem(LogFlag.PaymentTerminalSendData);

                    paymentUpdateReq.RequestData = dataPacket;
                    paymentUpdateReq.StatusCode = "EXT_TERMINAL_SEND";
                    // The server hears about the request before the terminal does. If that call
                    // reports a timeout, nothing is sent and the receive loop below is skipped.
                    await _mainForm.NetFunc.UpdateRequest(paymentProcInfo, paymentUpdateReq, paymentUpdateRes);

                    if (paymentUpdateRes != null && paymentUpdateRes.Timeout.HasValue && paymentUpdateRes.Timeout.Value)
                    {
                        _paymentProcess = false;
                    }
                    else
                    {
                        if (!Send(_sSock, dataPacket))
                            _paymentProcess = false;
                        else
                        {
                            // Waits without a timeout for SendCallback. That callback also sets the
                            // event when EndSend throws.
                            SendDone.WaitOne();
                            // SendCallback may have cleared _paymentProcess, so the flag also
                            // serves as the send result here.
                            _mainForm.WriteLogItemStatus(_paymentProcess ? LogFlag.Success : LogFlag.Error);
                        }
                    }
                }

                // Each pass issues one read, waits for it and walks every entry in ResponseData.
                // Except for the terminal ID failure, which breaks out at once, clearing
                // _paymentProcess only prevents the next pass: the remaining chunks of the current
                // batch are still handled.
                while (_paymentProcess)
                {
                    // Reset here and again inside Receive, so a signal left from an earlier pass
                    // cannot satisfy the wait below.
                    ReceiveDone.Reset();
                    Receive(_sSock);

                    bool received = ReceiveDone.WaitOne(60000, true);
                    if (!received)
                    {
                        logger.Warn("[RECV] WaitOne timeout. Waiting on pending receive.");
                        received = ReceiveDone.WaitOne(3000, true);
                    }

                    if (received)
                    {
                        int chunks = ResponseData.GetLength();
                        logger.Info($"[RECV] Aggregated chunks={chunks}");

                        for (int i = 0; i < ResponseData.GetLength(); i++)
                        {
                            string text = ResponseData.GetString(i);
                            logger.Info($"[RECV] CHUNK{i} TEXT=\"{Safe(text)}\"");
                            logger.Info($"[RECV] CHUNK{i} LEN={(ResponseData.GetBuffer(i)?.Length ?? 0)} HEX={Hex(ResponseData.GetBuffer(i))}");

                            // The first reply of the session, whatever its type, supplies the
                            // terminal ID: the eight characters after STX, the two-character
                            // prefix and the two-character version.
                            if (_firstResponse)
                            {
                                _mainForm.WriteLogItem(LogFlag.PaymentTerminalDeviceId);
                                _firstResponse = false;

                                if (!GetTerminalId(text, ref _terminalId))
                                {
                                    logger.Error("[TERMID][ERR] Could not extract TerminalId.");
                                    _paymentProcess = false;
                                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                                    break;
                                }
                                logger.Info("[TERMID] \"" + _terminalId + "\"");
                                _mainForm.WriteLogItemStatus(LogFlag.Success);

                                // Offset 4 refers to the unframed confirm packet, where prefix and
                                // version take bytes 0 to 3. After framing, the ID sits at 5 to
                                // 12, the same place it is read from in replies.
                                Encoding.ASCII.GetBytes(_terminalId).CopyTo(_confirmPacket, 4);
                                SetPacketTerminalId(ref _confirmPacket, ref _terminalId);
                                // The confirm packet is wrapped in STX/ETX only here, inside the
                                // first-response block; later replies reuse the already framed
                                // bytes.
                                UpdatePacket(ref _confirmPacket);

                                logger.Info("[ACK] ConfirmPacket HEX=" + Hex(_confirmPacket));
                            }

                            if (!string.IsNullOrEmpty(text))
                            {
                                _mainForm.WriteLogItem(LogFlag.PaymentTerminalRecvData);

                                // The resulting PacketType decides both the acknowledgement and
                                // whether the loop ends.
                                var ppInfo = CheckPacket(text, ref paymentProcInfo);
                                logger.Info($"[PARSE] PacketType={ppInfo.PacketType} Accepted={ppInfo.Accepted} RespCode={ppInfo.ResponseCode} Msg=\"{Safe(ppInfo.ResponseMessage)}\" TxId=\"{ppInfo.TransactionId}\"");

                                bool sendConfirm = GetConfirmPacketSendStatus(ref paymentProcInfo, ref ppInfo, text);
                                logger.Info($"[ACK] ShouldSend={sendConfirm}");

                                // Only these four types are acknowledged and reported to the
                                // server. Undefined packets skip this block but still stop the
                                // loop below.
                                if (ppInfo.PacketType == PacketType.Activity ||
                                    ppInfo.PacketType == PacketType.Confirm ||
                                    ppInfo.PacketType == PacketType.Completed ||
                                    ppInfo.PacketType == PacketType.Error)
                                {
                                    if (sendConfirm)
                                        Send(_sSock, _confirmPacket);

                                    // Clears any signal set during this batch; Receive resets the
                                    // event again before the next read.
                                    ReceiveDone.Reset();
                                    _mainForm.WriteLogItem(LogFlag.PaymentTerminalConfirmData);

                                    // The report pairs this chunk's raw bytes with the framed
                                    // confirm packet, whether or not that packet was actually
                                    // sent.
                                    paymentUpdateReq.RequestData = ResponseData.GetBuffer(i);
                                    paymentUpdateReq.ResponseData = _confirmPacket;

                                    if (ppInfo.PacketType == PacketType.Completed)
                                    {
                                        paymentUpdateReq.Accepted = ppInfo.Accepted;
                                        paymentUpdateReq.StatusCode = ppInfo.Accepted ? "EXT_COMPLETED_OK" : "EXT_COMPLETED_ERROR";
                                        // Pads the code to three digits: 7 becomes "007" and 0
                                        // becomes "000", while an unparsed -1 becomes "-001".
                                        paymentUpdateReq.ResponseCode = $"{ppInfo.ResponseCode:000}";
                                        paymentUpdateReq.ResponseMessage = ppInfo.ResponseMessage;
                                        paymentUpdateReq.TransactionId = ppInfo.TransactionId;
                                        // Fills MsgData only for LAST_TRANSACTION requests; other
                                        // types get an empty list.
                                        UpdateMessageData(ref paymentProcInfo, ref ppInfo, ref paymentUpdateReq);
                                        // bProcessComplete is the session result that ExitPrg
                                        // receives in Terminal mode.
                                        bProcessComplete = true;
                                    }
                                    else
                                    {
                                        paymentUpdateReq.StatusCode = "EXT_TERMINAL_RECV";
                                    }

                                    await _mainForm.NetFunc.UpdateRequest(paymentProcInfo, paymentUpdateReq, paymentUpdateRes);
                                    if (paymentUpdateRes != null && paymentUpdateRes.Timeout.HasValue && paymentUpdateRes.Timeout.Value)
                                        _paymentProcess = false;
                                }

                                // Completed, Undefined and Error end the session, while Activity
                                // and Confirm keep it reading.
                                if (ppInfo.PacketType == PacketType.Completed || ppInfo.PacketType == PacketType.Undefined || ppInfo.PacketType == PacketType.Error)
                                    _paymentProcess = false;

                                // An Error packet is reported twice with the same request object:
                                // first as EXT_TERMINAL_RECV in the block above, then as
                                // EXT_DATA_ERROR here.
                                if (ppInfo.PacketType == PacketType.Error)
                                {
                                    paymentUpdateReq.StatusCode = "EXT_DATA_ERROR";
                                    await _mainForm.NetFunc.UpdateRequest(paymentProcInfo, paymentUpdateReq, paymentUpdateRes);
                                    if (paymentUpdateRes != null && paymentUpdateRes.Timeout.HasValue && paymentUpdateRes.Timeout.Value)
                                        _paymentProcess = false;
                                }
                            }
                            // Waits 100 ms after each chunk, including the last one of a batch
                            // before the next read starts.
                            await Task.Delay(TimeSpan.FromMilliseconds(100));
                        }
                    }
                    else
                    {
                        // After a 60-second silence, the pending receive is given 3 more seconds.
                        // The session ends if that wait also yields nothing.
                        if (!ReceiveDone.WaitOne(10))
                            _paymentProcess = false;
                    }
                }

                // Shutdown can throw when the peer has already closed the connection, so its
                // failure is ignored and Close still runs.
                try { _sSock.Shutdown(SocketShutdown.Both); } catch {}
                _sSock.Close();

                // In Terminal mode, ExitPrg gets the session result and the last connect error.
                // Other modes exit through the plain call after this if/else.
                if (MainForm.param.ExecMode == ModeFlag.Terminal)
                {
                    _mainForm.WriteLogItem(LogFlag.PaymentTerminalRecvData);
                    await _mainForm.ExitPrg(false, MainForm.param.ExecMode, bProcessComplete, MainForm.param.AppLng, _lastSocketError);
                }
            }
            else
            {
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                // Reached when the connect did not finish within 10 seconds. The server is told
                // EXT_TIMEOUT, and no packet is built.
                paymentUpdateReq.StatusCode = "EXT_TIMEOUT";
                await _mainForm.NetFunc.UpdateRequest(paymentProcInfo, paymentUpdateReq, paymentUpdateRes);

                if (MainForm.param.ExecMode == ModeFlag.Terminal)
                    await _mainForm.ExitPrg(false, MainForm.param.ExecMode, false, MainForm.param.AppLng, _lastSocketError);
            }

            // Non-Terminal modes exit the same way after both a session and a timeout, without
            // passing a result.
            if (MainForm.param.ExecMode != ModeFlag.Terminal)
                await _mainForm.ExitPrg(false);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            if (MainForm.param.ExecMode == ModeFlag.Terminal)
                await _mainForm.ExitPrg(false, MainForm.param.ExecMode, false, MainForm.param.AppLng, null);
        }
    }

    /// <summary>
    /// Joins GetPacket's header and GetData's field bytes into the unframed request. If GetData
    /// fails and returns null, GetPacket throws while reading data and returns an empty array, so
    /// this method returns false and nothing is sent.
    /// </summary>
    internal bool GetDataPacket(ref PaymentProcessInfo paymentProcInfo, ref byte[] dataPacket)
    {
        try
        {
            var data = GetData(ref paymentProcInfo);
            logger.Info($"[DATA] FieldsLen={data?.Length ?? 0} HEX={Hex(data)} TEXT=\"{Safe(Encoding.ASCII.GetString(data ?? Array.Empty<byte>()))}\"");

            var packet = GetPacket(ref paymentProcInfo, ref data, ref _confirmPacket);
            logger.Info($"[HDR ] Len={(packet?.Length ?? 0)} HEX={Hex(packet)} TEXT=\"{Safe(Encoding.ASCII.GetString(packet ?? Array.Empty<byte>()))}\"");
            logger.Info($"[ACK ] Len={(_confirmPacket?.Length ?? 0)} HEX={Hex(_confirmPacket)} TEXT=\"{Safe(Encoding.ASCII.GetString(_confirmPacket ?? Array.Empty<byte>()))}\"");

            if (packet == null || packet.Length == 0)
            {
                logger.Error("[HDR ][ERR] Empty header (likely wrong TerminalType or constants).");
                return false;
            }

            dataPacket = packet.Concat(data).ToArray();
            logger.Info($"[FRAME] No STX/ETX Len={dataPacket.Length} HEX={Hex(dataPacket)}");
            return dataPacket.Length != 0;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Reads eight characters starting at index 5 of the raw reply. A reply shorter than 13
    /// characters makes Substring throw and returns false, which ends the session.
    /// </summary>
    internal bool GetTerminalId(string data, ref string terminalId)
    {
        try
        {
            terminalId = data.Substring(5, 8);
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Overwrites the bytes from offset 4 of the unframed confirm packet with the ASCII ID. If the
    /// ID does not fit after offset 4, CopyTo throws and false is returned.
    /// </summary>
    internal bool SetPacketTerminalId(ref byte[] confirmPacket, ref string terminalId)
    {
        try
        {
            Encoding.ASCII.GetBytes(terminalId).CopyTo(confirmPacket, 4);
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// In the layout GetPacket writes, a framed packet has STX at 0, prefix 1-2, version 3-4,
    /// terminal ID 5-12, timestamp 13-24, a four-character field at 25-28 and the length at 29-32.
    /// The checksum field is therefore 33-36. A reply shorter than 37 characters throws and returns
    /// false, which both parsers turn into PacketType.Error.
    /// </summary>
    internal bool GetPacketChecksum(string packetData, ref string checksum)
    {
        try
        {
            if (string.IsNullOrEmpty(packetData))
                return false;
            checksum = packetData.Substring(33, 4);
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    internal bool GetDataFields(string packetData, ref PaymentPacketInfo ppInfo)
    {
        try
        {
            ppInfo.Data.Clear();
            var fields = packetData.Substring(1, packetData.Length - 2)
                                   .Split('\u001C')
                                   .Skip(1)
                                   .ToList();

            foreach (var item in fields)
            {
                string id = item[0].ToString();
                string value = item.Substring(1);
                ppInfo.Data.Add(new PaymentMsgData(item, id, value));

                if (id == "R")
                {
                    ppInfo.HasResponse = true;
                    // A non-numeric R value is stored as -1, which CheckResponse never accepts.
                    ppInfo.ResponseCode = short.TryParse(value, out short code) ? code : (short)-1;
                }
                if (id == "g") ppInfo.ResponseMessage = value;
                if (id == "F") ppInfo.TransactionId = value.Trim();
            }

            logger.Info($"[PARSE] Fields={ppInfo.Data.Count} HasResp={ppInfo.HasResponse}");
            logger.Info($"[PARSE] Fields={ppInfo.Data.Count} Resp={ppInfo.HasResponse} Code={ppInfo.ResponseCode} Msg=\"{ppInfo.ResponseMessage}\"");
            // True only when at least one field follows the header. A reply without separators
            // makes the parsers return ppInfo before any type is assigned.
            return ppInfo.Data.Count > 0;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Picks the parser by terminal type. Any other type yields a new PaymentPacketInfo, the same
    /// value the parsers return when the framing or prefix checks fail.
    /// </summary>
    internal PaymentPacketInfo CheckPacket(string packetData, ref PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            return paymentProcInfo.TerminalType switch
            {
                TerminalType.IngenicoAt => CheckPacketIngenico(packetData, ref paymentProcInfo),
                TerminalType.Pax        => CheckPacketPax(packetData, ref paymentProcInfo),
                _                       => new PaymentPacketInfo()
            };
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new PaymentPacketInfo();
        }
    }

    /// <summary>
    /// Checks framing, prefix and version before the checksum field, because two reserved checksum
    /// values mark Activity and Confirm packets, which are returned without field parsing. Every
    /// other packet is split into fields, passed through CheckResponse and typed by the requested
    /// payment type.
    /// </summary>
    internal PaymentPacketInfo CheckPacketIngenico(string packetData, ref PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            var ppInfo = new PaymentPacketInfo();
            if (packetData.Length < 1) return ppInfo;
            if (packetData[0] != Define.STX_CHAR || packetData[^1] != Define.ETX_CHAR) return ppInfo;
            if (packetData.Substring(1, Define.INGENICO.Length) != Define.INGENICO) return ppInfo;
            if (packetData.Substring(3, Define.TERMINAL_TYPE_VER.Length) != Define.TERMINAL_TYPE_VER) return ppInfo;

            string cs = string.Empty;
            if (!GetPacketChecksum(packetData, ref cs)) { ppInfo.PacketType = PacketType.Error; return ppInfo; }
            if (cs == Define.PACKET_ACTIVITY_CS) { ppInfo.PacketType = PacketType.Activity; return ppInfo; }
            if (cs == Define.PACKET_CONFIRM_CS) { ppInfo.PacketType = PacketType.Confirm; return ppInfo; }

            if (!GetDataFields(packetData, ref ppInfo)) return ppInfo;
            if (!CheckResponse(ref ppInfo)) return ppInfo;

            return GetPacketTypeForPaymentType(packetData, ref paymentProcInfo, ref ppInfo);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new PaymentPacketInfo();
        }
    }

    /// <summary>
    /// Works like the IngenicoAt parser, but it accepts three prefixes, and only PAX0 packets can
    /// be Activity or Confirm by checksum value; PAX1 and PAX2 always go on to field parsing. The
    /// response code is checked only when an R field was present. The finally block logs the local
    /// ppInfo's type on every return path.
    /// </summary>
    internal PaymentPacketInfo CheckPacketPax(string packetData, ref PaymentProcessInfo paymentProcInfo)
    {
        PaymentPacketInfo ppInfo = new PaymentPacketInfo();
        try
        {
            if (packetData.Length < 1) return ppInfo;
            if (packetData[0] != Define.STX_CHAR || packetData[^1] != Define.ETX_CHAR) return ppInfo;

            // The prefix length is taken from PAX0, and the version check at index 3 also relies
            // on it being two characters.
            int pfx = Define.PAX0.Length;
            string pax = packetData.Substring(1, pfx);
            if ((pax != Define.PAX0 && pax != Define.PAX1 && pax != Define.PAX2) ||
                packetData.Substring(3, Define.TERMINAL_TYPE_VER.Length) != Define.TERMINAL_TYPE_VER) return ppInfo;

            string cs = string.Empty;
            if (!GetPacketChecksum(packetData, ref cs)) { ppInfo.PacketType = PacketType.Error; return ppInfo; }

            if (pax == Define.PAX0)
            {
                if (cs == Define.PACKET_ACTIVITY_CS) { ppInfo.PacketType = PacketType.Activity; return ppInfo; }
                if (cs == Define.PACKET_CONFIRM_CS) { ppInfo.PacketType = PacketType.Confirm; return ppInfo; }
            }

            if (!GetDataFields(packetData, ref ppInfo)) return ppInfo;

            if (ppInfo.HasResponse && !CheckResponse(ref ppInfo)) return ppInfo;

            return GetPacketTypeForPaymentType(packetData, ref paymentProcInfo, ref ppInfo);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new PaymentPacketInfo();
        }
        finally
        {
            logger.Info("PACKET TYPE: " + ppInfo.PacketType);
        }
    }

    /// <summary>
    /// Decides whether the framed confirm packet goes back to the terminal. TerminalType.IngenicoAt
    /// acknowledges every Activity, Confirm, Completed and Error packet. TerminalType.Pax also
    /// requires the top bit of the four hex digits at index 25 of the raw reply: "8000" parses to
    /// 0x8000 and passes, while "0000" or "7FFF" returns false.
    /// </summary>
    internal bool GetConfirmPacketSendStatus(ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo, string rawPacket)
    {
        try
        {
            switch (paymentProcInfo.TerminalType)
            {
                case TerminalType.IngenicoAt:
                    return ppInfo.PacketType == PacketType.Activity
                        || ppInfo.PacketType == PacketType.Confirm
                        || ppInfo.PacketType == PacketType.Completed
                        || ppInfo.PacketType == PacketType.Error;

                case TerminalType.Pax:
                    try
                    {
                        // A field that is not hex, or a reply too short for it, throws and counts
                        // as no acknowledgement.
                        if ((Convert.ToUInt16(rawPacket.Substring(25, 4), 16) & 0x8000) == 0)
                            return false;

                        return ppInfo.PacketType == PacketType.Activity
                            || ppInfo.PacketType == PacketType.Confirm
                            || ppInfo.PacketType == PacketType.Completed
                            || ppInfo.PacketType == PacketType.Error;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        return false;
                    }

                default:
                    return false;
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Starts MsgData as a new list on each call, so values from an earlier packet do not pile up.
    /// For LAST_TRANSACTION it copies the B, S and F fields, trimmed, in the order they appear in
    /// the reply.
    /// </summary>
    internal bool UpdateMessageData(ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo, ref UpdatePaymentTerminalRequest paymentUpdateReq)
    {
        try
        {
            paymentUpdateReq.MsgData = new List<KeyValuePair<string, string>>();

            if (paymentProcInfo.PaymentTypeStr == "LAST_TRANSACTION")
            {
                foreach (var m in ppInfo.Data)
                {
                    if (m.Identifier == "B" || m.Identifier == "S" || m.Identifier == "F")
                    {
                        var kv = new KeyValuePair<string, string>(m.Identifier, m.Value.Trim());
                        paymentUpdateReq.MsgData.Add(kv);
                    }
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Final typing step for packets with fields. Transaction requests must contain every
    /// identifier in DataFieldsResponse.Required, or the packet is Error; for example, a required
    /// list of B and F against a reply carrying only R and g gives Error. Payment types outside the
    /// switch, such as None, leave PacketType unchanged.
    /// </summary>
    internal PaymentPacketInfo GetPacketTypeForPaymentType(string packetData, ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo)
    {
        try
        {
            string[] identifiers = ppInfo.Data.Select(m => m.Identifier).ToArray();

            switch (paymentProcInfo.PaymentType)
            {
                case PaymentType.Sale:
                case PaymentType.Info:
                    ppInfo.PacketType = paymentProcInfo.DataFieldsResponse.Required.Select(x => x.ToString())
                                .Except(identifiers).Any()
                        ? PacketType.Error : PacketType.Completed;
                    break;

                case PaymentType.Reversal:
                case PaymentType.Refund:
                    ppInfo.PacketType = paymentProcInfo.DataFieldsResponse.Required.Select(x => x.ToString())
                                .Except(identifiers).Any()
                        ? PacketType.Error : PacketType.Completed;
                    break;

                case PaymentType.Total:
                case PaymentType.HostHandshake:
                case PaymentType.LastTransaction:
                case PaymentType.PosHandshake:
                case PaymentType.Handshake:
                    // Administrative requests have to carry every identifier in the fixed totals
                    // list. Otherwise the packet is Undefined, which ends the loop without
                    // reporting a result.
                    ppInfo.PacketType = Define.PACKET_RESPONSE_FIELDS_LIST_TOTAL.Except(identifiers).Any()
                        ? PacketType.Undefined : PacketType.Completed;
                    break;
            }

            return ppInfo;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new PaymentPacketInfo();
        }
    }

    /// <summary>
    /// In Terminal mode any non-negative code is accepted; in other modes only 0 to 10. For
    /// example, 12 is accepted only in Terminal mode, and -1 is never accepted. Since Accepted is
    /// true only for non-negative codes, the return expression is true whenever nothing throws, so
    /// the parsers go on to typing.
    /// </summary>
    internal bool CheckResponse(ref PaymentPacketInfo ppInfo)
    {
        try
        {
            if (MainForm.param.ExecMode == ModeFlag.Terminal && ppInfo.ResponseCode >= 0)
                ppInfo.Accepted = true;
            else
                ppInfo.Accepted = ppInfo.ResponseCode >= 0 && ppInfo.ResponseCode <= 10;

            return (ppInfo.Accepted && ppInfo.ResponseCode >= 0) || !ppInfo.Accepted;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Takes the four characters just before the last one (the ETX on a framed packet) and returns
    /// false when they equal PACKET_CONFIRM_CS. A string shorter than five characters throws and
    /// also returns false.
    /// </summary>
    internal bool ParsePacket(string packetData)
    {
        try
        {
            if (packetData.Substring(packetData.Length - 5, 4) == Define.PACKET_CONFIRM_CS)
                return false;
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Builds the body as field strings whose first letter is the identifier, then writes each one
    /// behind FIELD_START_CHAR into a single array. Amounts are sent in hundredths through an int
    /// cast, which drops further decimals: 12.345 gives B1234. Param entries are appended as key
    /// plus value only for Sale, Reversal and Info.
    /// </summary>
    private byte[] GetData(ref PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            var dataList = new List<string>();
            int index = 0;
            byte[] data;

            // A PaymentType outside this switch leaves the list empty. The body is then zero
            // bytes, and the header alone, with length 0000, is still sent.
            switch (paymentProcInfo.PaymentType)
            {
                case PaymentType.Sale:
                    dataList.Add("T00");
                    dataList.Add($"B{(int)(paymentProcInfo.Amount * 100)}");
                    if (!string.IsNullOrEmpty(paymentProcInfo.InvoiceNum))
                        dataList.Add("S" + paymentProcInfo.InvoiceNum);

                    foreach (var kv in paymentProcInfo.Param)
                        dataList.Add(kv.Key + kv.Value);
                    break;

                case PaymentType.Reversal:
                    dataList.Add("T10");
                    dataList.Add($"B{(int)(paymentProcInfo.Amount * 100)}");

                    foreach (var kv in paymentProcInfo.Param)
                        dataList.Add(kv.Key + kv.Value);
                    break;

                case PaymentType.Refund:
                    dataList.Add("F04");
                    break;

                case PaymentType.Total:
                    dataList.Add("T60");
                    break;

                case PaymentType.HostHandshake:
                    dataList.Add("T90");
                    break;

                case PaymentType.LastTransaction:
                    if (paymentProcInfo.TerminalType == TerminalType.Pax)
                    {
                        dataList.Add("T82");
                        if (!string.IsNullOrEmpty(paymentProcInfo.InvoiceNum))
                            dataList.Add("S" + paymentProcInfo.InvoiceNum);
                    }
                    else
                    {
                        dataList.Add("T17");
                    }
                    break;

                case PaymentType.PosHandshake:
                    dataList.Add("T91");
                    break;

                case PaymentType.Info:
                    dataList.Add("T95");
                    dataList.Add($"B{(int)(paymentProcInfo.Amount * 100)}");
                    foreach (var kv in paymentProcInfo.Param)
                        dataList.Add(kv.Key + kv.Value);
                    break;

                case PaymentType.Handshake:
                    dataList.Add("T80");
                    break;
            }

            logger.Info("[DATA] Fields:");
            foreach (var f in dataList)
                logger.Info("[DATA] 1C " + f);

            // The size counts one separator byte per field, matching the index + 1 copy below, so
            // FIELD_START_CHAR is expected to be one byte. Example: T00, B1234 and SINV1 have 13
            // characters plus 3 separators, which gives 16 bytes.
            data = new byte[string.Join("", dataList.ToArray()).Length + dataList.Count];
            foreach (string str in dataList)
            {
                var b = Encoding.ASCII.GetBytes(str);
                Buffer.BlockCopy(Define.FIELD_START_CHAR, 0, data, index, Define.FIELD_START_CHAR.Length);
                Buffer.BlockCopy(b, 0, data, index + 1, str.Length);
                index += str.Length + Define.FIELD_START_CHAR.Length;
            }
            return data;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return null;
        }
    }

    /// <summary>
    /// Builds the request header and the confirm template from the same pieces: prefix, version,
    /// terminal ID left-aligned in eight characters, a 12-digit local timestamp and fixed zeros.
    /// The header then carries the body length as four upper-case hex digits (a 16-byte body gives
    /// 0010) and a checksum field. The template has eight zeros there instead and ends with
    /// PACKET_CONFIRM_CS.
    /// </summary>
    private byte[] GetPacket(ref PaymentProcessInfo paymentProcInfo, ref byte[] data, ref byte[] confirmMsg)
    {
        try
        {
            string dateTime = DateTime.Now.ToString("yyMMddHHmmss");

            switch (paymentProcInfo.TerminalType)
            {
                case TerminalType.IngenicoAt:
                {
                    // The CRC covers only the field bytes, not the header, and is written as four
                    // upper-case hex digits, e.g. 0x1A2B as 1A2B.
                    ushort crc = _mainForm.ExFunc.CalculateCrc16Ccitt(data);
                    var crcStr = crc.ToString("X4");
                    var str = string.Format("{0}{1}{2,-8}{3}0000{4}{5}",
                        Define.INGENICO, Define.TERMINAL_TYPE_VER, _terminalId, dateTime, data.Length.ToString("X").PadLeft(4, '0'), crcStr);
                    var conf = string.Format("{0}{1}{2,-8}{3}00000000{4}",
                        Define.INGENICO, Define.TERMINAL_TYPE_VER, _terminalId, dateTime, Define.PACKET_CONFIRM_CS);
                    confirmMsg = Encoding.ASCII.GetBytes(conf);
                    return Encoding.ASCII.GetBytes(str);
                }

                case TerminalType.Pax:
                {
                    // Requests for this terminal type use PAX1 as the prefix and put
                    // PACKET_CONFIRM_CS in the checksum slot instead of a computed CRC.
                    var hdr = Define.PAX1;
                    var len = data.Length.ToString("X").PadLeft(4, '0');
                    var str = string.Format("{0}{1}{2,-8}{3}0000{4}{5}",
                        hdr, Define.TERMINAL_TYPE_VER, _terminalId, dateTime, len, Define.PACKET_CONFIRM_CS);
                    var conf = string.Format("{0}{1}{2,-8}{3}00000000{4}",
                        Define.INGENICO, Define.TERMINAL_TYPE_VER, _terminalId, dateTime, Define.PACKET_CONFIRM_CS);
                    confirmMsg = Encoding.ASCII.GetBytes(conf);
                    return Encoding.ASCII.GetBytes(str);
                }

                default:
                    logger.Error("GetPacket: unsupported TerminalType");
                    return Array.Empty<byte>();
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return Array.Empty<byte>();
        }
    }

    /// <summary>
    /// Replaces the caller's array through the ref parameter with a new one two bytes longer, with
    /// STX first and ETX last: a 36-byte header becomes 38 bytes. Calling it twice on the same
    /// variable would wrap it twice, so the confirm packet is framed only in the first-response
    /// block.
    /// </summary>
    private bool UpdatePacket(ref byte[] packetData)
    {
        try
        {
            var buf = new byte[packetData.Length + 2];
            buf[0] = Define.STX_CHAR;
            buf[packetData.Length + 1] = Define.ETX_CHAR;
            packetData.CopyTo(buf, 1);
            packetData = buf;
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    private int SendPacket(byte[] packetData, bool updatePacket = false)
    {
        try
        {
            if (UpdatePacket(ref packetData))
                _sSock.BeginSend(packetData, 0, packetData.Length, SocketFlags.None, SendCallback, _sSock);
            return 1;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return -1;
        }
    }
}
