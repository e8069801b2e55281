namespace QuataVik.Infrastructure.Storage;

/// <summary>
/// Limits transfer speed to a number of bytes per second shared by every transfer that uses it:
/// each transfer asks for its bytes before sending them and waits until they fit in the rate.
/// </summary>
public sealed class BandwidthLimiter
{
    private readonly object _gate = new();
    private double _available;
    private long _lastTicks = Environment.TickCount64;

    public BandwidthLimiter(long maximumBytesPerSecond)
    {
        MaximumBytesPerSecond = maximumBytesPerSecond;
        _available = maximumBytesPerSecond;
    }

    /// <summary>The rate; zero or less means no limit.</summary>
    public long MaximumBytesPerSecond { get; set; }

    public async Task WaitAsync(int bytes, CancellationToken token)
    {
        while (true)
        {
            TimeSpan delay;
            lock (_gate)
            {
                var rate = MaximumBytesPerSecond;
                if (rate <= 0)
                {
                    return;
                }

                var now = Environment.TickCount64;
                _available = Math.Min(rate, _available + (now - _lastTicks) * rate / 1000.0);
                _lastTicks = now;
                if (_available >= Math.Min(bytes, rate))
                {
                    _available -= bytes;
                    return;
                }

                delay = TimeSpan.FromMilliseconds(Math.Max(1, (Math.Min(bytes, rate) - _available) * 1000.0 / rate));
            }

            await Task.Delay(delay, token).ConfigureAwait(false);
        }
    }
}
