/*
 * Runs one received packet through the shared packet loop and then the state reducer. HandleAsync
 * adapts the host's processing context into a loop context, adding logging and two-ref-parameter
 * adapters. The loop calls back into PublishPacketStateAsync, which builds a reducer context whose
 * send step is wrapped in a timeout check. The paymentProcInfo, paymentUpdateReq and
 * paymentUpdateRes passed to HandleAsync are captured by these lambdas and shared by every
 * callback made during the call.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketProcessingCoordinator
{
    private readonly LegacyPaymentPacketLoopCoordinator _packetLoopCoordinator;
    private readonly LegacyPaymentPacketStateReducer _packetStateReducer;
    private readonly Transport.LegacyTerminalRequestUpdateRunner _requestUpdateCoordinator;
    private readonly Services.Logging.FastLog _logger;

    internal LegacyPaymentPacketProcessingCoordinator(
        LegacyPaymentPacketLoopCoordinator packetLoopCoordinator,
        LegacyPaymentPacketStateReducer packetStateReducer,
        Transport.LegacyTerminalRequestUpdateRunner requestUpdateCoordinator,
        Services.Logging.FastLog logger)
    {
        _packetLoopCoordinator = packetLoopCoordinator;
        _packetStateReducer = packetStateReducer;
        _requestUpdateCoordinator = requestUpdateCoordinator;
        _logger = logger;
    }

    /// <summary>
    /// Returns whatever the loop coordinator returns; how that value is derived is up to the loop
    /// coordinator and the ReduceAsync result it receives.
    /// </summary>
    internal async Task<bool> HandleAsync(
        string packetDataText,
        int packetIndex,
        PaymentProcessInfo paymentProcInfo,
        UpdatePaymentTerminalRequest paymentUpdateReq,
        UpdatePaymentTerminalResponse paymentUpdateRes,
        LegacyPaymentPacketProcessingContext context)
    {
        return await _packetLoopCoordinator.HandleAsync(
            packetDataText,
            packetIndex,
            paymentUpdateReq,
            new LegacyPaymentPacketLoopContext
            {
                Safe = context.Safe,
                Hex = context.Hex,
                GetPacketBuffer = context.GetPacketBuffer,
                TryHandleFirstResponsePacket = context.TryHandleFirstResponsePacket,
                WriteReceiveLog = context.WriteReceiveLog,
                ParsePacket = payload => context.ParsePacket(payload, ref paymentProcInfo),
                LogParsedPacket = ppInfo => _logger.Info(
                    $"[PARSE] PacketType={ppInfo.PacketType} Accepted={ppInfo.Accepted} RespCode={ppInfo.ResponseCode} Msg=\"{context.Safe(ppInfo.ResponseMessage)}\" TxId=\"{ppInfo.TransactionId}\""),
                GetConfirmPacketSendStatus = (ref PaymentPacketInfo ppInfo, string payload) =>
                    context.GetConfirmPacketSendStatus(ref paymentProcInfo, ref ppInfo, payload),
                LogAckStatus = sendConfirm =>
                    _logger.Info($"[ACK] ShouldSend={sendConfirm}"),
                ReduceAsync = async (sendConfirm, index, ppInfo, request) =>
                    await PublishPacketStateAsync(sendConfirm, index, paymentProcInfo, ppInfo, request, paymentUpdateRes, context),
                UpdateProcessContinuation = context.UpdateProcessContinuation
            });
    }

    /// <summary>
    /// Fetches the confirm packet at call time, so the reducer gets whatever the host holds right
    /// now, which may have been rebuilt during first-response handling. It then forwards the
    /// reducer's keep-running result.
    /// </summary>
    private async Task<bool> PublishPacketStateAsync(
        bool sendConfirm,
        int packetIndex,
        PaymentProcessInfo paymentProcInfo,
        PaymentPacketInfo ppInfo,
        UpdatePaymentTerminalRequest paymentUpdateReq,
        UpdatePaymentTerminalResponse paymentUpdateRes,
        LegacyPaymentPacketProcessingContext context)
    {
        return await _packetStateReducer.ReduceAsync(
            sendConfirm,
            packetIndex,
            paymentProcInfo,
            ppInfo,
            paymentUpdateReq,
            context.GetConfirmPacket(),
            new LegacyPaymentPacketStateReducerContext
            {
                SendConfirmPacket = context.SendConfirmPacket,
                WriteConfirmLog = context.WriteConfirmLog,
                GetPacketBuffer = context.GetPacketBuffer,
                SendUpdateAndCheckTimeoutAsync = (processInfo, updateReq) =>
                    _requestUpdateCoordinator.IsTimedOutAsync(
                        () => context.SendUpdateAsync(processInfo, updateReq, paymentUpdateRes),
                        () => paymentUpdateRes.Timeout),
                UpdateMessageData = context.UpdateMessageData
            });
    }
}
