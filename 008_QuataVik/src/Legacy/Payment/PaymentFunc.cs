/*
 * Runs a single payment-terminal session. StartThread hands the work to a run-context runner,
 * which installs the per-run state through a callback. ProcessPayment then prepares the session
 * and passes two callback contexts to a runtime coordinator. That coordinator connects, optionally
 * scans the subnet after a failed connect, sends the initial packet, handles received packets and
 * timeouts, and then exits through MainForm. Almost all protocol, framing and transport work
 * happens in coordinators built by a dependency factory. This class mostly builds context objects
 * whose lambdas read and write the shared run state: socket, terminal id, confirm packet,
 * first-response flag, process flag, last socket error and response buffer.
 */
using QuataVik.Legacy.Fiskal;
using NLog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Uploads;
using QuataVik.Services.Legacy.Protocol;
using QuataVik.Legacy.Transport;

namespace QuataVik.Legacy.Payment
{
    internal class PaymentFunc
    {
        /// <summary>
        /// One static logger serves every instance; it wraps the NLog logger for the current class.
        /// </summary>
        private static readonly Services.Logging.FastLog logger = Services.Logging.FastLog.Wrap(LogManager.GetCurrentClassLogger());

        /// <summary>
        /// MainForm supplies the UI log items, payment request updates, the run mode, program exit
        /// and the CRC routine used by the protocol service.
        /// </summary>
        private readonly MainForm _mainForm;
        /// <summary>
        /// The runner is given _runGate, a semaphore with one slot, and supplies the run context
        /// that StartThread stores in _activeRunContext.
        /// </summary>
        private readonly LegacyRunContextRunner<LegacyPaymentRunContext> _runContextCoordinator;
        /// <summary>
        /// Stays null until the runner calls the setter callback in StartThread; every underscore
        /// property below reads through RunContext.
        /// </summary>
        private LegacyPaymentRunContext? _activeRunContext;
        /// <summary>
        /// Throws instead of returning defaults, so any socket, terminal id or flag access before a
        /// run context is installed fails with InvalidOperationException.
        /// </summary>
        private LegacyPaymentRunContext RunContext => _activeRunContext
            ?? throw new InvalidOperationException("Payment run context is not initialized.");
        /// <summary>
        /// All collaborators below come from LegacyPaymentDependencyFactory in the constructor and
        /// are never reassigned.
        /// </summary>
        private readonly LegacyPaymentProtocolService _paymentProtocolService;
        private readonly LegacyPaymentTerminalTransportOrchestrator _transportOrchestrator;
        private readonly LegacyPaymentTerminalSessionCoordinator _sessionCoordinator;
        private readonly LegacyTerminalSessionRuntimeCoordinator _terminalSessionRuntimeCoordinator;
        private readonly LegacyTerminalSubnetScanCoordinator _subnetScanCoordinator;
        private readonly LegacyTerminalSubnetScanRunner _subnetScanExecutionCoordinator;
        private readonly LegacyPaymentPacketStateReducer _packetStateReducer;
        private readonly LegacyTerminalRequestUpdateRunner _requestUpdateCoordinator;
        private readonly LegacyTerminalConnectionFailureHandler _connectionFailureCoordinator;
        private readonly LegacyPaymentTerminalIdentityCoordinator _terminalIdentityCoordinator;
        private readonly LegacyPaymentFirstResponseCoordinator _firstResponseCoordinator;
        private readonly LegacyPaymentPacketLoopCoordinator _packetLoopCoordinator;
        private readonly LegacyPaymentPacketBuildCoordinator _packetBuildCoordinator;
        private readonly LegacyPaymentConfirmPolicyCoordinator _confirmPolicyCoordinator;
        private readonly LegacyPaymentPacketClassificationCoordinator _packetClassificationCoordinator;
        private readonly LegacyPaymentMessageDataCoordinator _messageDataCoordinator;
        private readonly LegacyPaymentPacketParseCoordinator _packetParseCoordinator;
        private readonly LegacyPaymentPacketFrameCoordinator _packetFrameCoordinator;
        private readonly LegacyPaymentPacketAssemblyCoordinator _packetAssemblyCoordinator;
        private readonly LegacyPaymentTerminalSessionPreparationCoordinator _sessionPreparationCoordinator;
        private readonly LegacyPaymentInitialPacketCoordinator _initialPacketCoordinator;
        private readonly LegacyPaymentPacketProcessingCoordinator _packetProcessingCoordinator;
        /// <summary>
        /// These properties look like fields but forward to the active run context. Their values
        /// therefore belong to the current run and are shared with coordinators that receive
        /// RunContext directly, as the session coordinator does.
        /// </summary>
        private Socket _sSock
        {
            get => RunContext.Socket;
            set => RunContext.Socket = value;
        }
        private string _terminalId
        {
            get => RunContext.TerminalId;
            set => RunContext.TerminalId = value;
        }
        private bool _paymentProcess
        {
            get => RunContext.PaymentProcess;
            set => RunContext.PaymentProcess = value;
        }
        private byte[] _confirmPacket
        {
            get => RunContext.ConfirmPacket;
            set => RunContext.ConfirmPacket = value;
        }
        private bool _firstResponse
        {
            get => RunContext.FirstResponse;
            set => RunContext.FirstResponse = value;
        }
        /// <summary>
        /// Set by TryConnectToEndpoint on every attempt; the scan log, the failure log and ExitPrg
        /// read it later.
        /// </summary>
        private string _lastSocketError
        {
            get => RunContext.LastSocketError;
            set => RunContext.LastSocketError = value;
        }
        /// <summary>
        /// The receive buffer that Receive and ProbeSyncReceive fill and that packet processing
        /// reads through GetBuffer.
        /// </summary>
        private ResponseData _responseData => RunContext.ResponseData;
        /// <summary>
        /// A null array gives "&lt;null&gt;". A count from 0 up to Length-1 dumps only that many
        /// leading bytes, and any other count dumps the whole array; for bytes {1,2,3}, count 2
        /// gives "01-02", while -1 or 3 gives "01-02-03".
        /// </summary>
        private static string Hex(byte[] b, int count = -1)
        {
            if (b == null) return "<null>";
            if (count >= 0 && count < b.Length) return BitConverter.ToString(b, 0, count);
            return BitConverter.ToString(b);
        }
        /// <summary>
        /// Escapes CR and LF so packet text stays on one log line; null gives an empty string.
        /// </summary>
        private static string Safe(string s)
            => s?.Replace("\r", "\\r").Replace("\n", "\\n") ?? string.Empty;
        /// <summary>
        /// One-slot semaphore handed to the run-context runner.
        /// </summary>
        private readonly SemaphoreSlim _runGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Overrides may be null and are passed as they are to the dependency factory.
        /// </summary>
        internal PaymentFunc(MainForm mForm, LegacyPaymentOverrides overrides = null)
        {
            _mainForm = mForm;
            _runContextCoordinator = new LegacyRunContextRunner<LegacyPaymentRunContext>(_runGate);
            // The CRC delegate is a lambda, so _mainForm.ExFunc is looked up each time a CRC is
            // computed, not when the dependencies are built.
            var dependencies = LegacyPaymentDependencyFactory.Create(
                data => _mainForm.ExFunc.CalculateCrc16Ccitt(data),
                logger,
                overrides);
            _paymentProtocolService = dependencies.PaymentProtocolService;
            _transportOrchestrator = dependencies.TransportOrchestrator;
            _sessionCoordinator = dependencies.SessionCoordinator;
            _terminalSessionRuntimeCoordinator = dependencies.TerminalSessionRuntimeCoordinator;
            _subnetScanCoordinator = dependencies.SubnetScanCoordinator;
            _subnetScanExecutionCoordinator = dependencies.SubnetScanExecutionCoordinator;
            _packetStateReducer = dependencies.PacketStateReducer;
            _requestUpdateCoordinator = dependencies.RequestUpdateCoordinator;
            _connectionFailureCoordinator = dependencies.ConnectionFailureCoordinator;
            _terminalIdentityCoordinator = dependencies.TerminalIdentityCoordinator;
            _firstResponseCoordinator = dependencies.FirstResponseCoordinator;
            _packetLoopCoordinator = dependencies.PacketLoopCoordinator;
            _packetBuildCoordinator = dependencies.PacketBuildCoordinator;
            _confirmPolicyCoordinator = dependencies.ConfirmPolicyCoordinator;
            _packetClassificationCoordinator = dependencies.PacketClassificationCoordinator;
            _messageDataCoordinator = dependencies.MessageDataCoordinator;
            _packetParseCoordinator = dependencies.PacketParseCoordinator;
            _packetFrameCoordinator = dependencies.PacketFrameCoordinator;
            _packetAssemblyCoordinator = dependencies.PacketAssemblyCoordinator;
            _sessionPreparationCoordinator = dependencies.SessionPreparationCoordinator;
            _initialPacketCoordinator = dependencies.InitialPacketCoordinator;
            _packetProcessingCoordinator = dependencies.PacketProcessingCoordinator;
        }

