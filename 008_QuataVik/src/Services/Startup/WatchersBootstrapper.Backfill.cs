using MinIOS3;
using QuataVik.Services.Logging;
using static QuataVik.Services.Thumbs;

namespace QuataVik.Services.Startup;

internal sealed partial class WatchersBootstrapper
{
    private static readonly FastLog BackfillLog = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    /// <summary>
    /// Files whose extraction document failed to upload before (kept as failed in each root's sync
    /// database) go through the completion processor again, one watcher after another.
    /// </summary>
    private async Task BackfillPendingExtractionUploadsAsync(IReadOnlyList<WatcherItem> watchers, CancellationToken token)
    {
        if (_fileCompletionProcessor is null)
        {
            return;
        }

        foreach (var watcher in watchers)
        {
            var pending = LocalFileSyncMetadata.LoadPendingExtractionFiles(watcher.LocalFolder);
            if (pending.Count == 0)
            {
                continue;
            }

            BackfillLog.Info("Extraction backfill. Local={Local} Files={Count}", watcher.LocalFolder, pending.Count);
            var prefix = (watcher.Prefix ?? string.Empty).Trim('/');
            foreach (var file in pending)
            {
                token.ThrowIfCancellationRequested();
                var relative = Path.GetRelativePath(watcher.LocalFolder, file).Replace('\\', '/');
                try
                {
                    await _fileCompletionProcessor.ProcessAsync(
                        new PairingFileInfo
                        {
                            Filename = file,
                            Bucket = watcher.Bucket,
                            ObjectKey = prefix.Length == 0 ? relative : prefix + "/" + relative,
                            idExternalDataProfile = watcher.ExternalDataProfileId,
                        },
                        watcher.Prefix ?? string.Empty,
                        token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    BackfillLog.Warn(ex, "Extraction backfill failed. File={File}", file);
                }
            }
        }
    }
}
