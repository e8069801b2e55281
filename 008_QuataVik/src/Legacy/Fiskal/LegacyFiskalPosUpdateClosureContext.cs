/*
 * Groups the callbacks used to close out a POS update: sending it, writing request JSON, reading
 * sent and received bytes and the warning JSON, a once-only finalize, closing the socket, logging,
 * and separate exits for failure and success.
 */
namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalPosUpdateClosureContext
{
    internal required Func<PosProcessInfo, UpdatePosRequest, UpdatePosResponse, Task<bool>> SendUpdateAsync { get; init; }
    internal required Func<string, string, Task> WriteRequestJsonFileAsync { get; init; }
    internal required Func<byte[]> GetSentData { get; init; }
    internal required Func<byte[]> GetReceivedData { get; init; }
    internal required Func<string> GetWarningJson { get; init; }
    internal required Func<bool> TryFinalize { get; init; }
    internal required Action CloseSocketIfNeeded { get; init; }
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required Action<LogFlag> WriteLogItem { get; init; }
    internal required Func<Task> ExitAfterFailureAsync { get; init; }
    internal required Func<Task> ExitAfterSuccessAsync { get; init; }
}
