/*
 * Bundles the callbacks that packet processing borrows from its host: string and byte formatting,
 * buffer access, first-response handling, parsing, confirm-packet sending and logging, and the
 * async terminal update. Every member is required and init-only, so a context is complete once
 * built and its delegates cannot be replaced afterwards.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketProcessingContext
{
    public required Func<string, string> Safe { get; init; }
    public required Func<byte[], string> Hex { get; init; }
    public required Func<int, byte[]> GetPacketBuffer { get; init; }
    public required Func<string, bool> TryHandleFirstResponsePacket { get; init; }
    public required Action WriteReceiveLog { get; init; }
    /// <summary>
    /// The process info is passed by ref; the coordinator adapts this to a one-argument delegate
    /// over its own captured variable.
    /// </summary>
    public required PaymentPacketParseDelegate ParsePacket { get; init; }
    public required PaymentConfirmSendStatusDelegate GetConfirmPacketSendStatus { get; init; }
    public required Action<bool> UpdateProcessContinuation { get; init; }
    public required Func<byte[]> GetConfirmPacket { get; init; }
    public required Action SendConfirmPacket { get; init; }
    public required Action WriteConfirmLog { get; init; }
    public required Func<PaymentProcessInfo, UpdatePaymentTerminalRequest, UpdatePaymentTerminalResponse, Task<bool>> SendUpdateAsync { get; init; }
    public required Action<PaymentProcessInfo, PaymentPacketInfo, UpdatePaymentTerminalRequest> UpdateMessageData { get; init; }
}
