/*
 * Declares the callback shapes used around payment packets: parsing packet text into packet info,
 * deciding confirm-send status, extracting a checksum, and a generic by-ref action. The ref
 * parameters let a callee update the caller's process and packet info in place.
 */
namespace QuataVik.Legacy.Payment;

internal delegate void ActionRef<T>(ref T value);

/// <summary>
/// Unknown is 0, which is the value of an unset protocol.
/// </summary>
internal enum LegacyPaymentPaxProtocol
{
    Unknown = 0,
    B0 = 1,
    B1 = 2,
    B2 = 3,
}

internal delegate PaymentPacketInfo PaymentPacketParseDelegate(
    string packetDataText,
    ref PaymentProcessInfo paymentProcInfo);
internal delegate bool PaymentConfirmPacketSendStatusResolver(
    ref PaymentPacketInfo packetInfo,
    string packetDataText);
internal delegate bool TryGetPacketChecksumDelegate(
    string packetData,
    out string? checksum);
internal delegate bool PaymentConfirmSendStatusDelegate(
    ref PaymentProcessInfo paymentProcInfo,
    ref PaymentPacketInfo ppInfo,
    string packetDataText);
