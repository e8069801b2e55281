namespace QuataVik.Services.Constants;

/// <summary>
/// Status constants for request workflows (initial status before response).
/// </summary>
internal static class LegacyRequestStatusConstants
{
    /// <summary>
    /// Both workflows begin with the same initial status value.
    /// </summary>
    internal const string TerminalPaymentInit = "EXT_INIT";
    internal const string CsszEpodaniInit = "EXT_INIT";
}
