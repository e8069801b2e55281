/*
 * Runs the sign flow. It first reveals the window when app logging is enabled, then lets the
 * profile pipeline choose between signing and viewing certificate info, based on the process
 * status and three SignProfileType values. The pipeline's boolean becomes an OperationResult with
 * a SIGN_FLOW code.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacySignFlowHandler : ILegacySignFlowHandler
{
    private readonly ILegacyProfileFlowPipeline _pipeline;

    public LegacySignFlowHandler(ILegacyProfileFlowPipeline pipeline)
    {
        _pipeline = pipeline;
    }

    public async Task<OperationResult> ProcessAsync(
        SignProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<SignProcessInfo, Task<bool>> processSignAsync,
        Func<SignProcessInfo, Task<bool>> viewCertificateInfoAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        // The enum values are cast to int, and both callbacks are wrapped in parameterless lambdas
        // that capture processInfo, so the pipeline never handles SignProcessInfo itself.
        var isSuccess = await _pipeline.ExecuteAsync(
            (int)processInfo.Status,
            (int)SignProfileType.None,
            (int)SignProfileType.Sign,
            (int)SignProfileType.CertificateInfo,
            () => processSignAsync(processInfo),
            () => viewCertificateInfoAsync(processInfo));

        return isSuccess
            ? OperationResult.Ok("SIGN_FLOW_OK")
            : OperationResult.Fail("SIGN_FLOW_FAILED", "Sign flow processing failed.");
    }
}
