/*
 * Command names, close-result codes and timing for a fiscal device. FtCloseMaxWaitMs of 600000 ms
 * is 10 minutes, and at the 300 ms retry delay that allows about 2000 attempts. The
 * pending-timeout response code names the case where the close outlasts that window.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyFiskalConstants
{
    internal const string ResponseCodeFtClosePendingTimeout = "FTCLOSE_PENDING_TIMEOUT";
    internal const string CommandFrInfo = "FRINFO";
    internal const string CommandLoadVatRates = "LOAD_VAT_RATES";
    internal const string CommandFtClose = "FTCLOSE";
    internal const byte FtCloseCodeWaitCardPayment = 0x10;
    internal const byte FtCloseCodeCardPaymentAccepted = 0x11;
    internal const byte FtCloseCodeCardPaymentRejected = 0x12;
    internal const int FtCloseMaxWaitMs = 600000;
    internal const int FtCloseRetryDelayMs = 300;
}