        /// <summary>
        /// Besides returning the data packet, this stores the assembled confirm packet in the run
        /// context. The confirm packet is overwritten even when assembly fails, and dataPacket
        /// always takes the assembler's result.
        /// </summary>
        internal bool GetDataPacket(ref PaymentProcessInfo paymentProcInfo, ref byte[] dataPacket)
        {
            // A new assembly context is built for each call, so the coordinator sees the terminal
            // id as it is at this moment.
            var assembly = _packetAssemblyCoordinator.TryAssemble(paymentProcInfo, CreatePacketAssemblyContext());
            // The later first-response handling and the confirm send both read this stored confirm
            // packet.
            _confirmPacket = assembly.ConfirmPacket;
            dataPacket = assembly.DataPacket;
            return assembly.Success;
        }

        /// <summary>
        /// TerminalId is copied by value when the context is built, so later changes to _terminalId
        /// do not reach a context that already exists.
        /// </summary>
        private LegacyPaymentPacketAssemblyContext CreatePacketAssemblyContext()
            => new LegacyPaymentPacketAssemblyContext
            {
                BuildData = _packetBuildCoordinator.BuildData,
                BuildPacket = _packetBuildCoordinator.BuildPacket,
                Hex = bytes => Hex(bytes, -1),
                Safe = Safe,
                TerminalId = _terminalId
            };

