/*
 * Declares running a signing process from a SignFunc plus its SignProcessInfo, returning an
 * OperationResult.
 */
using QuataVik.Legacy.Sign;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacySignProcessExecutor
{
    Task<OperationResult> ExecuteAsync(SignFunc signFunc, QuataVik.Legacy.SignProcessInfo processInfo);
}
