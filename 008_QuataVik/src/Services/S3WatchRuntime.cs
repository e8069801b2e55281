/*
 * Runs at most one background watch at a time, mirroring a local folder into a bucket through the
 * injected transport. StartAsync launches the watch loop on the thread pool and returns
 * immediately; StopAsync cancels that loop and waits for it. `_gate` guards `_watchCts` and
 * `_watchTask`, and a non-null `_watchCts` means a watch is running. Transport progress and the
 * stop status reach the UI through the scheduler's `PostToUi`. The loop clears the shared fields
 * in its own finally block, but only if they still belong to its run.
 */
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services;

internal sealed class S3WatchRuntime : IS3WatchRuntime
{
    private static readonly FastLog Log =
        FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    private readonly ILegacyScheduler _scheduler;
    private readonly IS3WatchTransport _transport;
    private readonly object _gate = new();
    /// <summary>
    /// This is set by StartAsync and cleared by the loop's finally block; IsRunning reports whether
    /// it is non-null.
    /// </summary>
    private CancellationTokenSource? _watchCts;
    private Task? _watchTask;

    public S3WatchRuntime(ILegacyScheduler scheduler, IS3WatchTransport transport)
    {
        _scheduler = scheduler;
        _transport = transport;
    }

    public bool IsRunning
    {
        get
        {
            lock (_gate)
            {
                return _watchCts is not null;
            }
        }
    }

    public Task StartAsync(S3WatchRuntimeRequest request)
    {
        lock (_gate)
        {
            if (_watchCts is not null)
            {
                // A second start while a watch is running is ignored, and its request is
                // discarded.
                return Task.CompletedTask;
            }

            _watchCts = new CancellationTokenSource();
            // The local copy pins this run's token source for the loop, which later compares it
            // with the field.
            var cts = _watchCts;
            _watchTask = Task.Run(
                () => RunWatchLoopAsync(request, cts));
        }

        return Task.CompletedTask;
    }

    public async Task StopAsync(Action<string>? setStatus = null)
    {
        Task? task;
        CancellationTokenSource? cts;
        // Only a snapshot is taken under the lock. Cancelling and awaiting happen outside it, so
        // the loop's finally block can take `_gate` to clear the fields.
        lock (_gate)
        {
            cts = _watchCts;
            task = _watchTask;
        }

        if (cts is null)
        {
            // Even when nothing is running, the stopped status is still posted.
            if (setStatus is not null)
            {
                _scheduler.PostToUi(() => setStatus("Watching stopped."));
            }

            return;
        }

        try
        {
            // The loop may already have disposed this token source after finishing on its own,
            // which is why ObjectDisposedException is ignored.
            await cts.CancelAsync();
        }
        catch (ObjectDisposedException)
        {
            // Already disposed between null check and cancel.
        }
        catch (Exception ex)
        {
            Log.Error(ex, "S3 watch cancellation failed.");
        }

        try
        {
            if (task is not null)
            {
                // The task completes only after the loop's finally block has run, so the fields
                // are cleared before the stopped status is posted.
                await task;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "S3 watch task await failed.");
        }

        if (setStatus is not null)
        {
            _scheduler.PostToUi(() => setStatus("Watching stopped."));
        }
    }

    private async Task RunWatchLoopAsync(S3WatchRuntimeRequest request, CancellationTokenSource cts)
    {
        try
        {
            await _transport.RunAsync(
                new S3WatchTransportRequest(
                    request.StorageProvider,
                    request.LocalFolder,
                    request.Bucket,
                    request.Prefix,
                    request.RemoveOnDelete,
                    request.Overwrite,
                    progress => HandleProgress(request, progress),
                    key => HandleFileCompleted(request, key)),
                cts.Token);
        }
        catch (OperationCanceledException)
        {
            // user stopped
        }
        catch (Exception ex)
        {
            // Unexpected failures are logged with the folder, bucket and prefix, and the message
            // is shown as status. Cancellation ends the loop without any status from this method.
            Log.Error(ex, "S3 watch crashed. Local={Local} Bucket={Bucket} Prefix={Prefix}",
                request.LocalFolder,
                request.Bucket,
                request.Prefix ?? string.Empty);
            _scheduler.PostToUi(() => request.SetStatus("Watch crashed: " + ex.Message));
        }
        finally
        {
            lock (_gate)
            {
                // Fields are cleared only if they still refer to this run's token source, so they
                // never wipe the state of a newer run.
                if (ReferenceEquals(_watchCts, cts))
                {
                    _watchTask = null;
                    _watchCts = null;
                }
            }

            // The source is disposed after the fields are cleared. A StopAsync that already took
            // it may then hit the ObjectDisposedException handled there.
            cts.Dispose();
        }
    }

    private void HandleProgress(S3WatchRuntimeRequest request, Storage.Abstractions.StorageTransferProgress progress)
    {
        _scheduler.PostToUi(() =>
        {
            // Ready is shown as "Watching stopped.". Unlisted phases map to an empty string and
            // are skipped, leaving the previous status in place.
            var text = progress.Phase switch
            {
                Storage.Abstractions.StorageTransferPhase.Scanning => "Scanning local files…",
                Storage.Abstractions.StorageTransferPhase.Uploading => "Uploading: " + progress.CurrentKey,
                Storage.Abstractions.StorageTransferPhase.Deleting => "Deleting: " + progress.CurrentKey,
                Storage.Abstractions.StorageTransferPhase.Watching => "Watching for changes…",
                Storage.Abstractions.StorageTransferPhase.Ready => "Watching stopped.",
                _ => string.Empty,
            };

            if (!string.IsNullOrEmpty(text))
            {
                request.SetStatus(text);
            }
        });
    }

    private void HandleFileCompleted(S3WatchRuntimeRequest request, string key)
    {
        // The refresh is fire-and-forget: its task is discarded unawaited, a null delegate is
        // skipped, and the key is unused.
        _ = request.RefreshComparedSnapshotAsync?.Invoke();
    }
}
