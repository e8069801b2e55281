/*
 * Runs named background loops that wait a fixed period and then call a tick callback, until they
 * are cancelled. A concurrent dictionary keyed by loop name holds each running loop's cancellation
 * source and keeps names unique. Each loop removes and disposes its own entry when it exits, and
 * StopAll only signals cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup
{
  internal sealed class DaemonBackgroundSupervisor : IDaemonBackgroundSupervisor
  {
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private readonly ConcurrentDictionary<string, CancellationTokenSource> _loopTokens =
      new ConcurrentDictionary<string, CancellationTokenSource>(StringComparer.Ordinal);

    public void StartPeriodicLoop(
      string loopName,
      TimeSpan period,
      string errorMessage,
      Func<CancellationToken, Task> tickAsync,
      CancellationToken token = default)
    {
      if (string.IsNullOrWhiteSpace(loopName))
        throw new ArgumentException("Loop name is required", nameof(loopName));

      var loopCts = CancellationTokenSource.CreateLinkedTokenSource(token);
      // A second start with a name that is already running is ignored, and the new source it
      // created is disposed.
      if (!_loopTokens.TryAdd(loopName, loopCts))
      {
        loopCts.Dispose();
        _logger.Debug("daemon-loop-skip loop={Loop} reason=already-running", loopName);
        return;
      }

      _ = Task.Run(async () =>
      {
        try
        {
          while (!loopCts.Token.IsCancellationRequested)
          {
            try
            {
              // The wait comes before the tick, so the first tick happens one full period after
              // the start, not immediately.
              await Task.Delay(period, loopCts.Token).ConfigureAwait(false);
              if (loopCts.Token.IsCancellationRequested)
                break;

              await tickAsync(loopCts.Token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
              break;
            }
            catch (Exception ex)
            {
              _logger.Error(ex, errorMessage);
            }
          }
        }
        finally
        {
          // Cleanup happens here, not in StopAll, so an entry disappears only once its loop has
          // actually finished.
          if (_loopTokens.TryRemove(loopName, out var cts))
            cts.Dispose();
        }
      }, loopCts.Token);
    }

    public void StopAll()
    {
      // Exceptions from Cancel, such as one thrown by a registered callback, are swallowed so that
      // the remaining loops are still signalled.
      foreach (var entry in _loopTokens)
      {
        try
        {
          entry.Value.Cancel();
        }
        catch
        {
        }
      }
    }
  }
}
