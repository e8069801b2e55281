namespace MinIOS3
{
    /// <summary>
    /// Immutable progress report for a mirror run, giving bytes for the current key next to overall
    /// file and byte totals, plus lane and phase.
    /// </summary>
    public sealed class MirrorProgress
    {
        public QuataVik.Services.Storage.Abstractions.StorageTransferLane Lane { get; init; }

        public required string CurrentKey { get; init; }

        public long CurrentBytesDone { get; init; }
        public long CurrentBytesTotal { get; init; }

        public int FilesDone { get; init; }
        public int FilesTotal { get; init; }

        public long BytesDone { get; init; }
        public long BytesTotal { get; init; }
        public Status Phase { get; init; }
    }
}
