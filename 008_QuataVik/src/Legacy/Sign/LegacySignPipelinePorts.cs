namespace QuataVik.Legacy.Sign;

internal sealed class LegacySignPipelinePorts
{
    public required Action<int, int> SetInfoDialogProgress { get; init; }

    public required Action<string, string> WriteLogFile { get; init; }

    public required Action<LogFlag, object[]> WriteLogItem { get; init; }

    public required Action<LogFlag> WriteLogItemStatus { get; init; }

    /// <summary>
    /// Returns the source bytes for an owner and document pair, and null data when reading fails.
    /// </summary>
    public required Func<Guid, Guid, SignProcessInfo, byte[], Task<(bool Success, byte[]? Data)>> ReadSignDataAsync { get; init; }

    public required Func<Guid, string[], SignProcessInfo, Task<bool>> AddSignTagAsync { get; init; }
}
