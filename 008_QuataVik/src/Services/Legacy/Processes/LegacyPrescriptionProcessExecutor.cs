/*
 * Runs a prescription process and then shows its certificate info, on the same PrescriptionFunc
 * and process info.
 */
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Processes;

internal sealed class LegacyPrescriptionProcessExecutor : QuataVik.Services.Abstractions.ILegacyPrescriptionProcessExecutor
{
    public async Task<QuataVik.Services.Runtime.OperationResult> ExecuteAsync(
        QuataVik.Legacy.PrescriptionFunc prescriptionFunc,
        QuataVik.Legacy.PrescriptionProcessInfo processInfo)
    {
        bool processResult = await prescriptionFunc.ProcessPrescription(processInfo);
        // A processing failure returns at once, so ViewCertificateInfo is never called for a
        // failed prescription.
        if (!processResult)
        {
            return QuataVik.Services.Runtime.OperationResult.Fail("PRESCRIPTION_EXECUTION_FAILED", "PrescriptionFunc execution failed.");
        }

        // Each failing step has its own code, so a processing failure and a certificate view
        // failure can be told apart.
        bool certViewResult = await prescriptionFunc.ViewCertificateInfo(processInfo);
        return certViewResult
            ? QuataVik.Services.Runtime.OperationResult.Ok("PRESCRIPTION_EXECUTION_OK")
            : QuataVik.Services.Runtime.OperationResult.Fail("PRESCRIPTION_CERT_VIEW_FAILED", "Certificate info view failed.");
    }
}
