/*
 * Runs an Epoukaz process and then shows its certificate info, on the same EpoukazFunc and process
 * info.
 */
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Processes;

internal sealed class LegacyEpoukazProcessExecutor : QuataVik.Services.Abstractions.ILegacyEpoukazProcessExecutor
{
    public async Task<QuataVik.Services.Runtime.OperationResult> ExecuteAsync(
        QuataVik.Legacy.EpoukazFunc epoukazFunc,
        QuataVik.Legacy.EpoukazProcessInfo processInfo)
    {
        bool processResult = await epoukazFunc.ProcessEpoukaz(processInfo);
        // A processing failure returns at once, so the certificate view runs only after a
        // successful process.
        if (!processResult)
        {
            return QuataVik.Services.Runtime.OperationResult.Fail("EPOUKAZ_EXECUTION_FAILED", "EpoukazFunc execution failed.");
        }

        // Each failing step has its own code, so callers can tell a processing failure from a
        // certificate view failure.
        bool certViewResult = await epoukazFunc.ViewCertificateInfo(processInfo);
        return certViewResult
            ? QuataVik.Services.Runtime.OperationResult.Ok("EPOUKAZ_EXECUTION_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("EPOUKAZ_CERT_VIEW_FAILED", "Certificate info view failed.");
    }
}
