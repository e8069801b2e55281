/*
 * Runs one prescription request. It optionally reveals the window and then passes the process
 * status to the shared profile pipeline, which runs the process delegate or the certificate-info
 * delegate. No status update is sent before the pipeline runs.
 */
using System;
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyPrescriptionFlowHandler : QuataVik.Services.Abstractions.ILegacyPrescriptionFlowHandler
{
    private readonly QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline _pipeline;

    public LegacyPrescriptionFlowHandler(QuataVik.Services.Abstractions.ILegacyProfileFlowPipeline pipeline)
    {
        _pipeline = pipeline;
    }

    public async Task<QuataVik.Services.Runtime.OperationResult> ProcessAsync(
        QuataVik.Legacy.PrescriptionProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.PrescriptionProcessInfo, Task<bool>> processAsync,
        Func<QuataVik.Legacy.PrescriptionProcessInfo, Task<bool>> viewCertificateInfoAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        // Status 0 succeeds without work, 1 runs processAsync, 2 runs viewCertificateInfoAsync,
        // and any other value also counts as success.
        bool success = await _pipeline.ExecuteAsync(
            (int)processInfo.Status,
            0,
            1,
            2,
            () => processAsync(processInfo),
            () => viewCertificateInfoAsync(processInfo));

        return success
            ? QuataVik.Services.Runtime.OperationResult.Ok("PRESCRIPTION_FLOW_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("PRESCRIPTION_FLOW_FAILED", "Prescription flow processing failed.");
    }
}
