/*
 * Declares a sign flow entry that takes process info, a log flag and callbacks to reveal the
 * window, to process signing and to view certificate info, and returns an OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacySignFlowHandler
{
    Task<OperationResult> ProcessAsync(
        QuataVik.Legacy.SignProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.SignProcessInfo, Task<bool>> processSignAsync,
        Func<QuataVik.Legacy.SignProcessInfo, Task<bool>> viewCertificateInfoAsync);
}
