/*
 * Runs one Epoukaz request. It optionally reveals the window and then passes the process status to
 * the shared profile pipeline, which runs the process delegate or the certificate-info delegate.
 * Unlike the CSSZ flow, no status update is sent first.
 */
using System;
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyEpoukazFlowHandler : QuataVik.Services.Abstractions.ILegacyEpoukazFlowHandler
{
    private readonly QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline _pipeline;

    public LegacyEpoukazFlowHandler(QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline pipeline)
    {
        _pipeline = pipeline;
    }

    public async Task<QuataVik.Services.Runtime.OperationResult> ProcessAsync(
        QuataVik.Legacy.EpoukazProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.EpoukazProcessInfo, Task<bool>> processAsync,
        Func<QuataVik.Legacy.EpoukazProcessInfo, Task<bool>> viewCertificateInfoAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        // Example: status 1 awaits processAsync and its boolean becomes the result, while status 0
        // or 7 gives EPOUKAZ_FLOW_OK without calling either delegate.
        bool success = await _pipeline.ExecuteAsync(
            (int)processInfo.Status,
            0,
            1,
            2,
            () => processAsync(processInfo),
            () => viewCertificateInfoAsync(processInfo));

        return success
            ? QuataVik.Services.Runtime.OperationResult.Ok("EPOUKAZ_FLOW_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("EPOUKAZ_FLOW_FAILED", "Epoukaz flow processing failed.");
    }
}
