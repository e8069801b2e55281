using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;
using QuataVik.Services.Legacy.Protocol;
using Newtonsoft.Json;

namespace QuataVik.Legacy.Fiskal
{
    internal partial class FiskalProFunc
    {
        /// <summary>
        /// Written between consecutive packets in the sent and received traffic logs so that
        /// individual exchanges can be told apart. Omitted after the packet flagged as last.
        /// </summary>
        private static readonly byte[] SeparatorBytes = { 0x7C, 0x23, 0x23, 0x7C };
        private readonly MainForm _mainForm;
        private readonly LegacyRunContextRunner<LegacyFiskalRunContext> _runContextCoordinator;
        private LegacyFiskalRunContext? _activeRunContext;
        private readonly LegacyFiskalTerminalTransportOrchestrator _transportOrchestrator;
        private readonly LegacyFiskalPosSessionCoordinator _sessionCoordinator;
        private readonly LegacyTerminalConnectionAndScanCoordinator _connectionAndScanCoordinator;
        private readonly LegacyTerminalSessionRuntimeCoordinator _terminalSessionRuntimeCoordinator;
        private readonly LegacyTerminalSubnetScanCoordinator _subnetScanCoordinator;
        private readonly LegacyTerminalSubnetScanRunner _subnetScanExecutionCoordinator;
        private readonly LegacyTerminalRequestUpdateRunner _requestUpdateCoordinator;
        private readonly LegacyFiskalCommandInterpreter _commandInterpreter;
        private readonly LegacyFiskalCommandExecutionCoordinator _commandExecutionCoordinator;
        private readonly LegacyTerminalConnectionFailureHandler _connectionFailureCoordinator;
        private readonly LegacyFiskalPosSessionPreparationCoordinator _sessionPreparationCoordinator;
        private readonly LegacyFiskalPosUpdateClosureCoordinator _posUpdateClosureCoordinator;
        private readonly LegacyFiskalRunProcessCoordinator _runProcessCoordinator;

