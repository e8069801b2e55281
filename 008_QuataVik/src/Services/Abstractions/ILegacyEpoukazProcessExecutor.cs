/*
 * Declares running an Epoukaz process from an EpoukazFunc plus its process info, returning an
 * OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyEpoukazProcessExecutor
{
    Task<OperationResult> ExecuteAsync(
        QuataVik.Legacy.EpoukazFunc epoukazFunc,
        QuataVik.Legacy.EpoukazProcessInfo processInfo);
}
