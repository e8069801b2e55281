/*
 * Tracks message ids whose commands are running, each paired with a cancellation source linked to
 * a caller's token, and remembers recently finished ids so they are not started again. TryBegin
 * refuses blank, running or recently completed ids, Complete disposes the source and records a
 * finish time, and TryCancel signals a running source. Finished ids expire after five minutes and
 * are capped at 256, with the oldest dropped first.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;

namespace QuataVik.Services.Startup;

internal sealed class DaemonInflightCommandTracker
{
    private const int CompletedLimit = 256;
    private static readonly TimeSpan CompletedRetention = TimeSpan.FromMinutes(5);

    private readonly ConcurrentDictionary<string, CancellationTokenSource> _inflight =
        new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, DateTime> _completed =
        new(StringComparer.Ordinal);

    public bool TryBegin(string messageId,
                         CancellationToken token,
                         out CancellationTokenSource source)
    {
        source = null;
        // WasCompleted prunes first, so an id that finished more than five minutes ago can begin
        // again.
        if (string.IsNullOrWhiteSpace(messageId) || WasCompleted(messageId))
            return false;

        var linked = CancellationTokenSource.CreateLinkedTokenSource(token);
        // When the id is already running, this new linked source was never stored, so it is
        // disposed here.
        if (!_inflight.TryAdd(messageId, linked))
        {
            linked.Dispose();
            return false;
        }

        source = linked;
        return true;
    }

    public void Complete(string messageId)
    {
        if (string.IsNullOrWhiteSpace(messageId)) return;
        // The id is recorded as completed even if it never began, so a later TryBegin for it is
        // refused.
        if (_inflight.TryRemove(messageId, out var source))
            source.Dispose();

        var now = DateTime.UtcNow;
        _completed[messageId] = now;
        Prune(now);
    }

    public bool TryCancel(string messageId)
    {
        if (string.IsNullOrWhiteSpace(messageId)) return false;
        if (!_inflight.TryGetValue(messageId, out var source)) return false;
        source.Cancel();
        return true;
    }

    public bool IsInFlight(string messageId)
        => !string.IsNullOrWhiteSpace(messageId) && _inflight.ContainsKey(messageId);

    public bool WasCompleted(string messageId)
    {
        if (string.IsNullOrWhiteSpace(messageId))
            return false;

        Prune(DateTime.UtcNow);
        return _completed.ContainsKey(messageId);
    }

    private void Prune(DateTime now)
    {
        foreach (var key in _completed
            .Where(pair => now - pair.Value > CompletedRetention)
            .Select(pair => pair.Key)
            .ToList())
        {
            _completed.TryRemove(key, out _);
        }

        if (_completed.Count <= CompletedLimit)
            return;

        // With 260 entries left after expiry, the 4 with the oldest timestamps are removed.
        foreach (var key in _completed
            .OrderBy(pair => pair.Value)
            .Take(_completed.Count - CompletedLimit)
            .Select(pair => pair.Key)
            .ToList())
        {
            _completed.TryRemove(key, out _);
        }
    }
}