        /// <summary>
        /// The parse coordinator gets the checksum, field and response helpers below, each of which
        /// logs any exception and returns false, plus the classifier.
        /// </summary>
        internal PaymentPacketInfo CheckPacket(string packetData, ref PaymentProcessInfo paymentProcInfo)
            => _packetParseCoordinator.Parse(
                packetData,
                paymentProcInfo,
                new LegacyPaymentPacketParseContext
                {
                    TryGetPacketChecksum = TryGetPacketChecksum,
                    TryGetDataFields = TryGetDataFields,
                    TryCheckResponse = TryCheckResponse,
                    ClassifyPacket = _packetClassificationCoordinator.Classify
                });

        /// <summary>
        /// Decides through the confirm policy whether the received packet should be answered with
        /// the confirm packet.
        /// </summary>
        internal bool GetConfirmPacketSendStatus(ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo, string rawPacket)
            => _confirmPolicyCoordinator.ShouldSendConfirm(paymentProcInfo, ppInfo, rawPacket);

        /// <summary>
        /// Applies the parsed packet's message data to the update request through the message data
        /// coordinator.
        /// </summary>
        internal bool UpdateMessageData(ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo, ref UpdatePaymentTerminalRequest paymentUpdateReq)
            => _messageDataCoordinator.Apply(paymentProcInfo, ppInfo, paymentUpdateReq);

        /// <summary>
        /// Packet classification is also passed to CheckPacket as ClassifyPacket.
        /// </summary>
        internal PaymentPacketInfo GetPacketTypeForPaymentType(ref PaymentProcessInfo paymentProcInfo, ref PaymentPacketInfo ppInfo)
            => _packetClassificationCoordinator.Classify(paymentProcInfo, ppInfo);

        /// <summary>
        /// Returns 1 or -1. If the frame coordinator adds a frame, the framed packet is sent with a
        /// 60000 ms timeout, giving 1 on success and -1 on failure. If no frame is added, nothing
        /// is sent and the result is 1. Any exception is logged and gives -1.
        /// </summary>
        private int SendPacket(byte[] packetData, bool updatePacket = false)
        {
            try
            {
                if (_packetFrameCoordinator.TryAddFrame(ref packetData))
                    return _transportOrchestrator.TrySend(_sSock, packetData, 60000, out int _) ? 1 : -1;

                return 1;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return -1;
            }
        }

        /// <summary>
        /// This and the following Try helpers turn protocol-service exceptions into a false result
        /// with a Fatal log, so a bad packet cannot throw through the parse pipeline.
        /// </summary>
        internal bool TryGetTerminalId(string data, out string terminalId)
        {
            try
            {
                return _paymentProtocolService.TryGetTerminalId(data, out terminalId);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                // The out value is set to empty on failure because C# requires it to be assigned
                // before the method returns.
                terminalId = string.Empty;
                return false;
            }
        }

