/*
 * Turns one parsed packet into side effects and a keep-running flag. Activity, Confirm, Completed
 * and Error packets may send a confirm, fill the update request with the raw packet and confirm
 * bytes, and send it. Completed, Undefined and Error packets always stop the loop. A timed-out
 * update also stops it.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketStateReducer
{
    internal async Task<bool> ReduceAsync(
        bool sendConfirm,
        int packetIndex,
        PaymentProcessInfo paymentProcInfo,
        PaymentPacketInfo packetInfo,
        UpdatePaymentTerminalRequest paymentUpdateReq,
        byte[] confirmPacket,
        LegacyPaymentPacketStateReducerContext context)
    {
        var keepRunning = true;

        // Undefined and any type not listed skip publishing entirely; Undefined still stops the
        // loop below.
        if (IsPublishablePacketType(packetInfo.PacketType))
        {
            // The confirm log and request fields are written even when no confirm was sent.
            if (sendConfirm)
            {
                context.SendConfirmPacket();
            }

            context.WriteConfirmLog();
            paymentUpdateReq.RequestData = context.GetPacketBuffer(packetIndex);
            paymentUpdateReq.ResponseData = confirmPacket;

            if (packetInfo.PacketType == PacketType.Completed)
            {
                paymentUpdateReq.Accepted = packetInfo.Accepted;
                paymentUpdateReq.StatusCode = packetInfo.Accepted ? "EXT_COMPLETED_OK" : "EXT_COMPLETED_ERROR";
                // ResponseCode is zero-padded to three digits: 5 becomes "005" and 42 becomes
                // "042". Wider values such as 1234 are kept whole.
                paymentUpdateReq.ResponseCode = $"{packetInfo.ResponseCode:000}";
                paymentUpdateReq.ResponseMessage = packetInfo.ResponseMessage ?? string.Empty;
                paymentUpdateReq.TransactionId = packetInfo.TransactionId ?? string.Empty;
                context.UpdateMessageData(paymentProcInfo, packetInfo, paymentUpdateReq);
            }
            else
            {
                // An Error packet also passes through here, so it first goes out as
                // "EXT_TERMINAL_RECV" before the error update below.
                paymentUpdateReq.StatusCode = "EXT_TERMINAL_RECV";
            }

            if (await context.SendUpdateAndCheckTimeoutAsync(paymentProcInfo, paymentUpdateReq))
            {
                keepRunning = false;
            }
        }

        // Applied after publishing, so a Completed packet stops the loop even if its update
        // succeeded without timing out.
        if (packetInfo.PacketType == PacketType.Completed
            || packetInfo.PacketType == PacketType.Undefined
            || packetInfo.PacketType == PacketType.Error)
        {
            keepRunning = false;
        }

        // An Error packet therefore causes two updates, with the same request object: first
        // "EXT_TERMINAL_RECV", then "EXT_DATA_ERROR". The result is false in either case.
        if (packetInfo.PacketType == PacketType.Error)
        {
            paymentUpdateReq.StatusCode = "EXT_DATA_ERROR";
            if (await context.SendUpdateAndCheckTimeoutAsync(paymentProcInfo, paymentUpdateReq))
            {
                keepRunning = false;
            }
        }

        return keepRunning;
    }

    private static bool IsPublishablePacketType(PacketType packetType)
        => packetType is PacketType.Activity
            or PacketType.Confirm
            or PacketType.Completed
            or PacketType.Error;
}
