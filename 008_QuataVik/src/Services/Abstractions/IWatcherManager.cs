/*
 * Owns the observable list of folder watchers and their lifecycle. A watcher is added either with
 * local options only or with a full bucket, prefix, credential and filter set. It is then started,
 * stopped and removed. Start can take overrides for the delete and overwrite flags.
 */
using System.Collections.ObjectModel;

namespace QuataVik.Services.Abstractions;

public interface IWatcherManager
{
    ObservableCollection<WatcherItem> Items { get; }

    Task<WatcherItem> AddWatcherAsync(string localFolder, bool removeOnDelete, bool overwrite);
    /// <summary>
    /// Parameter order differs from the shorter overload: here overwrite comes before
    /// removeOnDelete, so check positional calls carefully.
    /// </summary>
    Task<WatcherItem> AddWatcherAsync(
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
        Guid externalDataProfileId = default);

    Task StartWatcherAsync(WatcherItem item, bool? removeOnDeleteOverride = null, bool? overwriteOverride = null);
    Task StopWatcherAsync(WatcherItem item);
    Task RemoveWatcherAsync(WatcherItem item);
}