        internal bool TrySetPacketTerminalId(byte[] confirmPacket, string terminalId)
        {
            try
            {
                return _paymentProtocolService.TrySetPacketTerminalId(confirmPacket, terminalId);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        internal bool TryGetPacketChecksum(string packetData, out string checksum)
        {
            try
            {
                return _paymentProtocolService.TryGetPacketChecksum(packetData, out checksum);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                checksum = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// The field parser fills ppInfo in place; the two Info logs report its field count, 0 when
        /// Data is null, and its response fields.
        /// </summary>
        internal bool TryGetDataFields(string packetData, PaymentPacketInfo ppInfo)
        {
            try
            {
                var parsed = _paymentProtocolService.TryParseDataFields(packetData, ppInfo);
                int n = ppInfo.Data?.Count ?? 0;

                logger.Info($"[PARSE] Fields={n} HasResp={ppInfo.HasResponse}");
                logger.Info(
                    $"[PARSE] Fields={n} Resp={ppInfo.HasResponse} " +
                    $"Code={ppInfo.ResponseCode} Msg=\"{ppInfo.ResponseMessage ?? string.Empty}\"");

                // The parser's own result is returned; logging does not change it.
                return parsed;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// ppInfo.Accepted is written from the out value even when evaluation reports false.
        /// </summary>
        internal bool TryCheckResponse(PaymentPacketInfo ppInfo)
        {
            try
            {
                var evaluated = _paymentProtocolService.TryEvaluateResponse(ppInfo, out var accepted);
                ppInfo.Accepted = accepted;
                return evaluated;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Only reports whether the protocol service sees the text as a packet payload; nothing is
        /// stored.
        /// </summary>
        internal bool ParsePacket(string packetData)
        {
            try
            {
                return _paymentProtocolService.IsPacketPayload(packetData);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// The decision depends only on the MainForm mode and the payment type string.
        /// </summary>
        private bool ShouldScanSubnet(PaymentProcessInfo paymentProcInfo)
            => LegacyTerminalExecutionContext.ShouldScanPaymentSubnet(
                _mainForm.Mode,
                paymentProcInfo.PaymentTypeStr);

        /// <summary>
        /// The socket error is written to the run context even on success, so it always reflects
        /// the latest attempt.
        /// </summary>
        private bool TryConnectToEndpoint(IPEndPoint remoteEp, int timeoutMs, out Socket socket)
        {
            var success = _transportOrchestrator.TryConnectToEndpoint(
                remoteEp,
                timeoutMs,
                out socket,
                out var lastSocketError);

            _lastSocketError = lastSocketError;
            return success;
        }

        private List<IPAddress> ScanSubnet(IPAddress baseIp, int port, Action<int> reportProgress, Action<IPAddress> reportHit)
            => _transportOrchestrator.ScanSubnet(baseIp, port, reportProgress, reportHit);

        /// <summary>
        /// If preparation fails, the method returns without further logging here; the preparation
        /// coordinator has its own status callback. A null endpoint after a successful preparation
        /// is logged and marked as an error. Any exception is logged, shown as an error status and,
        /// in Terminal mode, ends the program.
        /// </summary>
        internal async Task ProcessPayment(PaymentProcessInfo paymentProcInfo)
        {
            try
            {
                // Endpoint resolution is handed to the preparer as a callback, so resolution
                // failures are handled inside preparation.
                var preparation = _sessionPreparationCoordinator.TryPrepare(
                    paymentProcInfo,
                    new LegacyPaymentTerminalSessionPreparationContext
                    {
                        WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                        TryResolveRemoteEndpoint = TryResolveRemoteEndpoint
                    });
                if (!preparation.Success)
                    return;

                var remoteEp = preparation.RemoteEndpoint;
                if (remoteEp == null)
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("[NET][ERR] Session preparation returned null endpoint.");
                    return;
                }

                int resolvedPort = preparation.ResolvedPort;
                var paymentUpdateReq = preparation.UpdateRequest;
                var paymentUpdateRes = preparation.UpdateResponse;

                // The first context says how to connect: timeout, connect function and whether to
                // scan the subnet. The second says what to do on failure, on success and after the
                // session ends.
                await _terminalSessionRuntimeCoordinator.RunAsync(
                    remoteEp,
                    resolvedPort,
                    new LegacyTerminalConnectionPolicyContext
                    {
                        WriteConnectLogItem = () => _mainForm.WriteLogItem(LogFlag.PaymentTerminalConnect),
                        LogConnectAttempt = endpoint => logger.Info($"[NET] Connecting to {endpoint}"),
                        ConnectionTimeoutMs = Define.PaymentTerminalConnectionTimeout,
                        TryConnect = TryConnectToEndpoint,
                        ShouldScanSubnet = () => ShouldScanSubnet(paymentProcInfo),
                        RunSubnetScanAsync = ScanSubnetAfterConnectionFailureAsync
                    },
                    new LegacyTerminalSessionExecutionContext
                    {
                        SetConnectionState = (connected, socket) =>
                        {
                            // Connection state and socket are written together, so later Send and
                            // Close calls use the socket from the connect that just happened.
                            _paymentProcess = connected;
                            _sSock = socket;
                        },
                        HandleConnectionFailureAsync = () => HandleConnectionFailureAsync(
                            paymentProcInfo,
                            paymentUpdateReq,
                            paymentUpdateRes),
                        RunConnectedSessionAsync = async () =>
                        {
                            // The session result overwrites the process flag, and
                            // ExitAfterSessionAsync then passes that flag as the completion state,
                            // so its lambda must keep reading _paymentProcess when it runs and not
                            // when the context is built.
                            var continueProcessing = await RunConnectedTerminalSessionAsync(
                                paymentProcInfo,
                                paymentUpdateReq,
                                paymentUpdateRes);
                            _paymentProcess = continueProcessing;
                        },
                        ExitAfterSessionAsync = () => HandleConnectedSessionExitAsync(_paymentProcess)
                    });
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                // Only Terminal mode exits the program after an exception; other modes simply
                // return.
                if (_mainForm.Mode == ModeFlag.Terminal)
                    await _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, null);
            }
        }

        /// <summary>
        /// Static, because it needs only the IP address and port from the process info.
        /// </summary>
        private static bool TryResolveRemoteEndpoint(PaymentProcessInfo paymentProcInfo, out IPEndPoint remoteEp, out int port)
            => LegacyTerminalEndpointResolver.TryResolve(paymentProcInfo.IpAddress, paymentProcInfo.Port, out remoteEp, out port);

        /// <summary>
        /// The runner reports progress in the header and writes UI log lines. It forces the UI
        /// visible when the scan starts or warns, and uses ScanSubnet to probe addresses.
        /// </summary>
        private async Task ScanSubnetAfterConnectionFailureAsync(IPEndPoint remoteEp, int resolvedPort)
        {
            await _subnetScanExecutionCoordinator.RunAsync(
                remoteEp,
                resolvedPort,
                new LegacyTerminalSubnetScanRunnerContext
                {
                    LogConnectFailure = endpoint => logger.Info(
                        "[NET][SCAN] start endpoint={Endpoint} reason={Reason}",
                        endpoint,
                        _lastSocketError),
                    LogScanHit = (foundIp, port) => logger.Info("[NET][SCAN] hit endpoint={Endpoint}", $"{foundIp}:{port}"),
                    ShowScanStartUi = () =>
                    {
                        _mainForm.SetForceUiVisibleForManual(true);
                        _mainForm.UiVisibilityService?.ForceShow(_mainForm, "manual:terminal-scan-start");
                    },
                    ShowScanWarningUi = () =>
                    {
                        _mainForm.SetForceUiVisibleForManual(true);
                        _mainForm.UiVisibilityService?.ForceShow(_mainForm, "manual:terminal-scan-warning");
                    },
                    BeginHeaderProgress = _mainForm.BeginHeaderProgress,
                    EndHeaderProgress = _mainForm.EndHeaderProgress,
                    AppendUiLogLineAsync = _mainForm.AppendUiLogLineAsync,
                    ScanSubnet = ScanSubnet,
                    ReportHeaderProgress = _mainForm.ReportHeaderProgress
                });
        }

        /// <summary>
        /// The failure is logged with the endpoint and request ids and marked as an error. The
        /// request status is then set to EXT_TIMEOUT before the coordinator sends the update and
        /// picks one of the two exit callbacks.
        /// </summary>
        private async Task HandleConnectionFailureAsync(
            PaymentProcessInfo paymentProcInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq,
            UpdatePaymentTerminalResponse paymentUpdateRes)
        {
            logger.Warn(
                "[NET] ConnectFailed endpoint={Endpoint} error={SocketError} terminalType={TerminalType} paymentType={PaymentType} idRequest={IdRequest} idConnection={IdConnection}",
                $"{paymentProcInfo.IpAddress}:{paymentProcInfo.Port}", _lastSocketError,
                paymentProcInfo.TerminalTypeStr, paymentProcInfo.PaymentTypeStr,
                paymentProcInfo.IdRequest, paymentProcInfo.IdConnection);
            _mainForm.WriteLogItemStatus(LogFlag.Error);

            // Must be set before HandleAsync, because the update lambda sends this same request
            // object.
            paymentUpdateReq.StatusCode = "EXT_TIMEOUT";

            // The bool selects the Terminal-mode exit, which passes the last socket error to
            // ExitPrg, over the plain ExitPrg(false).
            await _connectionFailureCoordinator.HandleAsync(
                () => _mainForm.UpdatePaymentRequestAsync(paymentProcInfo, paymentUpdateReq, paymentUpdateRes),
                _mainForm.Mode == ModeFlag.Terminal,
                () => _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, _lastSocketError),
                () => _mainForm.ExitPrg(false));
        }

        /// <summary>
        /// Marks the connection as successful, then runs the session. RunContext is passed
        /// directly, so the session coordinator and these callbacks share the same socket, flags
        /// and buffer.
        /// </summary>
        private async Task<bool> RunConnectedTerminalSessionAsync(
            PaymentProcessInfo paymentProcInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq,
            UpdatePaymentTerminalResponse paymentUpdateRes)
        {
            _mainForm.WriteLogItemStatus(LogFlag.Success);
            return await _sessionCoordinator.RunAsync(new LegacyPaymentTerminalSessionContext
            {
                RunContext = RunContext,
                TransportOrchestrator = _transportOrchestrator,
                TrySendInitialPacketAsync = () => TrySendInitialPacketAsync(
                    paymentProcInfo,
                    paymentUpdateReq,
                    paymentUpdateRes),
                HandleReceivedPacketAsync = (packetDataText, packetIndex) => HandleReceivedPacketAsync(
                    packetDataText,
                    packetIndex,
                    paymentProcInfo,
                    paymentUpdateReq,
                    paymentUpdateRes),
                HandleReceiveTimeoutAsync = () => HandleReceiveTimeoutAsync(
                    paymentProcInfo,
                    paymentUpdateReq,
                    paymentUpdateRes),
                CloseSocket = CloseSocketIfNeeded
            });
        }

        /// <summary>
        /// Initial-packet building, framing, sending and the pre-send update are all done by the
        /// initial packet coordinator through the context below.
        /// </summary>
        private async Task<bool> TrySendInitialPacketAsync(
            PaymentProcessInfo paymentProcInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq,
            UpdatePaymentTerminalResponse paymentUpdateRes)
        {
            return await _initialPacketCoordinator.TrySendAsync(
                paymentProcInfo,
                paymentUpdateReq,
                paymentUpdateRes,
                CreateInitialPacketContext());
        }

        /// <summary>
        /// A new context for each initial send; its lambdas read _sSock and other run state only
        /// when they are invoked.
        /// </summary>
        private LegacyPaymentInitialPacketContext CreateInitialPacketContext()
            => new LegacyPaymentInitialPacketContext
            {
                WriteLogItem = flag => _mainForm.WriteLogItem(flag),
                WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                TryBuildDataPacket = processInfo =>
                {
                    // Starts from an empty array; GetDataPacket replaces it and also stores the
                    // confirm packet in the run context.
                    var dataPacket = Array.Empty<byte>();
                    var built = GetDataPacket(ref processInfo, ref dataPacket);
                    return (built, dataPacket);
                },
                Hex = payload => Hex(payload),
                ApplyPacketFrame = payload =>
                {
                    // The TryAddFrame result is ignored, so the payload comes back either framed
                    // or unchanged.
                    var framed = payload;
                    _packetFrameCoordinator.TryAddFrame(ref framed);
                    return framed;
                },
                SendUpdateAndCheckTimeoutAsync = (processInfo, updateRequest, updateResponse) => _requestUpdateCoordinator.IsTimedOutAsync(
                    () => _mainForm.UpdatePaymentRequestAsync(processInfo, updateRequest, updateResponse),
                    () => updateResponse.Timeout),
                SendPacket = payload => Send(_sSock, payload)
            };

        /// <summary>
        /// Closes the socket stored in the run context by SetConnectionState.
        /// </summary>
        private void CloseSocketIfNeeded()
            => _transportOrchestrator.Close(_sSock);

        /// <summary>
        /// In Terminal mode a receive log item is written, and ExitPrg gets the completion flag and
        /// the last socket error; in other modes the exit takes no session details.
        /// </summary>
        private async Task HandleConnectedSessionExitAsync(bool processComplete)
        {
            if (_mainForm.Mode == ModeFlag.Terminal)
            {
                _mainForm.WriteLogItem(LogFlag.PaymentTerminalRecvData);
                await _mainForm.ExitPrg(false, _mainForm.Mode, processComplete, _mainForm.CurrentLanguage, _lastSocketError);
                return;
            }

            await _mainForm.ExitPrg(false);
        }

        /// <summary>
        /// All per-packet work is done by the processing coordinator; this method only wires run
        /// state and MainForm actions into its context.
        /// </summary>
        private async Task<bool> HandleReceivedPacketAsync(
            string packetDataText,
            int packetIndex,
            PaymentProcessInfo paymentProcInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq,
            UpdatePaymentTerminalResponse paymentUpdateRes)
        {
            return await _packetProcessingCoordinator.HandleAsync(
                packetDataText,
                packetIndex,
                paymentProcInfo,
                paymentUpdateReq,
                paymentUpdateRes,
                new LegacyPaymentPacketProcessingContext
                {
                    Safe = Safe,
                    Hex = data => Hex(data),
                    GetPacketBuffer = _responseData.GetBuffer,
                    TryHandleFirstResponsePacket = TryHandleFirstResponsePacket,
                    WriteReceiveLog = () => _mainForm.WriteLogItem(LogFlag.PaymentTerminalRecvData),
                    ParsePacket = CheckPacket,
                    GetConfirmPacketSendStatus = GetConfirmPacketSendStatus,
                    UpdateProcessContinuation = keepProcessing => _paymentProcess &= keepProcessing,
                    GetConfirmPacket = () => _confirmPacket,
                    SendConfirmPacket = () => Send(_sSock, _confirmPacket),
                    WriteConfirmLog = () => _mainForm.WriteLogItem(LogFlag.PaymentTerminalConfirmData),
                    SendUpdateAsync = (processInfo, updateReq, updateRes) => _mainForm.UpdatePaymentRequestAsync(
                        processInfo,
                        updateReq,
                        updateRes),
                    UpdateMessageData = ApplyMessageData
                });
        }

        /// <summary>
        /// Adapts UpdateMessageData to a void delegate with by-value parameters; the bool result is
        /// dropped.
        /// </summary>
        private void ApplyMessageData(
            PaymentProcessInfo paymentProcInfo,
            PaymentPacketInfo paymentPacketInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq)
        {
            UpdateMessageData(ref paymentProcInfo, ref paymentPacketInfo, ref paymentUpdateReq);
        }

        /// <summary>
        /// The coordinator works on a snapshot of the first-response flag, confirm packet and
        /// terminal id and may change them. The three values are copied back afterwards; without
        /// this, its changes would be lost. StopProcessing writes the process flag directly.
        /// </summary>
        private bool TryHandleFirstResponsePacket(string packetDataText)
        {
            var firstResponseState = new LegacyPaymentFirstResponseContext
            {
                IsFirstResponse = _firstResponse,
                ConfirmPacket = _confirmPacket,
                TerminalId = _terminalId,
                WriteDeviceIdLog = () => _mainForm.WriteLogItem(LogFlag.PaymentTerminalDeviceId),
                WriteLogItemStatusSuccess = () => _mainForm.WriteLogItemStatus(LogFlag.Success),
                WriteLogItemStatusError = () => _mainForm.WriteLogItemStatus(LogFlag.Error),
                StopProcessing = () => _paymentProcess = false,
                Hex = packet => Hex(packet),
                ParseTerminalId = payload => TryGetTerminalId(payload, out var tid)
                    ? (true, tid)
                    : (false, string.Empty),
                TrySetPacketTerminalId = TrySetPacketTerminalId,
                UpdatePacket = UpdateConfirmPacket
            };

            var handled = _firstResponseCoordinator.TryHandle(packetDataText, firstResponseState);
            _firstResponse = firstResponseState.IsFirstResponse;
            _confirmPacket = firstResponseState.ConfirmPacket;
            _terminalId = firstResponseState.TerminalId;

            return handled;
        }

        /// <summary>
        /// After a wait timeout, a synchronous probe of up to 3000 ms is tried first. If the buffer
        /// is still empty, processing stops, and only the Sale payment type on one terminal type
        /// also reports EXT_DATA_ERROR before that. If the probe got data, the process flag is left
        /// as it was.
        /// </summary>
        private async Task HandleReceiveTimeoutAsync(
            PaymentProcessInfo paymentProcInfo,
            UpdatePaymentTerminalRequest paymentUpdateReq,
            UpdatePaymentTerminalResponse paymentUpdateRes)
        {
            logger.Warn("[RECV] WaitOne timeout. Probing sync receive.");
            ProbeSyncReceive();

            if (_responseData.GetLength() == 0)
            {
                if (paymentProcInfo.TerminalType == TerminalType.Pax && paymentProcInfo.PaymentType == PaymentType.Sale)
                {
                    paymentUpdateReq.StatusCode = "EXT_DATA_ERROR";
                    // The timeout result is ignored here; processing stops in either case.
                    await _requestUpdateCoordinator.IsTimedOutAsync(
                        () => _mainForm.UpdatePaymentRequestAsync(paymentProcInfo, paymentUpdateReq, paymentUpdateRes),
                        () => paymentUpdateRes.Timeout);
                }

                _paymentProcess = false;
            }
        }

        /// <summary>
        /// On success the received buffer is logged as a byte count, hex and escaped text; a closed
        /// peer or no data gives false.
        /// </summary>
        private bool Receive(Socket client, int timeoutMs)
        {
            if (_transportOrchestrator.TryReceive(client, timeoutMs, _responseData))
            {
                var buf = _responseData.GetBuffer();
                logger.Debug($"[RECV] BYTES={buf.Length}");
                logger.Debug("[RECV] HEX  =" + Hex(buf));
                logger.Debug("[RECV] TEXT =\"" + Safe(_responseData.GetString()) + "\"");
                return true;
            }

            logger.Debug("[RECV] Peer closed or no data.");
            return false;
        }

        /// <summary>
        /// A null or empty payload is refused with an error status before any send. The send uses a
        /// 60000 ms timeout, and its failure also sets the error status. Exceptions are logged and
        /// give false without a status change.
        /// </summary>
        private bool Send(Socket sock, byte[] data)
        {
            try
            {
                var buf = data;
                if (buf == null || buf.Length == 0)
                {
                    logger.Fatal("stage=payment_send code=EMPTY_PAYLOAD");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    return false;
                }

                logger.Debug($"[SEND] BYTES={buf.Length}");
                logger.Debug("[SEND] HEX  =" + Hex(buf));

                if (!_transportOrchestrator.TrySend(sock, buf, 60000, out int n))
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    return false;
                }

                logger.Debug($"[SEND] Sent={n} bytes");

                // ASCII decoding turns any byte above 0x7F into '?', so the STR log is readable
                // text only for ASCII packets.
                var str = Encoding.ASCII.GetString(buf);
                logger.Debug("[SEND] STR =\"" + Safe(str) + "\"");
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Encodes the text as ASCII, where non-ASCII characters become '?', logs it, and passes
        /// the bytes to the byte overload, which handles empty payloads and send failures.
        /// </summary>
        private bool Send(Socket sock, string data)
        {
            try
            {
                var buf = Encoding.ASCII.GetBytes(data);
                logger.Debug("[SEND] STR =\"" + Safe(data) + "\"");
                logger.Debug($"[SEND] BYTES={buf.Length}");
                logger.Debug("[SEND] HEX  =" + Hex(buf));
                return Send(sock, buf);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "stage=payment_send code=SEND_FAIL");
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                return false;
            }
        }

        /// <summary>
        /// Uses the run context socket with a 3000 ms timeout and logs only when data arrives; the
        /// caller checks the buffer length afterwards.
        /// </summary>
        private void ProbeSyncReceive()
        {
            if (_transportOrchestrator.TryProbeReceive(_sSock, 3000, _responseData))
            {
                var b = _responseData.GetBuffer();
                logger.Debug($"[PROBE] SYNC BYTES={b.Length}");
                logger.Debug("[PROBE] HEX =" + Hex(b));
            }
        }

        /// <summary>
        /// Writes fixed lines to the log; any exception while logging is swallowed so it cannot
        /// break the run.
        /// </summary>
        private void LogDefineSnapshot()
        {
            try
            {
                logger.Info("[DEF] STX=02 ETX=03 DataPartLen=4");
                logger.Info("[DEF] VER=01 INGENICO=B0");
                logger.Info("[DEF] PAX0=B0 PAX1=B1 PAX2=B2");
                logger.Info("[DEF] ActivityCRC=0000 IngenicoConfirmCRC=A5A5");
                logger.Info("[DEF] TerminalIdStart=5 Len=8");
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "sale" gives None; null also falls to the
        /// default and gives None.
        /// </summary>
        internal PaymentType GetPaymentType(string paymentTypeStr)
        {
            try
            {
                switch (paymentTypeStr)
                {
                    case "SALE": return PaymentType.Sale;
                    case "REVERSAL": return PaymentType.Reversal;
                    case "REFUND": return PaymentType.Refund;
                    case "SUBTOTAL": return PaymentType.Subtotal;
                    case "TOTAL": return PaymentType.Total;
                    case "HOST_HANDSHAKE": return PaymentType.HostHandshake;
                    case "TERMINAL_REBOOT": return PaymentType.TerminalReboot;
                    case "LAST_TRANSACTION": return PaymentType.LastTransaction;
                    case "POS_HANDSHAKE": return PaymentType.PosHandshake;
                    case "INFO": return PaymentType.Info;
                    case "HANDSHAKE": return PaymentType.Handshake;
                    default: return PaymentType.None;
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return PaymentType.None;
            }
        }

        /// <summary>
        /// The runner receives the work, a callback that installs the run context and an error
        /// handler that returns false. The work returns true once ProcessPayment finishes, and
        /// ProcessPayment catches its own exceptions, so false comes only from failures the runner
        /// passes to the handler.
        /// </summary>
        internal async Task<bool> StartThread(PaymentProcessInfo paymentProcInfo)
        {
            return await _runContextCoordinator.RunAsync(
                async runContext =>
                {
                    logger.Info($"[BOOT] TerminalType={paymentProcInfo.TerminalType} PaymentType={paymentProcInfo.PaymentType} Amount={paymentProcInfo.Amount} Invoice={paymentProcInfo.InvoiceNum}");
                    LogDefineSnapshot();
                    var localProcInfo = paymentProcInfo;
                    _mainForm.WriteLogItem(LogFlag.PaymentTerminalInit);
                    await ProcessPayment(localProcInfo);
                    return true;
                },
                runContext => _activeRunContext = runContext,
                ex =>
                {
                    logger.Fatal(ex);
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    return Task.FromResult(false);
                });
        }

        /// <summary>
        /// Frames the packet in place through ref; used as the first-response context's
        /// UpdatePacket, and whether a frame was added is not checked.
        /// </summary>
        private void UpdateConfirmPacket(ref byte[] packet)
        {
            _packetFrameCoordinator.TryAddFrame(ref packet);
        }

    }
}
