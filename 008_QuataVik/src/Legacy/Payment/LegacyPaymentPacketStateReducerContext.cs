/*
 * Callbacks the state reducer needs, with update sending combined with a timeout check whose true
 * result tells the reducer to stop the loop.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketStateReducerContext
{
    internal required Action SendConfirmPacket { get; init; }
    internal required Action WriteConfirmLog { get; init; }
    internal required Func<int, byte[]> GetPacketBuffer { get; init; }
    internal required Func<PaymentProcessInfo, UpdatePaymentTerminalRequest, Task<bool>> SendUpdateAndCheckTimeoutAsync { get; init; }
    internal required Action<PaymentProcessInfo, PaymentPacketInfo, UpdatePaymentTerminalRequest> UpdateMessageData { get; init; }
}
