/*
 * Runs a sign process and then shows its certificate info, on the same SignFunc and process info.
 */
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Processes;

internal sealed class LegacySignProcessExecutor : QuataVik.Services.Abstractions.ILegacySignProcessExecutor
{
    public async Task<QuataVik.Services.Runtime.OperationResult> ExecuteAsync(
        QuataVik.Legacy.Sign.SignFunc signFunc,
        QuataVik.Legacy.SignProcessInfo processInfo)
    {
        bool processResult = await signFunc.ProcessSign(processInfo);
        // A processing failure returns at once and skips the certificate view.
        if (!processResult)
        {
            return QuataVik.Services.Runtime.OperationResult.Fail("SIGN_EXECUTION_FAILED", "SignFunc execution failed.");
        }

        // The two failing steps have separate codes: SIGN_EXECUTION_FAILED and
        // SIGN_CERT_VIEW_FAILED.
        bool certViewResult = await signFunc.ViewCertificateInfo(processInfo);
        return certViewResult
            ? QuataVik.Services.Runtime.OperationResult.Ok("SIGN_EXECUTION_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("SIGN_CERT_VIEW_FAILED", "Certificate info view failed.");
    }
}
