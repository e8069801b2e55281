/*
 * Sends the first data packet of a payment to the terminal. TrySendAsync builds the packet through
 * a context delegate, frames it, stores it on the update request, reports the update and only then
 * writes the bytes out. It returns false at the first step that fails. Every step is a context
 * delegate, so this class fixes the order and the log-item bookkeeping.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentInitialPacketCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentInitialPacketCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal async Task<bool> TrySendAsync(
        PaymentProcessInfo paymentProcessInfo,
        UpdatePaymentTerminalRequest paymentUpdateRequest,
        UpdatePaymentTerminalResponse paymentUpdateResponse,
        LegacyPaymentInitialPacketContext context)
    {
        // Opens the build log item; it is given an Error or Success status below before the send
        // log item is opened.
        context.WriteLogItem(LogFlag.PaymentTerminalDataPacket);
        var dataPacketResult = context.TryBuildDataPacket(paymentProcessInfo);

        // A build that reports success but yields a null or zero-length packet is treated the same
        // as a failed build.
        if (!dataPacketResult.Success || dataPacketResult.DataPacket == null || dataPacketResult.DataPacket.Length == 0)
        {
            context.WriteLogItemStatus(LogFlag.Error);
            _logger.Fatal("[PACKET][ERR] Empty header or data. Aborting send.");
            return false;
        }

        var dataPacket = dataPacketResult.DataPacket;
        _logger.Info("[PACKET] Before STX/ETX: LEN={0} HEX={1}", dataPacket.Length, context.Hex(dataPacket));
        context.WriteLogItemStatus(LogFlag.Success);

        dataPacket = context.ApplyPacketFrame(dataPacket);
        _logger.Info("[PACKET] After STX/ETX : LEN={0} HEX={1}", dataPacket.Length, context.Hex(dataPacket));

        context.WriteLogItem(LogFlag.PaymentTerminalSendData);
        // The request carries the framed bytes, so the reported update holds the same bytes that
        // SendPacket writes.
        paymentUpdateRequest.RequestData = dataPacket;
        paymentUpdateRequest.StatusCode = "EXT_TERMINAL_SEND";

        var shouldStopProcess = await context.SendUpdateAndCheckTimeoutAsync(
            paymentProcessInfo,
            paymentUpdateRequest,
            paymentUpdateResponse);

        // The update is sent before the packet; when it asks to stop, nothing is written to the
        // terminal and the send log item gets no status.
        if (shouldStopProcess)
        {
            return false;
        }

        var sourcePacketData = context.SendPacket(dataPacket);
        // A failed send also returns false without writing a status for the send log item.
        if (!sourcePacketData)
        {
            return false;
        }

        context.WriteLogItemStatus(LogFlag.Success);
        return true;
    }
}

internal sealed class LegacyPaymentInitialPacketContext
{
    internal required Action<LogFlag> WriteLogItem { get; init; }

    internal required Action<LogFlag> WriteLogItemStatus { get; init; }

    internal required Func<PaymentProcessInfo, (bool Success, byte[] DataPacket)> TryBuildDataPacket { get; init; }

    internal required Func<byte[], string> Hex { get; init; }

    internal required Func<byte[], byte[]> ApplyPacketFrame { get; init; }

    internal required Func<PaymentProcessInfo, UpdatePaymentTerminalRequest, UpdatePaymentTerminalResponse, Task<bool>> SendUpdateAndCheckTimeoutAsync { get; init; }

    internal required Func<byte[], bool> SendPacket { get; init; }
}
