/*
 * Declares a prescription flow entry that takes process info, a log flag and callbacks to reveal
 * the window, to process and to view certificate info, and returns an OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPrescriptionFlowHandler
{
    Task<OperationResult> ProcessAsync(
        QuataVik.Legacy.PrescriptionProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.PrescriptionProcessInfo, Task<bool>> processAsync,
        Func<QuataVik.Legacy.PrescriptionProcessInfo, Task<bool>> viewCertificateInfoAsync);
}
