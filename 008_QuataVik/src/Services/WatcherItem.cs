using System.Windows.Input;
using QuataVik.Services.Storage.Abstractions;
using ReactiveUI;

namespace QuataVik.Services;

/// <summary>
/// One folder watcher: the local folder and the bucket it mirrors to, its filters, the storage
/// connection and task running it, and the counters its transport reports.
/// </summary>
public sealed class WatcherItem : ReactiveObject
{
    private string _status = "Stopped";
    private bool _busy;
    private int _activeTransfers;
    private int _pendingQueueCount;
    private WatcherQueueSnapshot _queueSnapshot = WatcherQueueSnapshot.Empty;

    public string LocalFolder { get; init; } = string.Empty;
    public string Bucket { get; init; } = string.Empty;
    public string? Prefix { get; init; }
    public string AccessKey { get; init; } = string.Empty;
    public string SecretKey { get; init; } = string.Empty;
    public bool Overwrite { get; set; }
    public bool RemoveOnDelete { get; set; }
    public string[]? Includes { get; init; }
    public string[]? Excludes { get; init; }
    public string? FolderRegexMask { get; init; }
    public string? FolderRegexExclude { get; init; }
    public string? FileRegexMask { get; init; }
    public string? FileRegexExclude { get; init; }
    public DateTimeOffset? DateCreatedMin { get; init; }
    public DateTimeOffset? DateCreatedMax { get; init; }
    public long? MaxFileSizeBytes { get; init; }
    public Guid ExternalDataProfileId { get; init; }

    /// <summary>The connected storage the transport mirrors to; null until first connected.</summary>
    public IObjectStorageProvider? StorageProvider { get; set; }

    /// <summary>Cancels the running watch.</summary>
    public CancellationTokenSource? Cts { get; set; }

    /// <summary>The running watch; null when stopped.</summary>
    public Task? Task { get; set; }

    public bool IsRunning => Task is { IsCompleted: false };

    public string IncludeCsv => Includes is { Length: > 0 } ? string.Join(", ", Includes) : string.Empty;

    public string ExcludeCsv => Excludes is { Length: > 0 } ? string.Join(", ", Excludes) : string.Empty;

    public ICommand? StartCommand { get; set; }
    public ICommand? StopCommand { get; set; }
    public ICommand? RemoveCommand { get; set; }

    public string Status
    {
        get => _status;
        private set => this.RaiseAndSetIfChanged(ref _status, value);
    }

    public bool Busy
    {
        get => _busy;
        private set => this.RaiseAndSetIfChanged(ref _busy, value);
    }

    public int ActiveTransfers => Volatile.Read(ref _activeTransfers);

    public int PendingQueueCount => Volatile.Read(ref _pendingQueueCount);

    public WatcherQueueSnapshot QueueSnapshot => Volatile.Read(ref _queueSnapshot);

    /// <summary>Whether the transport lists the queued paths, and how many rows it lists.</summary>
    public bool QueueDetailsEnabled { get; private set; }

    public int QueueDetailsVisibleRows { get; private set; }

    public void SetStatus(string status) => Status = status;

    public void SetBusy(bool busy) => Busy = busy;

    public void IncrementActiveTransfers() => Interlocked.Increment(ref _activeTransfers);

    /// <summary>Never goes below zero.</summary>
    public void DecrementActiveTransfers()
    {
        int current;
        do
        {
            current = Volatile.Read(ref _activeTransfers);
            if (current <= 0)
            {
                return;
            }
        }
        while (Interlocked.CompareExchange(ref _activeTransfers, current - 1, current) != current);
    }

    public void SetPendingQueueCount(int count) => Volatile.Write(ref _pendingQueueCount, Math.Max(0, count));

    public void SetQueueSnapshot(WatcherQueueSnapshot snapshot) => Volatile.Write(ref _queueSnapshot, snapshot ?? WatcherQueueSnapshot.Empty);

    public void SetQueueDetailsMode(bool enabled, int visibleRows)
    {
        QueueDetailsEnabled = enabled;
        QueueDetailsVisibleRows = Math.Max(0, visibleRows);
    }
}
