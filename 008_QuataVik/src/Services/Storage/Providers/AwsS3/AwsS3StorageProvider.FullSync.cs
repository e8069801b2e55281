/*
 * Wraps a caller's progress sink so that every sample forwarded through it carries a fixed
 * transfer lane. The full-sync run inside the watcher uses it to tag the mirror's reports as
 * backfill work.
 */
using System;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Storage.Providers.AwsS3;

internal partial class AwsS3StorageProvider
{
    private static IProgress<StorageTransferProgress>? CreateLaneScopedProgress(
        IProgress<StorageTransferProgress>? progress,
        StorageTransferLane lane)
    {
        // A null sink stays null, so callers can keep using `progress?.Report` unchanged.
        if (progress is null)
        {
            return null;
        }

        // Every sample field is copied except Lane, which is overwritten with the captured lane.
        return new Progress<StorageTransferProgress>(sample => progress.Report(new StorageTransferProgress
        {
            Lane = lane,
            Phase = sample.Phase,
            CurrentKey = sample.CurrentKey,
            CurrentBytesDone = sample.CurrentBytesDone,
            CurrentBytesTotal = sample.CurrentBytesTotal,
            FilesDone = sample.FilesDone,
            FilesTotal = sample.FilesTotal,
            BytesDone = sample.BytesDone,
            BytesTotal = sample.BytesTotal
        }));
    }
}
