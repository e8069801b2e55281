/*
 * Runs one watcher's local-folder-to-bucket mirroring through an object storage provider and
 * retries connection or mirror failures up to a configured count. It also turns the provider's
 * callbacks into per-watcher counters, sums them across watchers, and writes the totals to app
 * config as daemon stats and audit snapshot values. RunAsync seeds the per-watcher entries and
 * passes local callbacks into MirrorLocalToBucketWatchAsync; its finally block removes those
 * entries again so that totals stop counting the watcher. Pending and active counts are split into
 * a foreground lane and a backfill full-sync lane. Queue snapshots drive full-sync start and
 * completion detection, which persists audit state and asks the snapshot publisher to publish.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Settings;
using QuataVik.Services.Storage.Abstractions;
using IAppConfig = QuataVik.Services.Abstractions.IAppConfig;

namespace QuataVik.Services
{
	/// <summary>
	/// One instance can serve several watchers at once, so all per-watcher state lives in
	/// dictionaries keyed by CreateWatcherKey, and each published figure is a sum over those
	/// dictionaries.
	/// </summary>
	internal sealed class WatcherTransportCoordinator : IWatcherTransportCoordinator
	{
		/// <summary>
		/// Daemon stat keys written to app config, which is where these totals are read back from.
		/// </summary>
		private const string NoFilesToSyncKey = "DaemonStats:NoFilesToSync";
		private const string SyncedFilesKey = "DaemonStats:SyncedFiles";
		private const string FailedFilesKey = "DaemonStats:FailedFiles";
		private const string CurrentSpeedKey = "DaemonStats:CurrentSpeedBytesPerSecond";
		private const string ForegroundWorkInProgressKey = "DaemonStats:ForegroundWorkInProgress";
		private const string ForegroundActiveTransfersKey = "DaemonStats:ForegroundActiveTransfers";

		private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

		private readonly IWatcherFileCompletionProcessor _fileCompletionProcessor;
		private readonly IAppConfig _appConfig;
		private readonly IObjectStorageProviderFactory _storageProviderFactory;
		private readonly IS3StorageProviderSelectionResolver _storageProviderSelectionResolver;
		private readonly IApiCoreHelper? _apiCoreHelper;
		private readonly IS3SessionRepairService? _s3SessionRepairService;
		private readonly IAuditSnapshotPublisher _auditSnapshotPublisher;
		/// <summary>
		/// Process-wide totals across all watchers, changed with Interlocked because callbacks may
		/// arrive on different threads.
		/// </summary>
		private long _syncedFiles;
		private long _failedFiles;
		private long _fullSyncCurrentRunUploadedFiles;
		private long _fullSyncLastRunUploadedFiles;
		private long _uploadedTodayCount;
		/// <summary>
		/// 1 while any watcher's queue snapshot reports a full sync running, 0 otherwise;
		/// UpdateFullSyncState compares against it to detect start and completion edges.
		/// </summary>
		private int _fullSyncCurrentlyRunning;
		/// <summary>
		/// Largest summed slow-queue size seen during the current or last full-sync run.
		/// </summary>
		private int _fullSyncQueueSizeWhileRunning;
		private DateTime? _fullSyncLastStartedAtUtc;
		private DateTime? _fullSyncLastCompletedAtUtc;
		/// <summary>
		/// UTC day that _uploadedTodayCount belongs to; the count restarts from zero when an upload
		/// completes on a later day.
		/// </summary>
		private DateTime _uploadedTodayDateUtc;
		/// <summary>
		/// Combined foreground plus backfill pending count per watcher, always recomputed by
		/// UpdateCombinedPendingCount rather than set directly from callbacks.
		/// </summary>
		private readonly ConcurrentDictionary<string, int> _pendingCountsByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, int> _foregroundPendingCountsByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, int> _backfillPendingCountsByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		/// <summary>
		/// Active transfers as reported by the item itself, whereas the two lane dictionaries below
		/// are counted here from start and finalize callbacks.
		/// </summary>
		private readonly ConcurrentDictionary<string, int> _activeTransfersByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, int> _foregroundActiveTransfersByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, int> _backfillActiveTransfersByWatcher = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);
		/// <summary>
		/// Lane of the most recent progress report; it decides which lane a started, finalized or
		/// completed file is counted against.
		/// </summary>
		private readonly ConcurrentDictionary<string, StorageTransferLane> _currentLaneByWatcher = new ConcurrentDictionary<string, StorageTransferLane>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, WatcherQueueSnapshot> _queueSnapshotsByWatcher = new ConcurrentDictionary<string, WatcherQueueSnapshot>(StringComparer.Ordinal);
		private readonly ConcurrentDictionary<string, double> _speedBytesPerSecondByWatcher = new ConcurrentDictionary<string, double>(StringComparer.Ordinal);
		/// <summary>
		/// Previous byte count and time per watcher, used as the baseline for the next speed
		/// calculation.
		/// </summary>
		private readonly ConcurrentDictionary<string, ThroughputSample> _lastThroughputSampleByWatcher = new ConcurrentDictionary<string, ThroughputSample>(StringComparer.Ordinal);

		// Explicit watcher collaborators keep transfer, reporting, and S3 identity bootstrapping injectable and testable.
		public WatcherTransportCoordinator(IWatcherFileCompletionProcessor fileCompletionProcessor, IAppConfig appConfig, IObjectStorageProviderFactory storageProviderFactory, IS3StorageProviderSelectionResolver storageProviderSelectionResolver, IAuditSnapshotPublisher auditSnapshotPublisher, IApiCoreHelper? apiCoreHelper = null, IS3SessionRepairService? s3SessionRepairService = null)
		{
			_fileCompletionProcessor = fileCompletionProcessor;
			_appConfig = appConfig;
			_storageProviderFactory = storageProviderFactory;
			_storageProviderSelectionResolver = storageProviderSelectionResolver;
			_auditSnapshotPublisher = auditSnapshotPublisher;
			_apiCoreHelper = apiCoreHelper;
			_s3SessionRepairService = s3SessionRepairService;
			// Stats start from zero for each instance; only the audit snapshot values are restored
			// from config.
			_appConfig.Set(NoFilesToSyncKey, 0);
			_appConfig.Set(ForegroundWorkInProgressKey, 0);
			_appConfig.Set(ForegroundActiveTransfersKey, 0);
			_appConfig.Set(CurrentSpeedKey, 0.0);
			_appConfig.Set(SyncedFilesKey, 0L);
			_appConfig.Set(FailedFilesKey, 0L);
			InitializeAuditSnapshotState();
		}

		/// <summary>
		/// Tries to establish an S3 session in the daemon slot before watching starts; without a
		/// repair service it does nothing. A false result or a non-cancellation failure is only
		/// logged, so the watcher still starts and later connection errors go through RunAsync's
		/// retry loop.
		/// </summary>
		private async Task EnsureS3IdentityAsync(CancellationToken ct)
		{
			if (_s3SessionRepairService is null) return;
			try
			{
				bool established = await _s3SessionRepairService.EnsureS3SessionAsync(QuataVik.Services.Abstractions.SessionSlot.Daemon, ct, false).ConfigureAwait(false);
				if (!established)
				{
					Log.Warn("S3 identity could not be established from the daemon/user identity before the watcher started.", Array.Empty<object>());
				}
			}
			catch (OperationCanceledException) when (ct.IsCancellationRequested)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex ?? new Exception("(null)"), "S3 identity repair before the watcher start failed.", Array.Empty<object>());
			}
		}
		// Transfer ownership stays in the coordinator; the watcher object remains framework-level orchestration only.
		public async Task RunAsync(WatcherItem item, WatcherTransportOptions options, CancellationToken ct)
		{
			// Ensure S3 identity exists from the existing logged-in user/session before the watcher starts.
			await EnsureS3IdentityAsync(ct).ConfigureAwait(false);
			// Counts failed tries across the whole run; it is never reset, because a successful
			// mirror call returns from the method.
			int attempt = 0;
			IObjectStorageProvider? provider = null;
			// The provider kind is resolved once per run, so every retry reconnects with the same
			// kind.
			StorageProviderKind kind = _storageProviderSelectionResolver.ResolveWatchProviderKind();
			string watcherKey = CreateWatcherKey(item);
			item.SetQueueSnapshot(WatcherQueueSnapshot.Empty);
			// Seeds this watcher's entries before any callback fires, so the first sums already
			// include it; backfill counts start at zero until progress for that lane arrives.
			_foregroundPendingCountsByWatcher[watcherKey] = Math.Max(0, item.PendingQueueCount);
			_backfillPendingCountsByWatcher[watcherKey] = 0;
			UpdateCombinedPendingCount(watcherKey);
			_activeTransfersByWatcher[watcherKey] = Math.Max(0, item.ActiveTransfers);
			_foregroundActiveTransfersByWatcher[watcherKey] = 0;
			_backfillActiveTransfersByWatcher[watcherKey] = 0;
			_currentLaneByWatcher[watcherKey] = StorageTransferLane.ForegroundWatcher;
			_speedBytesPerSecondByWatcher[watcherKey] = 0.0;
			PublishPendingAndActiveCounts();
			PublishCurrentSpeed();
			// Local callbacks capture item and watcherKey so that the shared handlers can update
			// the right dictionary entries.
			void OnProgress(StorageTransferProgress p)
			{
				HandleProgressUpdate(item, watcherKey, p);
			}
			void OnFileStarted(string _)
			{
				HandleFileStarted(item, watcherKey);
			}
			void OnFile(string key)
			{
				// The completion task is not awaited, so the provider's callback does not wait for
				// completion processing; that method catches and logs its own processing errors.
				_ = HandleFileCompletedAsync(item, watcherKey, key);
			}
			void OnFileFailed(string _)
			{
				HandleFileFailed();
			}
			void OnFileFinalized(string _)
			{
				HandleFileFinalized(item, watcherKey);
			}
			// Pending queue changes from the provider refresh only the foreground lane; backfill
			// pending comes from progress reports.
			void OnPendingQueueCountChanged(int cnt)
			{
				item.SetPendingQueueCount(cnt);
				_foregroundPendingCountsByWatcher[watcherKey] = Math.Max(0, cnt);
				UpdateCombinedPendingCount(watcherKey);
				PublishNoFilesToSync();
				PublishForegroundWorkInProgress();
			}
			// The snapshot stored for full-sync detection is read back from the item after it is
			// set, rather than taken from the argument.
			void OnQueueSnapshotChanged(WatcherQueueSnapshot snapshot)
			{
				item.SetQueueSnapshot(snapshot);
				_queueSnapshotsByWatcher[watcherKey] = item.QueueSnapshot;
				UpdateFullSyncState();
			}
			try
			{
				while (true)
				{
					try
					{
						// A provider kept on the item from an earlier run is dropped when its kind
						// differs from the resolved one, forcing a new connection below.
						if (item.StorageProvider != null && item.StorageProvider.ProviderKind != kind)
						{
							item.StorageProvider = null;
						}
						if (item.StorageProvider == null)
						{
							provider = _storageProviderFactory.Create(kind);
							// When no endpoint is configured and the ApiCore helper exists, the
							// endpoints are requested once and resolved again; if the endpoint is
							// still blank, the thrown exception is caught below and counts as one
							// retry attempt.
							string endpoint = S3EndpointResolver.Resolve(_appConfig, kind);
							if (string.IsNullOrWhiteSpace(endpoint) && _apiCoreHelper != null)
							{
								// Ask ApiCore to repair the storage endpoints when none is configured yet.
								await _apiCoreHelper.EnsureStorageEndpointsAsync(ct).ConfigureAwait(false);
								endpoint = S3EndpointResolver.Resolve(_appConfig, kind);
							}
							if (string.IsNullOrWhiteSpace(endpoint))
							{
								throw new InvalidOperationException("The S3 host was not provided by ApiCore for this deployment. Connect to ApiCore so the device profile brings its S3 endpoint, or run the S3 setup wizard to fetch and cache it.");
							}
							// Connects with the item's own access key and secret and with the SSL
							// choice from the options; only after a successful connect is the
							// provider stored on the item and reused on later retries.
							await provider.ConnectAsync(new ObjectStorageConnectionOptions(endpoint, item.AccessKey, item.SecretKey, null, null, options.WithSsl), default(CancellationToken));
							item.StorageProvider = provider;
							Log.Info("Watcher transport initialized. Local={Local} Provider={Provider}", item.LocalFolder, kind);
							provider = null;
						}
						// An empty or whitespace prefix is passed as null, and the sync rules are
						// null when the item sets no filters; the two queue-detail lambdas are
						// read live, so later changes to the item take effect.
						await item.StorageProvider.MirrorLocalToBucketWatchAsync(item.LocalFolder, item.Bucket, string.IsNullOrWhiteSpace(item.Prefix) ? null : item.Prefix, options.RemoveOnDelete, options.Overwrite, options.DebounceIntervalMs, item.Includes, item.Excludes, BuildSyncRules(item), new InlineProgress<StorageTransferProgress>(OnProgress), OnFileStarted, OnFile, OnFileFailed, OnFileFinalized, OnPendingQueueCountChanged, OnQueueSnapshotChanged, () => item.QueueDetailsEnabled, () => item.QueueDetailsVisibleRows, ct);
						return;
					}
					catch (OperationCanceledException)
					{
						// Any OperationCanceledException ends the run without a retry, whatever
						// its source.
						throw;
					}
					catch (Exception ex)
					{
						// With MaxRetryCount 3, failures one to three each wait RetryDelay and try
						// again, and the fourth failure is rethrown, giving at most four tries.
						int currentAttempt = ++attempt;
						if (currentAttempt > options.MaxRetryCount)
						{
							throw;
						}
						Log.Warn(ex ?? new Exception("(null)"), "Watcher transport failed. Retry {Attempt}/{Max}. Local={Local}", attempt, options.MaxRetryCount, item.LocalFolder);
						// If the token is cancelled during this delay, the cancellation exception
						// propagates out of the loop.
						await Task.Delay(options.RetryDelay, ct);
					}
					// Covers a cancellation that arrives after the delay has finished, so no
					// further try starts.
					if (ct.IsCancellationRequested)
					{
						break;
					}
				}
			}
			finally
			{
				// Cleanup runs on return, cancellation and final failure alike: the item's queue
				// view is cleared, and every dictionary entry for this watcher is removed so that
				// the sums stop including it.
				item.SetQueueDetailsMode(enabled: false, 0);
				item.SetQueueSnapshot(WatcherQueueSnapshot.Empty);
				_pendingCountsByWatcher.TryRemove(watcherKey, out int _);
				_foregroundPendingCountsByWatcher.TryRemove(watcherKey, out int _);
				_backfillPendingCountsByWatcher.TryRemove(watcherKey, out int _);
				_activeTransfersByWatcher.TryRemove(watcherKey, out int _);
				_foregroundActiveTransfersByWatcher.TryRemove(watcherKey, out int _);
				_backfillActiveTransfersByWatcher.TryRemove(watcherKey, out int _);
				_currentLaneByWatcher.TryRemove(watcherKey, out var _);
				_queueSnapshotsByWatcher.TryRemove(watcherKey, out var _);
				_speedBytesPerSecondByWatcher.TryRemove(watcherKey, out var _);
				_lastThroughputSampleByWatcher.TryRemove(watcherKey, out var _);
				// Removing this watcher's snapshot can end a full sync, so the state is
				// re-evaluated before the totals are republished.
				UpdateFullSyncState();
				PublishPendingAndActiveCounts();
				PublishCurrentSpeed();
			}
		}

		/// <summary>
		/// The item's counter is the source of truth for the overall active count, while the lane
		/// counter is chosen by the lane of the most recent progress report.
		/// </summary>
		private void HandleFileStarted(WatcherItem item, string watcherKey)
		{
			item.IncrementActiveTransfers();
			_activeTransfersByWatcher[watcherKey] = Math.Max(0, item.ActiveTransfers);
			IncrementLaneActiveTransfers(watcherKey);
			PublishPendingAndActiveCounts();
		}

		/// <summary>
		/// The synced total and the audit count rise before completion processing runs, so an
		/// upload counts as synced even when processing later fails. The object key is mapped back
		/// to the local file path, and processing uses the item's own cancellation token, not the
		/// run's token.
		/// </summary>
		private async Task HandleFileCompletedAsync(WatcherItem item, string watcherKey, string key)
		{
			Interlocked.Increment(ref _syncedFiles);
			_appConfig.Set(SyncedFilesKey, Math.Max(0L, Interlocked.Read(in _syncedFiles)));
			TrackAuditUploadCompleted(watcherKey);
			try
			{
				string rel = KeyToLocalRelative(key, item.Prefix);
				string full = Path.Combine(item.LocalFolder, rel);
				await _fileCompletionProcessor.ProcessAsync(new Thumbs.PairingFileInfo
				{
					Filename = full,
					Bucket = item.Bucket,
					ObjectKey = key,
					idExternalDataProfile = item.ExternalDataProfileId
				}, item.Prefix ?? string.Empty, item.Cts?.Token ?? CancellationToken.None);
			}
			catch (Exception ex)
			{
				Log.Error(ex ?? new Exception("(null)"), "Watcher completion processing failed. Local={Local} Key={Key}", item.LocalFolder, key);
			}
		}

		/// <summary>
		/// Increments only the failed total; active counts are released by the finalize callback.
		/// </summary>
		private void HandleFileFailed()
		{
			Interlocked.Increment(ref _failedFiles);
			_appConfig.Set(FailedFilesKey, Math.Max(0L, Interlocked.Read(in _failedFiles)));
		}

		/// <summary>
		/// Counterpart of HandleFileStarted; when the item has no active transfers left, the speed
		/// for this watcher drops to zero so that a stale rate is not kept.
		/// </summary>
		private void HandleFileFinalized(WatcherItem item, string watcherKey)
		{
			item.DecrementActiveTransfers();
			_activeTransfersByWatcher[watcherKey] = Math.Max(0, item.ActiveTransfers);
			DecrementLaneActiveTransfers(watcherKey);
			if (item.ActiveTransfers == 0)
			{
				ResetCurrentSpeed(watcherKey);
			}
			PublishPendingAndActiveCounts();
		}

		/// <summary>
		/// Applies one progress report: it records the lane, refreshes the foreground pending and
		/// active counts from the item, sets the item's status text and busy flag by phase, then
		/// updates the lane pending counts and republishes the totals.
		/// </summary>
		private void HandleProgressUpdate(WatcherItem item, string watcherKey, StorageTransferProgress progress)
		{
			_currentLaneByWatcher[watcherKey] = progress.Lane;
			_foregroundPendingCountsByWatcher[watcherKey] = Math.Max(0, item.PendingQueueCount);
			_activeTransfersByWatcher[watcherKey] = Math.Max(0, item.ActiveTransfers);
			// Uploading is the only phase that feeds the speed estimate; deleting and ready reset
			// it to zero.
			switch (progress.Phase)
			{
			case StorageTransferPhase.Scanning:
				item.SetStatus("Scanning...");
				item.SetBusy(busy: true);
				break;
			case StorageTransferPhase.Uploading:
				item.SetStatus("Uploading: " + progress.CurrentKey);
				item.SetBusy(busy: true);
				UpdateCurrentSpeed(watcherKey, progress.BytesDone);
				break;
			case StorageTransferPhase.Deleting:
				item.SetStatus("Deleting: " + progress.CurrentKey);
				item.SetBusy(busy: true);
				ResetCurrentSpeed(watcherKey);
				break;
			case StorageTransferPhase.Watching:
				item.SetStatus("Watching");
				// The item stays busy while transfers are still running during watching, and the
				// speed is kept until they finish.
				if (item.ActiveTransfers == 0)
				{
					item.SetBusy(busy: false);
					ResetCurrentSpeed(watcherKey);
				}
				break;
			case StorageTransferPhase.Ready:
				item.SetStatus("Stopped");
				item.SetBusy(busy: false);
				ResetCurrentSpeed(watcherKey);
				break;
			}
			UpdateLanePendingCounts(watcherKey, progress);
			UpdateCombinedPendingCount(watcherKey);
			PublishPendingAndActiveCounts();
		}

		/// <summary>
		/// Writes the remaining count into the dictionary for the report's lane. For example,
		/// FilesTotal 10 with FilesDone 3 stores 7, and FilesDone above FilesTotal stores 0. When
		/// no total is known, only the backfill lane is cleared, and only for phases outside
		/// IsTransferInProgressPhase; in any other case the count is left unchanged.
		/// </summary>
		private void UpdateLanePendingCounts(string watcherKey, StorageTransferProgress progress)
		{
			ConcurrentDictionary<string, int> laneCounts = ((progress.Lane == StorageTransferLane.BackfillFullSync) ? _backfillPendingCountsByWatcher : _foregroundPendingCountsByWatcher);
			if (progress.FilesTotal > 0)
			{
				long remaining = Math.Max(0L, progress.FilesTotal - progress.FilesDone);
				// Clamps to int.MaxValue because the dictionaries hold int counts.
				laneCounts[watcherKey] = (int)Math.Min(2147483647L, remaining);
			}
			else if (!IsTransferInProgressPhase(progress.Phase) && progress.Lane == StorageTransferLane.BackfillFullSync)
			{
				laneCounts[watcherKey] = 0;
			}
		}

		/// <summary>
		/// A missing entry counts as zero, so this works before either lane has reported.
		/// </summary>
		private void UpdateCombinedPendingCount(string watcherKey)
		{
			int foregroundPending = _foregroundPendingCountsByWatcher.GetValueOrDefault(watcherKey);
			int backfillPending = _backfillPendingCountsByWatcher.GetValueOrDefault(watcherKey);
			_pendingCountsByWatcher[watcherKey] = Math.Max(0, foregroundPending + backfillPending);
		}

		/// <summary>
		/// Counts completed uploads for the current UTC day and persists the count with its date;
		/// an upload counts toward the current full-sync run only if the watcher's latest progress
		/// lane is backfill. Failures are logged at debug level and never reach the caller.
		/// </summary>
		private void TrackAuditUploadCompleted(string watcherKey)
		{
			try
			{
				DateTime date = DateTime.UtcNow.Date;
				if (date != _uploadedTodayDateUtc)
				{
					_uploadedTodayDateUtc = date;
					Interlocked.Exchange(ref _uploadedTodayCount, 0L);
				}
				long uploadedToday = Interlocked.Increment(ref _uploadedTodayCount);
				_appConfig.Set("Audit:Snapshot:Watcher:UploadedToday", Math.Max(0L, uploadedToday));
				_appConfig.Set("Audit:Snapshot:Watcher:UploadedTodayDateUtc", _uploadedTodayDateUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
				if (GetCurrentLane(watcherKey) == StorageTransferLane.BackfillFullSync)
				{
					Interlocked.Increment(ref _fullSyncCurrentRunUploadedFiles);
				}
			}
			catch (Exception ex)
			{
				Log.Debug(ex ?? new Exception("(null)"), "Audit snapshot upload tracking failed.", Array.Empty<object>());
			}
		}

		/// <summary>
		/// Derives full-sync state from all stored snapshots. For example, two running snapshots
		/// with slow queues of 40 and 25 give 65 when the run starts; a later total of 50 keeps the
		/// stored 65, because only the maximum is kept. On completion, the current run's upload
		/// count becomes the last-run count. State is persisted on every call, but publishing is
		/// requested only when a run starts or completes.
		/// </summary>
		private void UpdateFullSyncState()
		{
			try
			{
				bool anyRunning = _queueSnapshotsByWatcher.Values.Any((WatcherQueueSnapshot snapshot) => snapshot.IsFullSyncRunning);
				int slowQueueTotal = (anyRunning ? _queueSnapshotsByWatcher.Values.Sum((WatcherQueueSnapshot snapshot) => snapshot.IsFullSyncRunning ? Math.Max(0, snapshot.SlowQueueCount) : 0) : 0);
				// The previous flag is compared with the newly computed one, so several watchers
				// running at once still produce a single start edge and a single completion edge.
				bool wasRunning = Volatile.Read(in _fullSyncCurrentlyRunning) != 0;
				bool started = anyRunning && !wasRunning;
				bool completed = !anyRunning && wasRunning;
				if (started)
				{
					_fullSyncLastStartedAtUtc = DateTime.UtcNow;
					_fullSyncQueueSizeWhileRunning = Math.Max(0, slowQueueTotal);
					Interlocked.Exchange(ref _fullSyncCurrentRunUploadedFiles, 0L);
				}
				if (anyRunning && !started)
				{
					_fullSyncQueueSizeWhileRunning = Math.Max(_fullSyncQueueSizeWhileRunning, Math.Max(0, slowQueueTotal));
				}
				if (completed)
				{
					_fullSyncLastCompletedAtUtc = DateTime.UtcNow;
					_fullSyncLastRunUploadedFiles = Math.Max(0L, Interlocked.Read(in _fullSyncCurrentRunUploadedFiles));
				}
				// The flag is stored before persisting, so the persisted CurrentlyRunning value
				// matches this evaluation.
				Interlocked.Exchange(ref _fullSyncCurrentlyRunning, anyRunning ? 1 : 0);
				PersistAuditFullSyncState();
				if (started || completed)
				{
					_auditSnapshotPublisher.RequestPublish();
				}
			}
			catch (Exception ex)
			{
				Log.Debug(ex ?? new Exception("(null)"), "Audit snapshot full-sync state update failed.", Array.Empty<object>());
			}
		}

		/// <summary>
		/// Defaults are set before reading config, so a failed read leaves zeros and nulls. The
		/// stored upload count is restored only when its stored date equals today's UTC date.
		/// CurrentlyRunning is always written as false, and every value is written back, so config
		/// holds normalized values from the start.
		/// </summary>
		private void InitializeAuditSnapshotState()
		{
			DateTime date = DateTime.UtcNow.Date;
			string today = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			_uploadedTodayDateUtc = date;
			_uploadedTodayCount = 0L;
			_fullSyncLastRunUploadedFiles = 0L;
			_fullSyncQueueSizeWhileRunning = 0;
			_fullSyncLastStartedAtUtc = null;
			_fullSyncLastCompletedAtUtc = null;
			try
			{
				string storedDate = _appConfig.Get<string>("Audit:Snapshot:Watcher:UploadedTodayDateUtc");
				bool sameDay = !string.IsNullOrWhiteSpace(storedDate) && string.Equals(storedDate, today, StringComparison.Ordinal);
				_uploadedTodayCount = (sameDay ? Math.Max(0L, _appConfig.Get<long?>("Audit:Snapshot:Watcher:UploadedToday") ?? 0) : 0);
				_fullSyncLastRunUploadedFiles = Math.Max(0L, _appConfig.Get<long?>("Audit:Snapshot:FullSync:LastRunUploadedFiles") ?? 0);
				_fullSyncQueueSizeWhileRunning = Math.Max(0, _appConfig.Get<int?>("Audit:Snapshot:FullSync:QueueSizeWhileRunning") ?? 0);
				_fullSyncLastStartedAtUtc = _appConfig.Get<DateTime?>("Audit:Snapshot:FullSync:LastStartedAtUtc");
				_fullSyncLastCompletedAtUtc = _appConfig.Get<DateTime?>("Audit:Snapshot:FullSync:LastCompletedAtUtc");
			}
			catch (Exception ex)
			{
				Log.Debug(ex ?? new Exception("(null)"), "Audit snapshot watcher state initialization failed.", Array.Empty<object>());
			}
			_appConfig.Set("Audit:Snapshot:FullSync:CurrentlyRunning", false);
			_appConfig.Set("Audit:Snapshot:FullSync:LastRunUploadedFiles", _fullSyncLastRunUploadedFiles);
			_appConfig.Set("Audit:Snapshot:FullSync:QueueSizeWhileRunning", _fullSyncQueueSizeWhileRunning);
			_appConfig.Set("Audit:Snapshot:FullSync:LastStartedAtUtc", _fullSyncLastStartedAtUtc);
			_appConfig.Set("Audit:Snapshot:FullSync:LastCompletedAtUtc", _fullSyncLastCompletedAtUtc);
			_appConfig.Set("Audit:Snapshot:Watcher:UploadedToday", _uploadedTodayCount);
			_appConfig.Set("Audit:Snapshot:Watcher:UploadedTodayDateUtc", today);
		}

		/// <summary>
		/// Writes the in-memory full-sync fields to config, clamping the counts to zero or above.
		/// </summary>
		private void PersistAuditFullSyncState()
		{
			_appConfig.Set("Audit:Snapshot:FullSync:CurrentlyRunning", Volatile.Read(in _fullSyncCurrentlyRunning) != 0);
			_appConfig.Set("Audit:Snapshot:FullSync:LastStartedAtUtc", _fullSyncLastStartedAtUtc);
			_appConfig.Set("Audit:Snapshot:FullSync:LastCompletedAtUtc", _fullSyncLastCompletedAtUtc);
			_appConfig.Set("Audit:Snapshot:FullSync:LastRunUploadedFiles", Math.Max(0L, _fullSyncLastRunUploadedFiles));
			_appConfig.Set("Audit:Snapshot:FullSync:QueueSizeWhileRunning", Math.Max(0, _fullSyncQueueSizeWhileRunning));
		}

		/// <summary>
		/// Returns null when none of the seven filter values is set; otherwise it returns a single
		/// rule carrying all seven, including the empty ones.
		/// </summary>
		private static IReadOnlyList<ExternalDataProfileSyncRuleSettings>? BuildSyncRules(WatcherItem item)
		{
			if (string.IsNullOrWhiteSpace(item.FolderRegexMask) && string.IsNullOrWhiteSpace(item.FolderRegexExclude) && string.IsNullOrWhiteSpace(item.FileRegexMask) && string.IsNullOrWhiteSpace(item.FileRegexExclude) && !item.DateCreatedMin.HasValue && !item.DateCreatedMax.HasValue && !item.MaxFileSizeBytes.HasValue)
			{
				return null;
			}
			return new[] { new ExternalDataProfileSyncRuleSettings(item.FolderRegexMask, item.FolderRegexExclude, item.FileRegexMask, item.FileRegexExclude, item.DateCreatedMin, item.DateCreatedMax, item.MaxFileSizeBytes) };
		}

		/// <summary>
		/// Speed is the change in bytes divided by the time elapsed since the previous sample. For
		/// example, 1,000,000 bytes followed two seconds later by 3,000,000 bytes gives 1,000,000
		/// bytes per second. The first sample only sets the baseline and shows zero.
		/// </summary>
		private void UpdateCurrentSpeed(string watcherKey, long bytesDone)
		{
			DateTime utcNow = DateTime.UtcNow;
			if (!_lastThroughputSampleByWatcher.TryGetValue(watcherKey, out var previous))
			{
				_lastThroughputSampleByWatcher[watcherKey] = new ThroughputSample(Math.Max(0L, bytesDone), utcNow);
				_speedBytesPerSecondByWatcher[watcherKey] = 0.0;
				PublishCurrentSpeed();
				return;
			}
			long currentBytes = Math.Max(0L, bytesDone);
			long deltaBytes = currentBytes - previous.BytesDone;
			double totalSeconds = (utcNow - previous.SampledAtUtc).TotalSeconds;
			// A drop in bytes, such as a new file starting from zero, or no elapsed time only
			// moves the baseline and keeps the last published speed.
			if (deltaBytes < 0 || totalSeconds <= 0.0)
			{
				_lastThroughputSampleByWatcher[watcherKey] = new ThroughputSample(currentBytes, utcNow);
				return;
			}
			double bytesPerSecond = ((totalSeconds > 0.0) ? (deltaBytes / totalSeconds) : 0.0);
			_speedBytesPerSecondByWatcher[watcherKey] = Math.Max(0.0, bytesPerSecond);
			_lastThroughputSampleByWatcher[watcherKey] = new ThroughputSample(currentBytes, utcNow);
			PublishCurrentSpeed();
		}

		/// <summary>
		/// Publishes pending plus active transfers summed over all watchers. For example, one
		/// watcher with 3 pending and 1 active and another with 0 pending and 2 active publish 6.
		/// </summary>
		private void PublishNoFilesToSync()
		{
			int a = _pendingCountsByWatcher.Values.Sum((int v) => Math.Max(0, v)), b = _activeTransfersByWatcher.Values.Sum((int v) => Math.Max(0, v));
			_appConfig.Set(NoFilesToSyncKey, Math.Max(0, a + b));
		}

		/// <summary>
		/// Same as above, but only for the foreground lane: foreground pending plus the foreground
		/// active transfers counted from start and finalize callbacks.
		/// </summary>
		private void PublishForegroundWorkInProgress()
		{
			int a = _foregroundPendingCountsByWatcher.Values.Sum((int v) => Math.Max(0, v)), b = _foregroundActiveTransfersByWatcher.Values.Sum((int v) => Math.Max(0, v));
			_appConfig.Set(ForegroundWorkInProgressKey, Math.Max(0, a + b));
		}

		private void PublishForegroundActiveTransfers()
		{
			int value = _foregroundActiveTransfersByWatcher.Values.Sum((int v) => Math.Max(0, v));
			_appConfig.Set(ForegroundActiveTransfersKey, value);
		}

		/// <summary>
		/// The published speed is the sum of all watchers' current rates.
		/// </summary>
		private void PublishCurrentSpeed()
		{
			double value = _speedBytesPerSecondByWatcher.Values.Sum((double v) => Math.Max(0.0, v));
			_appConfig.Set(CurrentSpeedKey, Math.Max(0.0, value));
		}

		private void PublishPendingAndActiveCounts()
		{
			PublishNoFilesToSync();
			PublishForegroundWorkInProgress();
			PublishForegroundActiveTransfers();
		}

		/// <summary>
		/// Removing the sample makes the next upload progress report start a new baseline instead
		/// of measuring across the idle gap.
		/// </summary>
		private void ResetCurrentSpeed(string watcherKey)
		{
			_speedBytesPerSecondByWatcher[watcherKey] = 0.0;
			_lastThroughputSampleByWatcher.TryRemove(watcherKey, out var _);
			PublishCurrentSpeed();
		}

		/// <summary>
		/// A missing entry starts at 1, and a negative stored value is treated as 0 before adding
		/// one.
		/// </summary>
		private void IncrementLaneActiveTransfers(string watcherKey)
		{
			_ = (GetCurrentLane(watcherKey) == StorageTransferLane.BackfillFullSync ? _backfillActiveTransfersByWatcher : _foregroundActiveTransfersByWatcher).AddOrUpdate(watcherKey, 1, (string _, int current) => Math.Max(0, current) + 1);
		}

		/// <summary>
		/// The lane may have changed between a file's start and its finalize call, so when the
		/// current lane's count is already zero or missing, the other lane is decremented instead;
		/// neither count goes below zero.
		/// </summary>
		private void DecrementLaneActiveTransfers(string watcherKey)
		{
			ConcurrentDictionary<string, int> laneCountsByWatcher = ((GetCurrentLane(watcherKey) == StorageTransferLane.BackfillFullSync) ? _backfillActiveTransfersByWatcher : _foregroundActiveTransfersByWatcher);
			ConcurrentDictionary<string, int> otherLaneCountsByWatcher = ((GetCurrentLane(watcherKey) == StorageTransferLane.BackfillFullSync) ? _foregroundActiveTransfersByWatcher : _backfillActiveTransfersByWatcher);
			if (!TryDecrementLaneCount(laneCountsByWatcher, watcherKey))
			{
				TryDecrementLaneCount(otherLaneCountsByWatcher, watcherKey);
			}
		}

		private StorageTransferLane GetCurrentLane(string watcherKey)
		{
			if (!_currentLaneByWatcher.TryGetValue(watcherKey, out var value))
			{
				return StorageTransferLane.ForegroundWatcher;
			}
			return value;
		}

		/// <summary>
		/// Compare-and-swap loop: it retries when another thread changed the value in between, and
		/// returns false when the key is missing or the count is not positive.
		/// </summary>
		private static bool TryDecrementLaneCount(ConcurrentDictionary<string, int> laneCountsByWatcher, string watcherKey)
		{
			while (laneCountsByWatcher.TryGetValue(watcherKey, out var value))
			{
				if (value <= 0)
				{
					return false;
				}
				if (laneCountsByWatcher.TryUpdate(watcherKey, value - 1, value))
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsTransferInProgressPhase(StorageTransferPhase phase)
		{
			// True only for numeric phase values 1 through 5; a value of 0 wraps to a large
			// unsigned number and fails the check.
			return (uint)((int)phase - 1) <= 4u;
		}

		/// <summary>
		/// Null prefix or profile id become empty text, so two runs with the same folder, bucket,
		/// prefix and profile id share the same dictionary entries.
		/// </summary>
		private static string CreateWatcherKey(WatcherItem item)
		{
			return string.Create(CultureInfo.InvariantCulture, $"{item.LocalFolder}|{item.Bucket}|{item.Prefix}|{item.ExternalDataProfileId}");
		}

		/// <summary>
		/// Turns an object key back into a path relative to the watched folder. For example, the
		/// key "cam/sub/a.jpg" with the prefix "/cam/" trims the prefix to "cam", strips "cam/",
		/// and gives "sub/a.jpg" with the platform's separator. A key that does not start with the
		/// prefix is kept whole.
		/// </summary>
		private static string KeyToLocalRelative(string key, string? prefix)
		{
			string normalized = key.Replace('\\', '/');
			if (string.IsNullOrWhiteSpace(prefix))
			{
				return normalized.Replace('/', Path.DirectorySeparatorChar);
			}
			string trimmedPrefix = prefix.Trim('/');
			string prefixWithSlash = ((trimmedPrefix.Length == 0) ? string.Empty : (trimmedPrefix + "/"));
			if (prefixWithSlash.Length > 0 && normalized.StartsWith(prefixWithSlash, StringComparison.Ordinal))
			{
				normalized = normalized.Substring(prefixWithSlash.Length, normalized.Length - prefixWithSlash.Length);
			}
			return normalized.Replace('/', Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Bytes done and the time they were seen, used as the baseline for the next speed
		/// calculation.
		/// </summary>
		private sealed record ThroughputSample(long BytesDone, DateTime SampledAtUtc);

		/// <summary>
		/// Calls the callback directly on the reporting thread; unlike Progress&lt;T&gt;, it does
		/// not post to a captured synchronization context, so progress handling runs in order with
		/// the file callbacks.
		/// </summary>
		private sealed class InlineProgress<T> : IProgress<T>
		{
			private readonly Action<T> _onProgress;

			public InlineProgress(Action<T> onProgress)
			{
				_onProgress = onProgress;
			}

			public void Report(T value)
			{
				_onProgress(value);
			}
		}
	}
}
