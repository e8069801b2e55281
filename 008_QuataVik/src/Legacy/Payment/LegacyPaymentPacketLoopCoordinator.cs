/*
 * Handles one received chunk from the terminal during a payment. HandleAsync logs the chunk, lets
 * the first-response check decide whether to go on, parses the text, works out whether a
 * confirmation is due, and passes all of it to the reduce step. It then records whether the
 * process should continue. It returns true only when the parsed packet is Completed.
 */
using System.Threading.Tasks;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketLoopCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentPacketLoopCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal async Task<bool> HandleAsync(
        string packetDataText,
        int packetIndex,
        UpdatePaymentTerminalRequest paymentUpdateRequest,
        LegacyPaymentPacketLoopContext context)
    {
        _logger.Info("[RECV] CHUNK{0} TEXT=\"{1}\"", packetIndex, context.Safe(packetDataText));
        // The buffer is fetched twice, once for the length and once for the hex; a null buffer
        // logs a length of 0.
        _logger.Info("[RECV] CHUNK{0} LEN={1} HEX={2}",
            packetIndex,
            context.GetPacketBuffer(packetIndex)?.Length ?? 0,
            context.Hex(context.GetPacketBuffer(packetIndex)));

        // First-response handling runs before the empty check, so it also sees empty text; a false
        // result ends handling before anything is parsed.
        if (!context.TryHandleFirstResponsePacket(packetDataText))
        {
            return false;
        }

        if (string.IsNullOrEmpty(packetDataText))
        {
            return false;
        }

        context.WriteReceiveLog();

        var packetInfo = context.ParsePacket(packetDataText);
        context.LogParsedPacket(packetInfo);

        // The resolver takes packetInfo by reference and may replace it, and the return check
        // below reads the value it leaves.
        var sendConfirmPacket = context.GetConfirmPacketSendStatus(ref packetInfo, packetDataText);
        context.LogAckStatus(sendConfirmPacket);

        var shouldContinue = await context.ReduceAsync(sendConfirmPacket, packetIndex, packetInfo, paymentUpdateRequest);
        // The continuation flag is passed on after every reduce call, whatever the packet type.
        context.UpdateProcessContinuation(shouldContinue);

        return packetInfo.PacketType == PacketType.Completed;
    }
}

internal sealed class LegacyPaymentPacketLoopContext
{
    internal required System.Func<string, string> Safe { get; init; }

    internal required System.Func<byte[], string> Hex { get; init; }

    internal required System.Func<int, byte[]> GetPacketBuffer { get; init; }

    internal required System.Func<string, bool> TryHandleFirstResponsePacket { get; init; }

    internal required System.Action WriteReceiveLog { get; init; }

    internal required System.Func<string, PaymentPacketInfo> ParsePacket { get; init; }

    internal required System.Action<PaymentPacketInfo> LogParsedPacket { get; init; }

    internal required PaymentConfirmPacketSendStatusResolver GetConfirmPacketSendStatus { get; init; }

    internal required System.Action<bool> LogAckStatus { get; init; }

    internal required System.Func<bool, int, PaymentPacketInfo, UpdatePaymentTerminalRequest, Task<bool>> ReduceAsync { get; init; }

    internal required System.Action<bool> UpdateProcessContinuation { get; init; }
}
