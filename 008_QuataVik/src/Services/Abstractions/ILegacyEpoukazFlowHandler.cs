/*
 * Declares an Epoukaz flow entry that takes process info, a log flag and callbacks to reveal the
 * window, to process and to view certificate info, and returns an OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyEpoukazFlowHandler
{
    Task<OperationResult> ProcessAsync(
        QuataVik.Legacy.EpoukazProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.EpoukazProcessInfo, Task<bool>> processAsync,
        Func<QuataVik.Legacy.EpoukazProcessInfo, Task<bool>> viewCertificateInfoAsync);
}
