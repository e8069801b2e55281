/*
 * Runs one CSSZ request. It optionally reveals the window, then records the EXT_INIT status
 * through the caller's update delegate, and then lets the shared profile pipeline choose between
 * the sign delegate and the certificate-info delegate from the process status. A failed status
 * update ends the flow before any pipeline step and passes its code through, with a fallback
 * message when the update gives none.
 */
using System;
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyCsszFlowHandler : QuataVik.Services.Abstractions.ILegacyCsszFlowHandler
{
    private readonly QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline _pipeline;

    public LegacyCsszFlowHandler(QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline pipeline)
    {
        _pipeline = pipeline;
    }

    public async Task<QuataVik.Services.Runtime.OperationResult> ProcessAsync(
        QuataVik.Legacy.CSSZePodaniProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.CSSZePodaniProcessInfo, QuataVik.Legacy.UpdateCSSZePodaniRequest, Task<QuataVik.Services.Runtime.OperationResult>> updateCsszRequestAsync,
        Func<QuataVik.Legacy.CSSZePodaniProcessInfo, Task<bool>> processAsync,
        Func<QuataVik.Legacy.CSSZePodaniProcessInfo, Task<bool>> viewCertificateInfoAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        // The request carries the process id, so the update delegate can match the status change
        // to this request.
        QuataVik.Legacy.UpdateCSSZePodaniRequest request = new()
        {
            idRequest = processInfo.Id,
            statusCode = "EXT_INIT",
        };
        QuataVik.Services.Runtime.OperationResult updateResult = await updateCsszRequestAsync(processInfo, request);
        if (!updateResult.Success)
        {
            return QuataVik.Services.Runtime.OperationResult.Fail(updateResult.Code, updateResult.Message ?? "CSSZ update request failed.");
        }

        // Status 0 is success with nothing run, 1 runs processAsync and 2 runs
        // viewCertificateInfoAsync. Any other status also counts as success, so an unknown status
        // never fails here.
        bool success = await _pipeline.ExecuteAsync(
            (int)processInfo.Status,
            0,
            1,
            2,
            () => processAsync(processInfo),
            () => viewCertificateInfoAsync(processInfo));

        return success
            ? QuataVik.Services.Runtime.OperationResult.Ok("CSSZ_FLOW_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("CSSZ_FLOW_FAILED", "CSSZ flow processing failed.");
    }
}
