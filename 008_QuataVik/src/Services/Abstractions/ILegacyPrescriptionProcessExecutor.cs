/*
 * Declares running a prescription process from a PrescriptionFunc plus its process info, returning
 * an OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPrescriptionProcessExecutor
{
    Task<OperationResult> ExecuteAsync(
        QuataVik.Legacy.PrescriptionFunc prescriptionFunc,
        QuataVik.Legacy.PrescriptionProcessInfo processInfo);
}
