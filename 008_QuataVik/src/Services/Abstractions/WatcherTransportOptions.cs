namespace QuataVik.Services.Abstractions;

/// <summary>
/// The debounce interval is an int in milliseconds, while RetryDelay is a TimeSpan.
/// </summary>
public sealed record WatcherTransportOptions(
    bool WithSsl,
    int DebounceIntervalMs,
    bool Overwrite,
    bool RemoveOnDelete,
    int MaxRetryCount,
    TimeSpan RetryDelay
);
