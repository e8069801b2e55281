/*
 * Transaction type names, request status strings and timeouts for card payment terminal traffic.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyPaymentConstants
{
    internal const string TypeSale = "SALE";
    internal const string TypeReversal = "REVERSAL";
    internal const string TypeRefund = "REFUND";
    internal const string TypeSubtotal = "SUBTOTAL";
    internal const string TypeTotal = "TOTAL";
    internal const string TypeHostHandshake = "HOST_HANDSHAKE";
    internal const string TypeTerminalReboot = "TERMINAL_REBOOT";
    internal const string TypeLastTransaction = "LAST_TRANSACTION";
    internal const string TypePosHandshake = "POS_HANDSHAKE";
    internal const string TypeInfo = "INFO";
    internal const string TypeHandshake = "HANDSHAKE";
    internal const string TerminalTestCommandType = "TEST";
    /// <summary>
    /// Status strings use the EXT_ prefix shared with the other request flows. The send and receive
    /// statuses, the two COMPLETED results and the data-error and timeout cases are all distinct
    /// values.
    /// </summary>
    internal const string StatusTerminalSend = "EXT_TERMINAL_SEND";
    internal const string StatusTerminalRecv = "EXT_TERMINAL_RECV";
    internal const string StatusOk = "EXT_COMPLETED_OK";
    internal const string StatusError = "EXT_COMPLETED_ERROR";
    internal const string StatusDataError = "EXT_DATA_ERROR";
    internal const string StatusTimeout = "EXT_TIMEOUT";
    /// <summary>
    /// Timeouts in milliseconds: 10 s to connect and 60 s to receive. Subnet scanning uses much
    /// shorter limits, 500 ms for the scan and 250 ms for a ping, so probing many addresses stays
    /// quick.
    /// </summary>
    internal const int ConnectionTimeoutMs = 10000;
    internal const int ReceiveTimeoutMs = 60000;
    internal const int SubnetScanTimeoutMs = 500;
    internal const int SubnetPingTimeoutMs = 250;
}
