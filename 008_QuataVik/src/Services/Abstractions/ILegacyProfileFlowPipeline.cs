/*
 * Declares a flow step that receives an integer status, three reference values (none, sign and
 * certificate info) and sign and certificate-info actions, and returns a bool.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyProfileFlowPipeline
{
    Task<bool> ExecuteAsync(
        int status,
        int noneValue,
        int signValue,
        int certificateInfoValue,
        Func<Task<bool>> signAction,
        Func<Task<bool>> certificateInfoAction);
}