        /// <summary>
        /// Builds the callback bundle for one run. It is rebuilt per run so that every lambda reads
        /// the socket and error state through RunContext, which is the current run's context.
        /// </summary>
        private LegacyFiskalRunProcessContext CreateRunProcessContext(PosProcessInfo posProcessInfo)
        {
            return new LegacyFiskalRunProcessContext
            {
                Commands = new LegacyFiskalRunCommandsContext
                {
                    LoadRequestDataAsync = LoadRequestDataAsync,
                    WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                    TryResolveRemoteEndpoint = (PosProcessInfo info, out IPEndPoint? remoteEp, out int port) => TryResolveRemoteEndpoint(info, out remoteEp, out port),
                    ExitAsync = () => _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, _lastSocketError),
                    WriteConnectLogItem = () => _mainForm.WriteLogItem(LogFlag.PaymentTerminalConnect),
                    LogConnectAttempt = endpoint => logger.Info("posConnect: trying to connect to {0}", endpoint),
                    ConnectionTimeoutMs = Define.PosConnectionTimeout,
                    TryConnect = TryConnectToEndpoint,
                    ShouldScanSubnet = () => ShouldScanSubnet(posProcessInfo),
                    RunSubnetScanAsync = ScanSubnetAfterConnectionFailureAsync,
                    SetConnectionState = (isConnected, socket) =>
                    {
                        _isConnected = isConnected;
                        _sSock = socket;
                    },
                    HandleConnectionFailureAsync = (PosProcessInfo info, UpdatePosRequest request, UpdatePosResponse response) =>
                        HandlePosConnectionFailureAsync(info, request, response),
                    RunConnectedSessionAsync = (info, data, request, response) => RunConnectedPosSessionAsync(info, data, request, response),
                    ExitAfterSessionAsync = ExitAfterPosSessionAsync
                },
                WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                ShouldExitAfterRunFailure = () => _mainForm.Mode == ModeFlag.ProcessFiskalPro,
                ExitAfterRunFailureAsync = () => _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, null)
            };
        }

        /// <summary>
        /// Returns whether the main form filled requestDataResponse. A fresh empty request object
        /// is sent on every call.
        /// </summary>
        private async Task<bool> LoadRequestDataAsync(PosProcessInfo posProcessInfo, GetRequestDataResponse requestDataResponse)
        {
            GetRequestDataRequest request = new GetRequestDataRequest();
            if (await _mainForm.GetPosRequestDataAsync(posProcessInfo, request, requestDataResponse))
            {
                return true;
            }

            return false;
        }

        private static bool TryResolveRemoteEndpoint(PosProcessInfo posProcessInfo, out IPEndPoint? remoteEp, out int port)
        {
            return LegacyTerminalEndpointResolver.TryResolve(posProcessInfo.IpAddress, posProcessInfo.Port, out remoteEp, out port);
        }

        private async Task ScanSubnetAfterConnectionFailureAsync(IPEndPoint remoteEp, int resolvedPort)
        {
            await _subnetScanExecutionCoordinator.RunAsync(
                remoteEp,
                resolvedPort,
                new LegacyTerminalSubnetScanRunnerContext
                {
                    LogConnectFailure = endpoint => logger.Debug("posConnect: connect failed for {0}. Scanning subnet.", endpoint),
                    LogScanHit = (ip, port) => logger.Debug("posConnect: found terminal at {0}:{1}", ip, port),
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
        /// Marks the update request as a timeout before reporting it. Only in Terminal mode does
        /// the failure handler also receive the exit callback's flag as true.
        /// </summary>
        private async Task HandlePosConnectionFailureAsync(
            PosProcessInfo posProcessInfo,
            UpdatePosRequest posUpdateReq,
            UpdatePosResponse posUpdateRes)
        {
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            // This status code must be set before UpdatePosRequestAsync runs inside HandleAsync,
            // because that call sends the request object as it is.
            posUpdateReq.StatusCode = "EXT_TIMEOUT";
            await _connectionFailureCoordinator.HandleAsync(
                () => _mainForm.UpdatePosRequestAsync(posProcessInfo, posUpdateReq, posUpdateRes),
                _mainForm.Mode == ModeFlag.Terminal,
                () => _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, _lastSocketError),
                null);
        }

        private async Task RunConnectedPosSessionAsync(
            PosProcessInfo posProcessInfo,
            GetRequestDataResponse requestDataResponse,
            UpdatePosRequest posUpdateReq,
            UpdatePosResponse posUpdateRes)
        {
            await _sessionCoordinator.RunAsync(
                new LegacyFiskalPosSessionContext
                {
                    PosProcessInfo = posProcessInfo,
                    RequestDataResponse = requestDataResponse,
                    TrySendPosInitStatusAsync = () => TrySendPosInitStatusAsync(posProcessInfo, posUpdateReq, posUpdateRes),
                    HandleCommandAsync = HandleCommand,
                    CloseAfterFailAsync = CloseAfterFail,
                    CloseAfterSuccessAsync = CloseAfterSuccess,
                    IsFinalized = IsSessionFinalized,
                    WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                    FastLog = logger
                });
        }

        /// <summary>
        /// Reports to the main system that the device was reached before any fiscal command is
        /// sent. The session coordinator receives the send result.
        /// </summary>
        private async Task<bool> TrySendPosInitStatusAsync(
            PosProcessInfo posProcessInfo,
            UpdatePosRequest posUpdateReq,
            UpdatePosResponse posUpdateRes)
        {
            _mainForm.WriteLogItem(LogFlag.PosSendDataStart);
            posUpdateReq.StatusCode = "EXT_TERMINAL_SEND";
            logger.Info("posConnect: connected to device, sending info back");
            bool result = await _mainForm.UpdatePosRequestAsync(posProcessInfo, posUpdateReq, posUpdateRes);
            logger.Info("posUpdateRequest: result of sending info back: {0}", result);
            return result;
        }

        /// <summary>
        /// In ProcessFiskalPro mode the program is not exited here. Exit is left to the closure
        /// path.
        /// </summary>
        private async Task ExitAfterPosSessionAsync()
        {
            if (_mainForm.Mode != ModeFlag.ProcessFiskalPro)
            {
                await _mainForm.ExitPrg(false);
            }
        }

        private void CloseSocketIfNeeded()
        {
            _transportOrchestrator.Close(_sSock);
        }

        /// <summary>
        /// The getters copy the sent and received logs with ToArray at call time. The warning
        /// dictionary is serialized when GetWarningJson runs, so a null store serializes as JSON
        /// null.
        /// </summary>
        private LegacyFiskalPosUpdateClosureContext CreatePosUpdateClosureContext()
        {
            return new LegacyFiskalPosUpdateClosureContext
            {
                SendUpdateAsync = (processInfo, request, response) => _mainForm.UpdatePosRequestAsync(processInfo, request, response),
                WriteRequestJsonFileAsync = async (fileName, requestJson) => await _mainForm.IoFunc.WriteRequestJSONFile(fileName, requestJson),
                GetSentData = () => _sentBuffer.ToArray(),
                GetReceivedData = () => _receivedBuffer.ToArray(),
                GetWarningJson = () => JsonConvert.SerializeObject(_warning),
                TryFinalize = TryFinalizeSession,
                CloseSocketIfNeeded = CloseSocketIfNeeded,
                WriteLogItemStatus = _mainForm.WriteLogItemStatus,
                WriteLogItem = flag => _mainForm.WriteLogItem(flag),
                ExitAfterFailureAsync = async () => await _mainForm.ExitPrg(false, _mainForm.Mode, false, _mainForm.CurrentLanguage, _lastSocketError),
                ExitAfterSuccessAsync = async () => await _mainForm.ExitPrg(false, _mainForm.Mode, true, _mainForm.CurrentLanguage, _lastSocketError)
            };
        }

        private LegacyFiskalCommandInterpreterContext CreateCommandInterpreterContext()
        {
            return new LegacyFiskalCommandInterpreterContext
            {
                ExecuteCommand = (command, commandText) => _commandExecutionCoordinator.ExecuteCommand(command, commandText, CreateCommandExecutionContext()),
                ReceiveResponseData = ReceiveResponseData,
                GetResponseText = () => _responseData.GetString(),
                LoadVatRates = () => _commandExecutionCoordinator.LoadVatRates(CreateCommandExecutionContext()),
                VatRatesMap = _vatRatesMap,
                IsFinalized = IsSessionFinalized,
                EnsureWarningStore = EnsureWarningStore,
                CloseAfterFailAsync = CloseAfterFail
            };
        }

        private LegacyFiskalCommandExecutionContext CreateCommandExecutionContext()
        {
            return new LegacyFiskalCommandExecutionContext
            {
                SendCommand = SendCommand,
                GetResponseData = GetResponseData,
                GetResponseText = () => _responseData.GetString(),
                VatRatesMap = _vatRatesMap
            };
        }

        /// <summary>
        /// Creates the warning store lazily. Later calls return the same dictionary for the current
        /// run context.
        /// </summary>
        private Dictionary<string, string> EnsureWarningStore()
        {
            _warning ??= new Dictionary<string, string>();
            return _warning;
        }

        /// <summary>
        /// Every field-like property below goes through this. Touching any of them outside
        /// StartThread's run, or before the context callback has fired, throws.
        /// </summary>
        private LegacyFiskalRunContext RunContext => _activeRunContext ?? throw new InvalidOperationException("Fiskal run context is not initialized.");

        private Socket? _sSock { get => RunContext.Socket; set => RunContext.Socket = value; }
        private bool _isConnected { get => RunContext.IsConnected; set => RunContext.IsConnected = value; }
        private string _lastSocketError { get => RunContext.LastSocketError; set => RunContext.LastSocketError = value; }
        private byte[]? _lastCommand { get => RunContext.LastCommand; set => RunContext.LastCommand = value; }
        private FiskalResponse _responseData => RunContext.ResponseData;
        private List<byte> _sentBuffer => RunContext.SentBuffer;
        private List<byte> _receivedBuffer => RunContext.ReceivedBuffer;
        private Dictionary<string, string>? _warning { get => RunContext.Warning; set => RunContext.Warning = value; }
        private Dictionary<decimal, int> _vatRatesMap => RunContext.VatRatesMap;

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
        /// <summary>
        /// Only one run at a time. The runner is given this gate, and the active run context is a
        /// single shared slot.
        /// </summary>
        private readonly SemaphoreSlim _runGate = new SemaphoreSlim(1, 1);

        internal FiskalProFunc(MainForm mForm, LegacyFiskalOverrides? overrides = null)
        {
            // Constructor failures are logged as fatal and rethrown, so a half-built instance is
            // never returned.
            try
            {
                _mainForm = mForm;
                _runContextCoordinator = new LegacyRunContextRunner<LegacyFiskalRunContext>(_runGate);
                var dependencyBundle = LegacyFiskalDependencyFactory.Create(logger, overrides);
                _transportOrchestrator = dependencyBundle.TransportOrchestrator;
                _sessionCoordinator = dependencyBundle.SessionCoordinator;
                _connectionAndScanCoordinator = dependencyBundle.ConnectionAndScanCoordinator;
                _terminalSessionRuntimeCoordinator = dependencyBundle.TerminalSessionRuntimeCoordinator;
                _subnetScanCoordinator = dependencyBundle.SubnetScanCoordinator;
                _subnetScanExecutionCoordinator = dependencyBundle.SubnetScanExecutionCoordinator;
                _requestUpdateCoordinator = dependencyBundle.RequestUpdateCoordinator;
                _commandInterpreter = dependencyBundle.CommandInterpreter;
                _commandExecutionCoordinator = dependencyBundle.CommandExecutionCoordinator;
                _connectionFailureCoordinator = dependencyBundle.ConnectionFailureCoordinator;
                _sessionPreparationCoordinator = dependencyBundle.SessionPreparationCoordinator;
                _posUpdateClosureCoordinator = dependencyBundle.PosUpdateClosureCoordinator;
                _runProcessCoordinator = new LegacyFiskalRunProcessCoordinator(
                    _sessionPreparationCoordinator,
                    _terminalSessionRuntimeCoordinator,
                    logger);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex, "stage=fiskal_init code=CTOR_FAILED");
                throw;
            }
        }

        internal async Task<bool> StartThread(PosProcessInfo posProcInfo)
        {
            // The context setter runs before the body, which allows RunContext to resolve inside
            // RunProcess. An exception in the body is logged and turned into false instead of
            // propagating.
            return await _runContextCoordinator.RunAsync(
                async _ =>
                {
                    _mainForm.WriteLogItem(LogFlag.PaymentTerminalInit);
                    return await RunProcess(posProcInfo);
                },
                context => _activeRunContext = context,
                ex =>
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Fatal(ex);
                    return Task.FromResult(false);
                });
        }

        internal async Task<bool> RunProcess(PosProcessInfo posProcessInfo)
        {
            return await _runProcessCoordinator.ProcessAsync(posProcessInfo, CreateRunProcessContext(posProcessInfo));
        }

        internal async Task CloseAfterFail(PosProcessInfo posProcessInfo, string code, string message)
        {
            await _posUpdateClosureCoordinator.CloseAfterFailAsync(posProcessInfo, code, message, CreatePosUpdateClosureContext());
        }

        internal async Task CloseAfterSuccess(PosProcessInfo posProcessInfo, Dictionary<string, string> res)
        {
            await _posUpdateClosureCoordinator.CloseAfterSuccessAsync(posProcessInfo, res, CreatePosUpdateClosureContext());
        }

        internal async Task RunSubCommands(
            List<CommandHolder> cmds,
            PosProcessInfo posProcessInfo,
            Dictionary<string, string> res)
        {
            await _commandInterpreter.RunSubCommandsAsync(cmds, posProcessInfo, res, CreateCommandInterpreterContext());
        }

        internal async Task HandleCommand(CommandHolder cmd, PosProcessInfo posProcessInfo, Dictionary<string, string> res)
        {
            await _commandInterpreter.HandleCommandAsync(cmd, posProcessInfo, res, CreateCommandInterpreterContext());
        }

        private bool IsSessionFinalized()
        {
            return RunContext.IsFinalized;
        }

        private bool TryFinalizeSession()
        {
            return RunContext.TryFinalize();
        }

        private static LegacyFiskalPacketField CreateFiskalField(string key, string value)
        {
            return new LegacyFiskalPacketField(key, value);
        }

        internal static string FormatLenHex(ReadOnlySpan<byte> bytes)
        {
            return $"len={bytes.Length} hex={Convert.ToHexString(bytes)}";
        }

        internal static bool HasSuccessCommands(CommandHolder cmd)
        {
            // A command counts as having success branches only if it is a condition, is flagged as
            // having them, and the list is non-empty. An empty list counts as none.
            return cmd.IsCondition && cmd.HasSuccessCommands && cmd.SuccessCommands.Count > 0;
        }

        internal static bool HasFailCommands(CommandHolder cmd)
        {
            return cmd.IsCondition && cmd.HasFailCommands && cmd.FailCommands.Count > 0;
        }

        private bool ShouldScanSubnet(PosProcessInfo posProcessInfo)
        {
            return LegacyTerminalExecutionContext.ShouldScanSubnet(_mainForm.Mode, posProcessInfo.ProcessTypeStr, ModeFlag.ProcessFiskalPro, ModeFlag.Terminal);
        }

        /// <summary>
        /// Stores the socket error from every attempt, including successful ones. Exit paths report
        /// the last attempt's error.
        /// </summary>
        private bool TryConnectToEndpoint(IPEndPoint remoteEp, int timeoutMs, out Socket? socket)
        {
            bool connected = _transportOrchestrator.TryConnectToEndpoint(
                remoteEp,
                timeoutMs,
                out socket,
                out var socketError);
            _lastSocketError = socketError;
            return connected;
        }

        private List<IPAddress> ScanSubnet(IPAddress baseIp, int port, Action<int> reportProgress, Action<IPAddress> reportHit)
        {
            return _transportOrchestrator.ScanSubnet(baseIp, port, reportProgress, reportHit);
        }

        private bool Receive(Socket client, int timeoutMs)
        {
            return _transportOrchestrator.TryReceive(client, timeoutMs, _responseData);
        }

        /// <summary>
        /// Transport exceptions are logged and returned as false, so callers only need to check the
        /// result. The send timeout is fixed at 5000 ms.
        /// </summary>
        private bool Send(Socket sock, byte[] data)
        {
            try
            {
                return _transportOrchestrator.TrySend(sock, data, 5000);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        private bool Send(Socket sock, string data)
        {
            try
            {
                // The text is encoded with code page 1250. This needs that encoding to be
                // registered, and a missing provider lands in the catch.
                var bytes = Encoding.GetEncoding(1250).GetBytes(data);
                return Send(sock, bytes);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "stage=fiskal_send code=SEND_FAIL");
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                return false;
            }
        }

        /// <summary>
        /// If the send fails, nothing is recorded and the previous response is left untouched, so a
        /// following GetResponseData returns stale data. On a receive timeout the response is
        /// cleared, and callers then see null data.
        /// </summary>
        internal void SendCommand(string cmd, bool shouldLog = true, bool isLast = false, int timeout = 5000)
        {
            byte[] toSend = FiskalProHelper.GetFiskalCommandPacket(cmd);
            if (!Send(_sSock!, toSend))
            {
                return;
            }

            // The packet is recorded only after a successful send, so the sent log never contains
            // unsent bytes.
            _lastCommand = toSend;
            if (shouldLog)
            {
                _sentBuffer.AddRange(_lastCommand);
                if (!isLast)
                {
                    _sentBuffer.AddRange(SeparatorBytes);
                }
            }

            if (!Receive(_sSock!, timeout))
            {
                _responseData.SetBuffer(null, 0);
            }
        }

        internal byte[] GetResponseData(bool shouldLog = true, bool isLast = false)
        {
            byte[] data = _responseData.GetData();
            if (shouldLog)
            {
                // Logs the raw buffer, including the two-byte length prefix, not just the data
                // part. A null buffer adds nothing except the separator.
                byte[]? buffer = _responseData.GetBuffer();
                if (buffer != null) _receivedBuffer.AddRange(buffer);
                if (!isLast)
                {
                    _receivedBuffer.AddRange(SeparatorBytes);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns an empty array, never null, both on timeout and when the received frame was
        /// rejected.
        /// </summary>
        internal byte[] ReceiveResponseData(int timeout, bool shouldLog = true, bool isLast = false)
        {
            if (!Receive(_sSock!, timeout))
            {
                _responseData.SetBuffer(null, 0);
                return Array.Empty<byte>();
            }

            return GetResponseData(shouldLog, isLast) ?? Array.Empty<byte>();
        }
    }
}
