/*
 * Declares a POS flow entry. It takes process info, a log flag, a window-reveal callback, a POS
 * update callback yielding an OperationResult, an onUpdateFailed action and a callback that starts
 * POS.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPosFlowHandler
{
    Task<OperationResult> ProcessAsync(
        QuataVik.Legacy.PosProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<
            QuataVik.Legacy.PosProcessInfo,
            QuataVik.Legacy.UpdatePosRequest,
            QuataVik.Legacy.UpdatePosResponse,
            Task<OperationResult>> updatePosRequestAsync,
        Action onUpdateFailed,
        Func<QuataVik.Legacy.PosProcessInfo, Task<bool>> startPosAsync);
}
