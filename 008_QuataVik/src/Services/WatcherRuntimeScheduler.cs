/*
 * Runs each watcher's work delegate on a thread-pool task with its own cancellation source, and
 * stops it by cancelling and then awaiting that task. Start and StopAsync share the item's Cts,
 * Task and status, so StopAsync returns only after the run has finished.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services
{
    internal sealed class WatcherRuntimeScheduler : IWatcherRuntimeScheduler
    {
        private static readonly QuataVik.Services.Logging.FastLog Log = QuataVik.Services.Logging.FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

        public void Start(WatcherItem item, Func<System.Threading.CancellationToken, Task> runAsync)
        {
            if (item.IsRunning)
            {
                return;
            }

            item.Cts = new System.Threading.CancellationTokenSource();
            item.SetStatus("Watching");
            // The run catches its own exceptions, so the stored task completes without faulting
            // and awaiting it in StopAsync does not throw them.
            item.Task = Task.Run(async () =>
            {
                try
                {
                    await runAsync(item.Cts.Token);
                }
                catch (OperationCanceledException)
                {
                    item.SetStatus("Stopped");
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Watcher runtime crashed. Local={Local}", item.LocalFolder);
                    item.SetStatus("Crashed: " + ex.Message);
                }
                finally
                {
                    // Clearing Cts once the run ends means a later StopAsync has nothing to cancel
                    // and only awaits the task.
                    try { item.Cts?.Dispose(); } catch { }
                    item.Cts = null;
                }
            });
        }

        public async Task StopAsync(WatcherItem item)
        {
            // Both are read into locals first because the run's finally block can set item.Cts to
            // null at any moment.
            var task = item.Task;
            var cancellation = item.Cts;
            try
            {
                if (cancellation != null)
                {
                    await cancellation.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Watcher stop cancel failed. Local={Local}", item.LocalFolder);
            }

            try
            {
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Watcher stop await failed. Local={Local}", item.LocalFolder);
            }

            item.Task = null;
            // This is set after the await, so it also replaces a "Crashed: ..." status left by a
            // failed run.
            item.SetStatus("Stopped");
        }
    }
}
