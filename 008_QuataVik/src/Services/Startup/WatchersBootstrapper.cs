/*
 * Starts, stops and inspects the file watchers that upload local folders to storage buckets.
 * StartFromProfilesAsync reads external data profiles and keeps those whose sync role contains
 * SOURCE and that have a path, a bucket and both keys. It maps their rights and file patterns,
 * registers each one through the watcher manager, backfills extraction uploads, starts a root
 * re-check loop and writes Health:Profiles. GetWatcherConfigFingerprint hashes the same inputs, so
 * its result changes whenever they change, and ClearAllAsync removes every watcher. The busy
 * checks and PreemptBackfillAndDrainForegroundAsync read watcher queue counters, or a count
 * reported by the daemon, to wait until foreground uploads stop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Desktop.Interop;
using QuataVik.Services.Logging;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Startup;

/// <summary>
/// Owns watcher lifecycle actions used by local/server modes.
/// Startup decides when these actions are executed.
/// </summary>
internal sealed partial class WatchersBootstrapper : IWatchersBootstrapper
{
  /// <summary>
  /// Config key holding a foreground work count reported by the daemon; when it has a value,
  /// AreForegroundWatchersBusy uses it instead of the local watcher snapshots.
  /// </summary>
  private const string ForegroundWorkInProgressKey = "DaemonStats:ForegroundWorkInProgress";
  private readonly IAppConfig _appConfig;
  private readonly IAppSettings _appSettings;
  private readonly IWatcherManager _watcherManager;
  /// <summary>
  /// Optional; when null, the fingerprint records the default StorageProviderKind.
  /// </summary>
  private readonly IS3StorageProviderSelectionResolver _storageProviderSelectionResolver;
  /// <summary>
  /// Optional; when null, profile paths are used as stored and StartWatcherRootRecheckLoop does
  /// nothing.
  /// </summary>
  private readonly IProfileFolderResolver? _folderResolver;
  private readonly IWatcherFileCompletionProcessor _fileCompletionProcessor;


  public WatchersBootstrapper(
    IAppConfig appConfig, IAppSettings appSettings, IWatcherManager watcherManager,
    IS3StorageProviderSelectionResolver? storageProviderSelectionResolver = null,
    IProfileFolderResolver? profileFolderResolver = null,
    IWatcherFileCompletionProcessor? fileCompletionProcessor = null)
  {
    _appConfig = appConfig;
    _appSettings = appSettings;
    _folderResolver = profileFolderResolver;
    _watcherManager = watcherManager;
    _storageProviderSelectionResolver = storageProviderSelectionResolver;
    _fileCompletionProcessor = fileCompletionProcessor;
  }

  /// <summary>
  /// A watcher counts as busy if its Busy flag is set or it has active transfers or queued items;
  /// AreForegroundWatchersBusy ignores the Busy flag.
  /// </summary>
  public bool AreWatchersBusy() =>
    _watcherManager.Items.Any(w => w.Busy || w.ActiveTransfers > 0 || w.PendingQueueCount > 0);

  public bool AreForegroundWatchersBusy()
  {
    int? daemonReportedForegroundWork = _appConfig.Get<int?>(ForegroundWorkInProgressKey);
    if (daemonReportedForegroundWork.HasValue)
    {
      // Any positive count means busy; zero or a negative count means idle even if local watchers
      // still hold queued items.
      return daemonReportedForegroundWork.Value > 0;
    }

    // Local mode: compute from watcher snapshots (source of truth for live transfers/queues).
    return _watcherManager.Items.Any(w => w.ActiveTransfers > 0 || w.PendingQueueCount > 0);
  }

  public string GetWatcherConfigFingerprint()
  {
    StorageProviderKind providerKind = _storageProviderSelectionResolver?.ResolveWatchProviderKind()
      ?? default;
    // The variable is read raw here, so any non-blank value changes the fingerprint, while
    // StartFromProfilesAsync only acts on "1" or "true".
    string disableExternalEnv = Environment.GetEnvironmentVariable("TORTEREX_DISABLE_EXTERNAL_WATCHERS") ?? string.Empty;
    bool? isSyncActive = _appConfig.Get<bool?>("DeviceSettings:IsSyncActive");
    // Only profiles with a role containing SOURCE contribute, ordered by Index so the hash does
    // not depend on the order profiles are returned in. Keys are hashed per field, so changing a
    // key changes the fingerprint without the raw secret entering the string. Fields are joined by
    // '|' and formatted with the invariant culture, so dates and sizes hash the same on every
    // locale.
    var profileFingerprints = _appSettings.GetExternalDataProfiles(maxProfiles: 1000)
      .Where(p => !string.IsNullOrWhiteSpace(p.SyncRole)
        && p.SyncRole.Contains("SOURCE", StringComparison.OrdinalIgnoreCase))
      .OrderBy(p => p.Index)
      .Select(p => string.Create(
        CultureInfo.InvariantCulture,
        $"{p.Index}|{Normalize(p.Path)}|{Normalize(p.Bucket)}|{Normalize(p.BucketPath)}|{Normalize(p.SourceRights)}|{Normalize(p.TargetRights)}|{Normalize(p.DeviceType)}|{HashSensitive(p.AccessKey)}|{HashSensitive(p.SecretKey)}|{Normalize(p.FileMask)}|{Normalize(p.FileExclude)}|{Normalize(p.FolderRegexMask)}|{Normalize(p.FolderRegexExclude)}|{Normalize(p.FileRegexMask)}|{Normalize(p.FileRegexExclude)}|{NormalizeDate(p.DateCreatedMin)}|{NormalizeDate(p.DateCreatedMax)}|{NormalizeLong(p.MaxFileSizeBytes)}|{p.IdExternalDataProfile}"));

    // Three header lines, then one line per profile, are joined with '\n' and hashed with SHA-256;
    // the result is a 64-character uppercase hex string.
    string fingerprintSource = string.Join('\n', new[]
    {
      string.Create(CultureInfo.InvariantCulture, $"provider={providerKind}"),
      string.Create(CultureInfo.InvariantCulture, $"disableExternal={Normalize(disableExternalEnv)}"),
      string.Create(CultureInfo.InvariantCulture, $"syncActive={NormalizeBool(isSyncActive)}")
    }.Concat(profileFingerprints));

    byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(fingerprintSource));
    return Convert.ToHexString(bytes);
  }

  public async Task<bool> PreemptBackfillAndDrainForegroundAsync(
    TimeSpan foregroundDrainTimeout,
    CancellationToken token)
  {
    var log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    // A zero or negative timeout becomes one second, so the drain loop always polls at least once.
    TimeSpan timeout = foregroundDrainTimeout <= TimeSpan.Zero
      ? TimeSpan.FromSeconds(1)
      : foregroundDrainTimeout;
    int preemptRequested = 0;

    // Works on a copy of the list. Every watcher whose storage provider supports backfill
    // preemption is asked to yield, and a failure on one is logged without stopping the others.
    foreach (WatcherItem item in _watcherManager.Items.ToList())
    {
      token.ThrowIfCancellationRequested();
      if (item.StorageProvider is not IBackfillPreemptableStorageProvider preemptable)
      {
        continue;
      }

      try
      {
        if (preemptable.TryRequestBackfillPreemption("watchers-bootstrapper-control"))
        {
          // Counts only requests the provider accepted; the number is used just for logging.
          preemptRequested++;
        }
      }
      catch (Exception ex)
      {
        log.Warn(
          ex,
          "Backfill preemption request failed. Local={Local} Bucket={Bucket} Prefix={Prefix}",
          item.LocalFolder,
          item.Bucket,
          item.Prefix ?? string.Empty);
      }
    }

    DateTime deadlineUtc = DateTime.UtcNow.Add(timeout);
    // Polls every 200 ms until the deadline, which gives about five checks with the one-second
    // minimum. Cancellation throws from the check or from Task.Delay rather than returning false.
    while (DateTime.UtcNow < deadlineUtc)
    {
      token.ThrowIfCancellationRequested();
      if (!AreForegroundWatchersBusy())
      {
        log.Info("Foreground watcher queue drained after backfill preemption. Requested={Requested}", preemptRequested);
        return true;
      }

      await Task.Delay(200, token);
    }

    // One last check after the deadline catches a queue that emptied during the final delay.
    bool drained = !AreForegroundWatchersBusy();
    if (!drained)
    {
      log.Warn(
        "Foreground watcher queue did not drain before timeout. TimeoutSeconds={TimeoutSeconds} Requested={Requested}",
        timeout.TotalSeconds,
        preemptRequested);
    }

    return drained;
  }

  // In WatchersBootstrapper
  public async Task ClearAllAsync(CancellationToken token)
  {
    var mgr = _watcherManager;
    // Snapshot the current items to avoid enumerating while mutating
    var snapshot = mgr.Items.ToList();
    // Cancellation is checked between removals, so watchers already removed stay removed; a
    // removal that throws is ignored and the loop moves on.
    foreach (var w in snapshot)
    {
      token.ThrowIfCancellationRequested();
      try
      {
        await mgr.RemoveWatcherAsync(w);
      }
      catch
      {
        /* non-fatal during reconfigure */
      }
    }
  }

  // In WatchersBootstrapper
  public async Task StartFromProfilesAsync(CancellationToken token)
  {
    var log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    try
    {
      // Only "1" (exact) or "true" (any case) disables watchers; other values fall through.
      string disableExternalEnv = Environment.GetEnvironmentVariable("TORTEREX_DISABLE_EXTERNAL_WATCHERS");
      if (string.Equals(disableExternalEnv, "1", StringComparison.Ordinal) ||
          string.Equals(disableExternalEnv, "true", StringComparison.OrdinalIgnoreCase))
      {
        log.Info("Skipping external data watchers because TORTEREX_DISABLE_EXTERNAL_WATCHERS is enabled.");
        _appConfig.Set("Health:Profiles", "Skipped");
        return;
      }

      bool? isSyncActive = _appConfig.Get<bool?>("DeviceSettings:IsSyncActive");
      // A missing setting counts as active; only an explicit false skips startup.
      if (isSyncActive.HasValue && !isSyncActive.Value)
      {
        log.Info("Skipping external data watchers because DeviceSettings:IsSyncActive is disabled.");
        _appConfig.Set("Health:Profiles", "Skipped");
        return;
      }

      log.Debug("Looking for external data profiles in AppConfigService...");

      bool anyProfileKeys = false;
      int missingCredentials = 0;
      int started = 0, skipped = 0;
      var startedWatchers = new List<WatcherItem>();

      foreach (var p in _appSettings.GetExternalDataProfiles(maxProfiles: 1000))
      {
        token.ThrowIfCancellationRequested();

        // This is set for every profile, even ones skipped below, so a list holding only
        // non-source profiles still reports Ok rather than Empty.
        anyProfileKeys = true;

        // With a folder resolver, the resolved path replaces the stored one; bucket and bucket
        // path are lowercased before any check or use.
        string path = _folderResolver != null ? _folderResolver.Resolve(p) : p.Path;
        string role = p.SyncRole;
        string rights = p.SourceRights;
        string bucket = p.Bucket?.ToLower();
        string bucketpath = p.BucketPath?.ToLower();
        string accessKey = p.AccessKey;
        string secretKey = p.SecretKey;
        string mask = p.FileMask;
        string exclude = p.FileExclude;
        string folderRegexMask = p.FolderRegexMask;
        string folderRegexExclude = p.FolderRegexExclude;
        string fileRegexMask = p.FileRegexMask;
        string fileRegexExclude = p.FileRegexExclude;
        DateTimeOffset? dateCreatedMin = p.DateCreatedMin;
        DateTimeOffset? dateCreatedMax = p.DateCreatedMax;
        long? maxFileSizeBytes = p.MaxFileSizeBytes;
        Guid idExternalDataProfile = p.IdExternalDataProfile;


        // Only profiles whose role contains SOURCE, in any case, can start a watcher; others are
        // counted as skipped without a log line.
        if (string.IsNullOrWhiteSpace(role) ||
            !role.Contains("SOURCE", StringComparison.OrdinalIgnoreCase))
        {
          skipped++;
          continue;
        }

        if (string.IsNullOrWhiteSpace(path) || string.IsNullOrWhiteSpace(bucket))
        {
          log.Warn("Profile {Index} missing Path or Bucket. Skipping.", p.Index);
          skipped++;
          continue;
        }

        // skip profiles with missing creds
        if (string.IsNullOrWhiteSpace(accessKey) || string.IsNullOrWhiteSpace(secretKey))
        {
          log.Warn("Profile {Index} missing AccessKey or SecretKey. Skipping watcher startup.", p.Index);
          skipped++;
          missingCredentials++;
          continue;
        }

        var (overwrite, remove) = MapRights(rights);
        // Slashes at both ends are trimmed, so "/Docs/In/", already lowercased to "/docs/in/",
        // becomes "docs/in". A blank bucket path gives a null prefix.
        string prefix = string.IsNullOrWhiteSpace(bucketpath) ? null : bucketpath.Trim('/');

        var includes = SplitPatterns(mask);

        // include generated extraction artifacts in watcher uploads
        if (includes?.Count > 0)
        {
          // Artifact folders are added only when the mask produced patterns; with no mask,
          // includes stays null and no include filter is passed.
          includes.Add("*_thumbnails/*");
          includes.Add("*_metadata/*");
          includes.Add("*_extraction/*");
        }

        string[] includePatterns = includes?.ToArray();
        string[] excludePatterns = SplitPatterns(exclude)?.ToArray();

        // A failure for one profile is logged and the loop continues; that profile counts neither
        // as started nor as skipped and does not change the health value.
        try
        {
          log.Debug(
            "Starting watcher idx={Index} path='{Path}' bucket='{Bucket}' prefix='{Prefix}' rights='{Rights}' => overwrite={Overwrite}, remove={Remove}, includes={Includes}, excludes={Excludes}",
            p.Index, path, bucket, prefix, rights, overwrite, remove,
            includePatterns != null && includePatterns.Length > 0 ? string.Join('|', includePatterns) : "(none)",
            excludePatterns != null && excludePatterns.Length > 0 ? string.Join('|', excludePatterns) : "(none)");

          WatcherItem watcherItem = await _watcherManager.AddWatcherAsync(
            path, bucket, prefix, accessKey, secretKey, overwrite, remove, includePatterns, excludePatterns,
            folderRegexMask,
            folderRegexExclude,
            fileRegexMask,
            fileRegexExclude,
            dateCreatedMin,
            dateCreatedMax,
            maxFileSizeBytes,
            idExternalDataProfile);

          startedWatchers.Add(watcherItem);
          started++;
        }
        catch (Exception ex)
        {
          log.Error(ex, "Failed to start watcher idx={Index} path='{Path}' bucket='{Bucket}' prefix='{Prefix}'",
            p.Index, path, bucket, prefix);
        }
      }

      if (!anyProfileKeys)
      {
        log.Debug("No profiles found.");
      }

      log.Debug("Watchers started from profiles. started={Started}, skipped={Skipped}, missingCredentials={MissingCredentials}",
        started, skipped, missingCredentials);

      // Backfill covers only the watchers started in this call.
      await BackfillPendingExtractionUploadsAsync(startedWatchers, token);

      // Each call to this method starts its own re-check loop, which runs until the token is
      // cancelled.
      StartWatcherRootRecheckLoop(token, log);

      // Example: three profiles, one missing a key and two started, give Degraded; if the only
      // profile lacks a key, the result is Fail. Profiles skipped for role, path or bucket leave
      // Ok unchanged.
      String health = anyProfileKeys ? "Ok" : "Empty";
      if (missingCredentials > 0)
      {
        health = started > 0 ? "Degraded" : "Fail";
      }

      _appConfig.Set("Health:Profiles", health);
    }
    catch (Exception ex)
    {
      // Any error that escapes, including cancellation through the token, sets Health:Profiles to
      // Fail.
      log.Error(ex, "Error while starting watchers from profiles.");
      _appConfig.Set("Health:Profiles", "Fail");
    }
  }

  private void StartWatcherRootRecheckLoop(CancellationToken token, FastLog log)
  {
    if (_folderResolver == null)
    {
      return;
    }

    // Created once and reused on every tick.
    var relauncher = new WatcherRootRelauncher(_watcherManager, _folderResolver, null, default(TimeSpan?));
    // Fire-and-forget: runs on the thread pool, ticks every 60 seconds and calls RunOnceAsync once
    // per tick. Cancellation ends it quietly; any other exception ends it with a warning, and it
    // is not restarted.
    _ = Task.Run(async () =>
    {
      using var timer = new PeriodicTimer(TimeSpan.FromSeconds(60));
      try
      {
        while (await timer.WaitForNextTickAsync(token).ConfigureAwait(false))
        {
          await relauncher.RunOnceAsync(token).ConfigureAwait(false);
        }
      }
      catch (OperationCanceledException)
      {
        // shutdown
      }
      catch (Exception ex)
      {
        log.Warn(ex, "Watcher root re-check loop stopped.");
      }
    }, token);
  }

  private static bool TryResolveExtractionBackfillTarget(WatcherItem item, out string prefix)
  {
    // Backslashes become slashes and outer slashes are trimmed, so "\a\b\" gives "a/b". The result
    // is true only with a bucket, a non-empty prefix and a non-null Cts, so a watcher at the
    // bucket root is never a target.
    prefix = (item.Prefix ?? string.Empty).Replace('\\', '/').Trim('/');
    return !string.IsNullOrWhiteSpace(item.Bucket) &&
           !string.IsNullOrWhiteSpace(prefix) &&
           item.Cts != null;
  }

  private static List<string> SplitPatterns(string csvOrSeparated)
  {
    // Blank input gives null, meaning no filter; input that splits to nothing gives an empty list.
    // Commas, semicolons, tabs and line breaks all separate, and duplicates are dropped ignoring
    // case, keeping the first: "*.jpg; *.JPG,*.png" gives "*.jpg" and "*.png".
    if (string.IsNullOrWhiteSpace(csvOrSeparated)) return null;
    var parts = csvOrSeparated.Split([',', ';', '\n', '\r', '\t'],
        StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
      .Select(s => s.Trim())
      .Where(s => !string.IsNullOrWhiteSpace(s))
      .Distinct(StringComparer.OrdinalIgnoreCase)
      .ToList();

    return parts.Count > 0 ? parts : [];
  }

  private static (bool overwrite, bool remove) MapRights(string rights)
  {
    string r = rights?.Trim().ToUpperInvariant() ?? string.Empty;
    // Example: " read_write_delete " is trimmed and uppercased to READ_WRITE_DELETE, giving
    // overwrite and remove. READ_WRITE, blank and unknown values grant neither.
    return r switch
    {
      "READ_WRITE_OVERWRITE" => (overwrite: true, remove: false),
      "READ_WRITE_DELETE" => (overwrite: true, remove: true),
      "READ_WRITE" => (overwrite: false, remove: false),
      _ => (overwrite: false, remove: false)
    };
  }

  /// <summary>
  /// Null and blank collapse to empty, and surrounding whitespace is dropped, so padding changes do
  /// not alter the fingerprint.
  /// </summary>
  private static string Normalize(string value) =>
    string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();

  /// <summary>
  /// Conversion to UTC in round-trip form makes the same instant fingerprint the same whatever its
  /// offset.
  /// </summary>
  private static string NormalizeDate(DateTimeOffset? value) =>
    value?.UtcDateTime.ToString("O", CultureInfo.InvariantCulture) ?? string.Empty;

  private static string NormalizeLong(long? value) =>
    value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

  /// <summary>
  /// Null gives empty, distinct from the "0" for false, so an unset sync flag fingerprints
  /// differently from a disabled one.
  /// </summary>
  private static string NormalizeBool(bool? value)
  {
    if (!value.HasValue)
    {
      return string.Empty;
    }

    return value.Value ? "1" : "0";
  }

  private static string HashSensitive(string value)
  {
    // Blank keys give empty; others are trimmed and SHA-256 hashed, so only a digest of each key
    // enters the fingerprint string.
    if (string.IsNullOrWhiteSpace(value))
    {
      return string.Empty;
    }

    byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(value.Trim()));
    return Convert.ToHexString(bytes);
  }
}
