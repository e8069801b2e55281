using System.Collections.ObjectModel;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using ReactiveUI;

namespace QuataVik.Services;

/// <summary>
/// The app's folder watchers: adds them, starts each as a transport run on the runtime scheduler,
/// stops and removes them.
/// </summary>
internal sealed class WatcherManager : IWatcherManager
{
    private const int DebounceIntervalMs = 5_000;
    private const int MaxRetryCount = 3;
    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IWatcherRuntimeScheduler _scheduler;
    private readonly IWatcherTransportCoordinator _transport;
    private readonly IS3ConnectionProfileResolver _connectionProfileResolver;
    private readonly IAppConfig _appConfig;

    public WatcherManager(
        IWatcherRuntimeScheduler scheduler,
        IWatcherTransportCoordinator transport,
        IS3ConnectionProfileResolver connectionProfileResolver,
        IAppConfig appConfig)
    {
        _scheduler = scheduler;
        _transport = transport;
        _connectionProfileResolver = connectionProfileResolver;
        _appConfig = appConfig;
    }

    public ObservableCollection<WatcherItem> Items { get; } = new();

    /// <summary>A watcher of the folder into the configured S3 bucket and prefix.</summary>
    public Task<WatcherItem> AddWatcherAsync(string localFolder, bool removeOnDelete, bool overwrite)
    {
        if (!_connectionProfileResolver.TryResolve(out var profile, out var error))
        {
            throw new InvalidOperationException(error);
        }

        return AddWatcherAsync(localFolder, profile.Bucket, profile.Prefix ?? string.Empty, profile.AccessKey, profile.SecretKey, overwrite, removeOnDelete);
    }

    public async Task<WatcherItem> AddWatcherAsync(
        string localFolder,
        string bucket,
        string prefix,
        string accessKey,
        string secretKey,
        bool overwrite,
        bool removeOnDelete,
        string[]? includes = null,
        string[]? excludes = null,
        string? folderRegexMask = null,
        string? folderRegexExclude = null,
        string? fileRegexMask = null,
        string? fileRegexExclude = null,
        DateTimeOffset? dateCreatedMin = null,
        DateTimeOffset? dateCreatedMax = null,
        long? maxFileSizeBytes = null,
        Guid externalDataProfileId = default)
    {
        var item = new WatcherItem
        {
            LocalFolder = localFolder,
            Bucket = bucket,
            Prefix = prefix,
            AccessKey = accessKey,
            SecretKey = secretKey,
            Overwrite = overwrite,
            RemoveOnDelete = removeOnDelete,
            Includes = includes,
            Excludes = excludes,
            FolderRegexMask = folderRegexMask,
            FolderRegexExclude = folderRegexExclude,
            FileRegexMask = fileRegexMask,
            FileRegexExclude = fileRegexExclude,
            DateCreatedMin = dateCreatedMin,
            DateCreatedMax = dateCreatedMax,
            MaxFileSizeBytes = maxFileSizeBytes,
            ExternalDataProfileId = externalDataProfileId,
        };
        item.StartCommand = ReactiveCommand.CreateFromTask(() => StartWatcherAsync(item));
        item.StopCommand = ReactiveCommand.CreateFromTask(() => StopWatcherAsync(item));
        item.RemoveCommand = ReactiveCommand.CreateFromTask(() => RemoveWatcherAsync(item));
        Items.Add(item);
        Log.Info("Watcher added. Local={Local} Bucket={Bucket} Prefix={Prefix}", localFolder, bucket, prefix);
        await StartWatcherAsync(item);
        return item;
    }

    public Task StartWatcherAsync(WatcherItem item, bool? removeOnDeleteOverride = null, bool? overwriteOverride = null)
    {
        if (removeOnDeleteOverride.HasValue)
        {
            item.RemoveOnDelete = removeOnDeleteOverride.Value;
        }

        if (overwriteOverride.HasValue)
        {
            item.Overwrite = overwriteOverride.Value;
        }

        var options = new WatcherTransportOptions(
            _appConfig.Get<bool?>("Local:S3:WithSsl") ?? true,
            DebounceIntervalMs,
            item.Overwrite,
            item.RemoveOnDelete,
            MaxRetryCount,
            RetryDelay);
        _scheduler.Start(item, ct => _transport.RunAsync(item, options, ct));
        return Task.CompletedTask;
    }

    public Task StopWatcherAsync(WatcherItem item) => _scheduler.StopAsync(item);

    public async Task RemoveWatcherAsync(WatcherItem item)
    {
        await _scheduler.StopAsync(item);
        Items.Remove(item);
        Log.Info("Watcher removed. Local={Local}", item.LocalFolder);
    }
}
