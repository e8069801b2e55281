/*
 * Runs one POS request. It optionally reveals the window, records the EXT_INIT status through the
 * caller's update delegate, and then starts the POS operation. The outcome of each step becomes an
 * OperationResult code.
 */
using System;
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyPosFlowHandler : QuataVik.Services.Abstractions.ILegacyPosFlowHandler
{
    public async Task<QuataVik.Services.Runtime.OperationResult> ProcessAsync(
        QuataVik.Legacy.PosProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.PosProcessInfo, QuataVik.Legacy.UpdatePosRequest, QuataVik.Legacy.UpdatePosResponse, Task<QuataVik.Services.Runtime.OperationResult>> updatePosRequestAsync,
        Action onUpdateFailed,
        Func<QuataVik.Legacy.PosProcessInfo, Task<bool>> startPosAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        QuataVik.Legacy.UpdatePosRequest request = new()
        {
            StatusCode = "EXT_INIT",
        };
        // An empty response goes to the update delegate to fill in; it is not read afterwards.
        QuataVik.Legacy.UpdatePosResponse response = new();
        QuataVik.Services.Runtime.OperationResult updateResult = await updatePosRequestAsync(processInfo, request, response);
        if (!updateResult.Success)
        {
            // The callback runs only when the update fails, before the failure is returned. It
            // does not run when startPosAsync fails.
            onUpdateFailed();
            return QuataVik.Services.Runtime.OperationResult.Fail(updateResult.Code, updateResult.Message ?? "POS request update failed.");
        }

        bool startResult = await startPosAsync(processInfo);
        return startResult
            ? QuataVik.Services.Runtime.OperationResult.Ok("POS_FLOW_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("POS_START_FAILED", "POS execution failed.");
    }
}
