/*
 * Queues file-system events for a watched folder, debounces them and drains them in a background
 * loop that takes non-helper paths before helper paths. It also coordinates with a periodic
 * backfill run: it asks the run to yield when foreground work is ready and wakes it through a
 * semaphore. WatcherFilterScope holds the filter and callback settings, and WatcherSession holds
 * the shared queues and interlocked int flags. The event handlers feed OnPathEvent, and
 * ProcessPendingLoopAsync claims ready entries through TryClaimNextReady and hands them to
 * ProcessPendingEntryAsync. UploadFileAsync decides per file whether to upload, streams the file
 * to the bucket and updates shared counters and progress; on every exit it releases sem, so each
 * call must follow a wait on it.
 */
#region USINGS
using Microsoft.Data.Sqlite;

using Minio;
using Minio.DataModel;
using Minio.DataModel.Args;
using Minio.DataModel.ILM;
using Minio.DataModel.Result;
using Minio.Exceptions;

using Newtonsoft.Json;
using NLog;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Metrics;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using Xdenticore;
using Torterex.Core.ConfigSources;
using QuataVik.Infrastructure.Storage;
using QuataVik.AppLogging;
using QuataVik.Services.Common;
using QuataVik.Services.Storage;
using QuataVik.Services.Storage.Abstractions;
using QuataVik.Infrastructure.Health;
using QuataVik.Infrastructure.Processes;
using QuataVik.Services.History;
using HelperExecTracker = QuataVik.Infrastructure.Processes.HelperExecTracker;

#endregion

#region Global

namespace MinIOS3
{
	public partial class MinioService
	{
		#region Inner Classes

		/// <summary>
		/// Watcher settings shared by the event handlers and the processing loop.
		/// </summary>
		private sealed class WatcherFilterScope
		{
			/// <summary>
			/// Root used to turn event paths into forward-slash relative paths for filtering,
			/// helper checks and queue display.
			/// </summary>
			public string localDir = null!;
			public string[] includes = null!;
			public string[] excludes = null!;
			public string folderRegexMask = null!;
			public string folderRegexExclude = null!;
			public string fileRegexMask = null!;
			public string fileRegexExclude = null!;
			/// <summary>
			/// When null, PublishQueueSnapshot returns at once and builds nothing.
			/// </summary>
			public Action<WatcherQueueSnapshot>? onQueueSnapshotChanged;
			public Func<bool>? includeQueuePaths;
			public Func<int>? queuePathLimitProvider;
			public CancellationToken ct;
			/// <summary>
			/// Milliseconds. It is used for new pending states, for the cooldown (twice this value)
			/// and for the poll delay, which is capped at 1000.
			/// </summary>
			public int debounceInterval;
			public Action<int>? onQueueCountChanged;
			/// <summary>
			/// Delete events reach the queue only when this is true and the other delete gates
			/// pass.
			/// </summary>
			public bool removeOnDelete;
			public MinioService owner = null!;
			public IProgress<MirrorProgress>? progress;
			public DateTimeOffset? dateCreatedMin;
			public DateTimeOffset? dateCreatedMax;
			public long? maxFileSizeBytes;
			public bool overwrite;
			public string bucket = null!;
			public string prefix = null!;
			public Action<string>? onFileStarted;
			public Action<string>? onFileFinalized;
			public Action<string>? onFileCompleted;
			public Action<string>? onFileFailed;

			/// <summary>
			/// Always sets rel to the relative path with '/' separators, even when the filters
			/// reject it, and matches it against the include, exclude and regex filters.
			/// </summary>
			internal bool TryMatchPath(string fullPath, out string rel)
			{
				rel = Path.GetRelativePath(this.localDir, fullPath).Replace('\\', '/');
				return FileMatch(rel, this.includes, this.excludes, this.folderRegexMask, this.folderRegexExclude, this.fileRegexMask, this.fileRegexExclude);
			}

			/// <summary>
			/// Any exception while building the relative path or classifying it counts as not a
			/// helper.
			/// </summary>
			internal bool IsForegroundHelperPath(string fullPath)
			{
				try
				{
					return IsForegroundHelperOrInternalPath(Path.GetRelativePath(this.localDir, fullPath).Replace('\\', '/'));
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Runtime state of a folder watcher: pending events, backfill coordination and the processing loop.
		/// </summary>
		private sealed partial class WatcherSession
		{
			/// <summary>
			/// Keyed by full local path. An entry stays until a claimer removes it, and a new event
			/// for the same path replaces its state.
			/// </summary>
			public ConcurrentDictionary<string, WatcherPendingState> pending = null!;
			/// <summary>
			/// The int fields below are flags or counters read with Volatile and changed with
			/// Interlocked or Volatile.Write; a nonzero flag means set.
			/// </summary>
			public int backfillCycleActive;
			public int backfillPreemptRequested;
			/// <summary>
			/// Replaced as a whole array rather than edited in place, so one volatile read gives a
			/// consistent list.
			/// </summary>
			public string[] backfillQueuePaths = null!;
			public long backfillEstimatedRemainingCount;
			/// <summary>
			/// A value of 0 or less means no known due time, and the snapshot then shows none.
			/// </summary>
			public long nextFullSyncDueUtcTicks;
			public string bucketPrefix = null!;
			public int backfillInProgress;
			/// <summary>
			/// Preemption cancels the active run only while this is zero.
			/// </summary>
			public int backfillActiveTransfers;
			public CancellationTokenSource? activeBackfillRunCts;
			public int backfillResumeRequested;
			/// <summary>
			/// Released only when its count is zero, so repeated wake requests collapse into one
			/// pending wake.
			/// </summary>
			public SemaphoreSlim runNowSignal = null!;
			/// <summary>
			/// Events for paths in this set are dropped while they are being processed.
			/// </summary>
			public ConcurrentDictionary<string, byte> inProgress = null!;
			/// <summary>
			/// Holds the time each path was last processed, for the cooldown in OnPathEvent.
			/// </summary>
			public ConcurrentDictionary<string, DateTime> recentlyProcessed = null!;
			public CancellationTokenSource processingCts = null!;
			public WatcherContext watcherContext = null!;
			/// <summary>
			/// Counts primary (non-helper) entries currently being processed by the loop.
			/// </summary>
			public int readyPrimaryClaimedForProcessing;
			public CancellationTokenSource? periodicCts;
			public WatcherFilterScope scope = null!;
			public Action<string>? keyHandler;
			public Action<MirrorProgress>? progressHandler;

			/// <summary>
			/// Builds a point-in-time view of the foreground queue and the backfill state and
			/// passes it to the snapshot callback. Exceptions at any step are swallowed.
			/// </summary>
			internal void PublishQueueSnapshot()
			{
				if (this.scope.onQueueSnapshotChanged == null)
				{
					return;
				}

				try
				{
					var pendingCount = this.pending.Count;
					var nowUtc = DateTime.UtcNow;
					// Ready means the retry time has passed, so debounced entries still waiting
					// are counted in pendingCount but not here.
					var readyCount = this.pending.Values.Count(state => state.NextAttemptUtc <= nowUtc);

					var includePaths = false;
					try
					{
						// A throwing callback is treated as "do not include paths".
						includePaths = this.scope.includeQueuePaths?.Invoke() ?? false;
					}
					catch
					{
						// ignore callback exceptions
					}

					var pathLimit = 0;
					if (includePaths)
					{
						try
						{
							// Negative limits become 0, and a limit of 0 disables path lists just
							// like includePaths being false.
							pathLimit = Math.Max(0, this.scope.queuePathLimitProvider?.Invoke() ?? 0);
						}
						catch
						{
							pathLimit = 0;
						}
					}

					// Copies the dictionary before enumerating, drops entries without a display
					// path, then sorts case-insensitively and keeps the first pathLimit; with
					// limit 2 and paths c, a, B the result is a, B.
					var pendingPaths = includePaths && pathLimit > 0
						? this.pending.ToArray()
							.Select(entry =>
							{
								var path = ToQueueDisplayPath(this.scope.localDir, entry.Key);
								if (string.IsNullOrWhiteSpace(path))
								{
									return null;
								}

								return new WatcherQueuePathSnapshot(path, entry.Value.LastEventUtc, entry.Value.NextAttemptUtc);
							})
							.Where(item => item != null)
							.OrderBy(item => item!.Path, StringComparer.OrdinalIgnoreCase)
							.Take(pathLimit)
							.Select(item => item!)
							.ToArray()
						: Array.Empty<WatcherQueuePathSnapshot>();

					var pendingPathList = pendingPaths.Select(item => item.Path).ToArray();

					var backfillActive = Volatile.Read(ref this.backfillCycleActive) != 0;
					var preemptRequested = backfillActive && Volatile.Read(ref this.backfillPreemptRequested) != 0;
					var backfillPaths = backfillActive ? Volatile.Read(ref this.backfillQueuePaths) : Array.Empty<string>();
					var backfillPathList = includePaths && pathLimit > 0 && backfillActive
						? backfillPaths.Take(pathLimit).ToArray()
						: Array.Empty<string>();
					// Clamps the long estimate into int range: 5,000,000,000 becomes int.MaxValue
					// and -3 becomes 0.
					var estimatedRemaining = (int)Math.Min(int.MaxValue, Math.Max(0L, Volatile.Read(ref this.backfillEstimatedRemainingCount)));
					// Takes the larger of the listed paths and the estimate: 40 listed and an
					// estimate of 120 give 120.
					var backfillCount = backfillActive ? Math.Max(backfillPaths.Length, estimatedRemaining) : 0;

					DateTime? nextFullSyncDueUtc = null;
					// The next full-sync time is reported only while no backfill cycle is active.
					if (!backfillActive)
					{
						var dueTicks = Volatile.Read(ref this.nextFullSyncDueUtcTicks);
						if (dueTicks > 0L)
						{
							nextFullSyncDueUtc = new DateTime(dueTicks, DateTimeKind.Utc);
						}
					}

					this.scope.onQueueSnapshotChanged(new WatcherQueueSnapshot(
						pendingCount,
						pendingPathList,
						backfillCount,
						backfillPathList,
						backfillActive,
						nextFullSyncDueUtc,
						pendingPaths,
						preemptRequested,
						readyCount));
				}
				catch
				{
					// snapshot publishing is best-effort
				}
			}

			/// <summary>
			/// Takes an object key and turns it into the relative form used in backfillQueuePaths:
			/// with prefix "data/", the key "data/a/b.txt" becomes "a/b.txt". Keys that are empty
			/// after stripping are ignored.
			/// </summary>
			internal void RemoveFromBackfillQueue(string key)
			{
				if (string.IsNullOrWhiteSpace(key))
				{
					return;
				}

				var relative = key.Replace('\\', '/');
				// Prefix stripping is ordinal and case-sensitive, and runs only when a prefix is
				// set.
				if (!string.IsNullOrWhiteSpace(this.bucketPrefix) && relative.StartsWith(this.bucketPrefix, StringComparison.Ordinal))
				{
					relative = relative.Substring(this.bucketPrefix.Length);
				}

				relative = relative.TrimStart('/');
				if (relative.Length == 0)
				{
					return;
				}

				var current = Volatile.Read(ref this.backfillQueuePaths);
				// RemoveFromQueuePaths returns the same array when nothing was removed, so in that
				// case no write and no snapshot happen.
				var updated = RemoveFromQueuePaths(current, relative);
				if (ReferenceEquals(current, updated))
				{
					return;
				}

				Volatile.Write(ref this.backfillQueuePaths, updated);
				PublishQueueSnapshot();
			}

			/// <summary>
			/// Counts entries whose retry time has passed, split into helper and non-helper paths
			/// by the scope's relative-path check.
			/// </summary>
			internal (int ReadyPrimary, int ReadyHelper) CountReady(DateTime nowUtc)
			{
				var readyPrimary = 0;
				var readyHelper = 0;
				foreach (var entry in this.pending)
				{
					if (entry.Value.NextAttemptUtc > nowUtc)
					{
						continue;
					}

					if (this.scope.IsForegroundHelperPath(entry.Key))
					{
						readyHelper++;
					}
					else
					{
						readyPrimary++;
					}
				}

				return (readyPrimary, readyHelper);
			}

			/// <summary>
			/// Has no effect unless a backfill is in progress. Setting the flag asks the run to
			/// yield, and the run is cancelled outright only when it has no transfers in flight.
			/// </summary>
			internal void RequestBackfillPreemption(string reason, bool requireReadyForeground)
			{
				if (Volatile.Read(ref this.backfillInProgress) == 0)
				{
					return;
				}

				if (requireReadyForeground)
				{
					var (readyPrimary, readyHelper) = CountReady(DateTime.UtcNow);
					// With the gate on, one ready primary path is enough, but helper paths alone
					// must reach the threshold count.
					if (readyPrimary <= 0 && readyHelper < WATCHER_HELPER_READY_PREEMPT_THRESHOLD)
					{
						return;
					}

					if (readyPrimary <= 0)
					{
						Log.Debug("Watcher: Helper batch preemption gate reached. ReadyHelper={ReadyHelper} Threshold={Threshold}",
							readyHelper, WATCHER_HELPER_READY_PREEMPT_THRESHOLD);
					}
				}

				// Exchange returns the old value, so only the first request after the flag was
				// cleared is logged.
				if (System.Threading.Interlocked.Exchange(ref this.backfillPreemptRequested, 1) == 0)
				{
					Log.Info("Watcher: Periodic backfill preemption requested. Reason={Reason}", reason);
				}

				if (Volatile.Read(ref this.backfillActiveTransfers) == 0)
				{
					try
					{
						// A cancel failure is ignored because the run may already be disposed.
						Volatile.Read(ref this.activeBackfillRunCts)?.Cancel();
					}
					catch
					{
						// the run may already be disposed
					}
				}
			}

			/// <summary>
			/// Wakes the loop waiting on runNowSignal when a resume was requested. It does not
			/// clear the request flag.
			/// </summary>
			internal void SignalResumeIfRequested()
			{
				if (Volatile.Read(ref this.backfillResumeRequested) == 0)
				{
					return;
				}

				try
				{
					if (this.runNowSignal.CurrentCount == 0)
					{
						this.runNowSignal.Release();
					}
				}
				catch
				{
					// signal may already be released or disposed
				}
			}

			/// <summary>
			/// Ignored once the watcher is cancelled. Otherwise it marks a resume as requested,
			/// makes the full sync due now, publishes that and wakes the waiter.
			/// </summary>
			internal void RequestRunNow(string reason)
			{
				if (this.scope.ct.IsCancellationRequested)
				{
					return;
				}

				System.Threading.Interlocked.Exchange(ref this.backfillResumeRequested, 1);
				Volatile.Write(ref this.nextFullSyncDueUtcTicks, DateTime.UtcNow.Ticks);
				PublishQueueSnapshot();
				try
				{
					if (this.runNowSignal.CurrentCount == 0)
					{
						this.runNowSignal.Release();
					}
				}
				catch
				{
					// signal may already be released or disposed
				}

				Log.Info("Watcher: Manual periodic sync run requested. Reason={Reason}", reason);
			}

			/// <summary>
			/// Asks the backfill to yield without requiring any ready foreground work.
			/// </summary>
			internal void RequestPreemption(string reason)
			{
				RequestBackfillPreemption(reason, false);
			}

			/// <summary>
			/// Common entry for create, change, rename and delete events. Filtered, in-progress and
			/// cooling-down paths are dropped, and the rest are queued or re-debounced.
			/// </summary>
			internal void OnPathEvent(string fullPath)
			{
				if (this.scope.ct.IsCancellationRequested)
				{
					return;
				}

				if (!this.scope.TryMatchPath(fullPath, out _))
				{
					return;
				}

				var nowUtc = DateTime.UtcNow;
				if (this.inProgress.ContainsKey(fullPath))
				{
					return;
				}

				// Cooldown is twice the debounce interval: with 500 ms, a path processed 700 ms
				// ago is skipped, and one processed 1200 ms ago is queued again.
				if (this.recentlyProcessed.TryGetValue(fullPath, out var processedUtc)
					&& (nowUtc - processedUtc).TotalMilliseconds < this.scope.debounceInterval * 2)
				{
					Log.Debug("Watcher: Debounce cooldown skip. Path={Path}", fullPath);
					return;
				}

				// The new state replaces any older one, so each further event restarts the wait.
				// The ContainsKey check only chooses the log text.
				var state = CreatePendingStateForEvent(nowUtc, this.scope.debounceInterval);
				if (this.pending.ContainsKey(fullPath))
				{
					this.pending[fullPath] = state;
					Log.Debug("Watcher: DEBOUNCED.   Path={Path}", fullPath);
				}
				else
				{
					this.pending[fullPath] = state;
					Log.Debug("Watcher: QUEUED.          Path={Path}", fullPath);
				}

				try
				{
					this.scope.onQueueCountChanged?.Invoke(this.pending.Count);
				}
				catch
				{
					// ignore callback exceptions
				}

				// Publishes first, then wakes a requested resume, then asks the backfill to yield
				// using the path as the reason, gated on ready foreground work.
				PublishQueueSnapshot();
				SignalResumeIfRequested();
				RequestBackfillPreemption(fullPath, true);
			}

			internal void OnWatcherCreated(object sender, FileSystemEventArgs e)
			{
				OnPathEvent(e.FullPath);
			}

			internal void OnWatcherChanged(object sender, FileSystemEventArgs e)
			{
				OnPathEvent(e.FullPath);
			}

			internal void OnWatcherRenamed(object sender, RenamedEventArgs e)
			{
				OnPathEvent(e.FullPath);
			}

			/// <summary>
			/// Deletes pass only when removal is enabled, the safety switch is off and the path is
			/// not a helper path.
			/// </summary>
			internal void OnWatcherDeleted(object sender, FileSystemEventArgs e)
			{
				if (!this.scope.removeOnDelete)
				{
					return;
				}

				if (DisableSyncPropagatedDeletesForSafety)
				{
					Log.Warn("Watcher: Delete event ignored because delete is temporarily deactivated for safety. Path={Path}", e.FullPath);
					return;
				}

				if (IsWatcherHelperPath(e.FullPath))
				{
					Log.Debug("Watcher: Delete ignored for helper path. Path={Path}", e.FullPath);
					return;
				}

				OnPathEvent(e.FullPath);
			}

			/// <summary>
			/// Runs until processingCts is cancelled or the client is gone. While a backfill is in
			/// progress it only keeps asking the backfill to yield; otherwise it drains every ready
			/// entry before the next delay.
			/// </summary>
			internal async Task ProcessPendingLoopAsync()
			{
				try
				{
					// The delay is the debounce interval capped at 1000 ms and raised to at least
					// the constant.
					var processingPollDelayMs = Math.Max(MIRROR_SCAN_STATE_CHECKPOINT_EVERY_VISITED_DIRS, Math.Min(1000, this.scope.debounceInterval));
					while (!this.processingCts.Token.IsCancellationRequested)
					{
						// A cancelled token makes the delay throw OperationCanceledException,
						// which the outer catch treats as stopping.
						await Task.Delay(processingPollDelayMs, this.processingCts.Token).ConfigureAwait(false);
						if (this.processingCts.Token.IsCancellationRequested || this.scope.owner._client is null)
						{
							break;
						}

						// Foreground entries wait while a backfill runs. Each tick repeats the
						// preemption request and reports scanning on the backfill lane.
						if (Volatile.Read(ref this.backfillInProgress) != 0)
						{
							RequestBackfillPreemption("ready-foreground", true);
							this.scope.progress?.Report(new MirrorProgress
							{
								Lane = StorageTransferLane.BackfillFullSync,
								Phase = Status.Scanning,
								CurrentKey = string.Empty,
								CurrentBytesDone = 0,
								CurrentBytesTotal = 0
							});
							continue;
						}

						// The time is refreshed after each entry, so entries that become ready
						// during a slow upload are claimed in the same pass.
						var nowUtc = DateTime.UtcNow;
						var processedAny = false;
						while (!this.processingCts.Token.IsCancellationRequested && this.scope.owner._client is not null)
						{
							if (!TryClaimNextReady(nowUtc, out var claimedEntry))
							{
								break;
							}

							processedAny = true;
							if (claimedEntry.IsPrimary)
							{
								// The counter wraps the primary entry's processing, and the
								// finally block lowers it and wakes a requested resume even if
								// processing throws.
								System.Threading.Interlocked.Increment(ref this.readyPrimaryClaimedForProcessing);
							}

							try
							{
								await ProcessPendingEntryAsync((claimedEntry.Path, claimedEntry.State)).ConfigureAwait(false);
							}
							finally
							{
								if (claimedEntry.IsPrimary)
								{
									System.Threading.Interlocked.Decrement(ref this.readyPrimaryClaimedForProcessing);
									SignalResumeIfRequested();
								}
							}

							nowUtc = DateTime.UtcNow;
						}

						// Watching is reported only after an idle tick with both the pending and
						// in-progress sets empty.
						if (!processedAny && this.pending.IsEmpty && this.inProgress.IsEmpty)
						{
							this.scope.progress?.Report(new MirrorProgress
							{
								Phase = Status.Watching,
								CurrentKey = string.Empty,
								CurrentBytesDone = 0,
								CurrentBytesTotal = 0
							});
						}
					}
				}
				catch (OperationCanceledException)
				{
					// stopping
				}
			}

			/// <summary>
			/// Primary paths take priority: the helper pass runs only when no ready primary entry
			/// was claimed.
			/// </summary>
			internal bool TryClaimNextReady(DateTime nowUtc, out (string Path, WatcherPendingState State, bool IsPrimary) claimedEntry)
			{
				if (TryClaimReady(true, nowUtc, out var primary))
				{
					claimedEntry = (primary.Path, primary.State, true);
					return true;
				}

				if (TryClaimReady(false, nowUtc, out var helper))
				{
					claimedEntry = (helper.Path, helper.State, false);
					return true;
				}

				claimedEntry = default;
				return false;
			}

			/// <summary>
			/// Scans a copy of the queue. An entry that cannot be classified counts as primary, and
			/// TryRemove decides ownership, so an entry already removed is skipped.
			/// </summary>
			internal bool TryClaimReady(bool primaryOnly, DateTime nowUtc, out (string Path, WatcherPendingState State) entry)
			{
				foreach (var candidate in this.pending.ToArray())
				{
					if (this.processingCts.Token.IsCancellationRequested || this.scope.owner._client is null)
					{
						break;
					}

					if (nowUtc < candidate.Value.NextAttemptUtc)
					{
						continue;
					}

					if (!TryGetIsHelperPath(this.scope.localDir, candidate.Key, out var isHelper))
					{
						isHelper = false;
					}

					// primary pass takes non-helper paths, the second pass takes helper paths
					if (primaryOnly == isHelper)
					{
						continue;
					}

					if (!this.pending.TryRemove(candidate.Key, out var state))
					{
						continue;
					}

					try
					{
						this.scope.onQueueCountChanged?.Invoke(this.pending.Count);
					}
					catch
					{
						// ignore callback exceptions
					}

					PublishQueueSnapshot();
					SignalResumeIfRequested();
					entry = (candidate.Key, state);
					return true;
				}

				entry = default;
				return false;
			}
		}

		#endregion

	#region Methods

	/// <summary>
	/// Uploads one mapped file unless the sync decision says it is current. It reports progress and
	/// completion, counts failures in failedInBatch without rethrowing, and lets cancellation
	/// propagate.
	/// </summary>
	private async Task UploadFileAsync(
	string bucket,
	string key,
	(string FileName, string Md5, DateTime LastUpdateUtc) f,
	Action<string>? onFileStarted = null,
	Action<string>? onFileFinalized = null,
	Action<string>? onFileCompleted = null,
	Action<string>? onFileFailed = null)
	{
		var isMetadataJson = key.EndsWith(".metadata.json", StringComparison.OrdinalIgnoreCase);
		var shouldSignalStartAfterPermit = false;

		try
		{
			this.ct.ThrowIfCancellationRequested();

			// Size comes from fileInfoMap, or 0 if the file is not there; it is used for the
			// object size and the progress bytes.
			var fileLength = this.fileInfoMap.TryGetValue(f.FileName, out var fi) ? fi.Length : 0L;

			// Falls back to the file system's last write time when the map has no entry.
			var localUtc = this.fileInfoMap.TryGetValue(f.FileName, out var fi2)
				? DateTime.SpecifyKind(fi2.LastWriteTimeUtc, DateTimeKind.Utc)
				: DateTime.SpecifyKind(File.GetLastWriteTimeUtc(f.FileName), DateTimeKind.Utc);

			var localDto = new DateTimeOffset(localUtc); // <-- DateTimeOffset, same SpecifyKind(Utc)

			var baselineInfo = ResolveSyncBaselineInfo(
				f.FileName,
				isMetadataJson,
				this.baselines);

			// The decision uses the overwrite setting, the local time and the baseline from the
			// sidecar or the database.
			var uploadDecision = ComputeSyncUploadDecision(
				this.overwrite,
				isMetadataJson,
				localDto,
				baselineInfo);

			LogSyncDecision(
				f.FileName,
				uploadDecision.ShouldUpload,
				this.overwrite,
				isMetadataJson,
				uploadDecision.RemoteExists,
				uploadDecision.HeadFailed,
				baselineInfo.HasAttr,
				localDto,
				baselineInfo.HasAttr ? baselineInfo.AttrTime : null,
				baselineInfo.DbInfo);

			// A skipped file still counts as done with its full length, so the totals reach 100%
			// without uploading.
			if (!uploadDecision.ShouldUpload)
			{
				System.Threading.Interlocked.Increment(ref this.filesDone);
				System.Threading.Interlocked.Add(ref this.bytesDone, fileLength);
				this.progress?.Report(new MirrorProgress
				{
					Phase = Status.Uploading,
					CurrentKey = key,
					CurrentBytesDone = fileLength,
					CurrentBytesTotal = fileLength,

					FilesDone = (int)this.filesDone,
					FilesTotal = this.filesTotal,
					BytesDone = this.bytesDone,
					BytesTotal = this.bytesTotal
				});
				return; // finally still runs
			}

			// The flag makes onFileFinalized fire only for files whose upload actually started.
			onFileStarted?.Invoke(key);
			shouldSignalStartAfterPermit = true;
			Log.Debug("Mirror: Periodic: Upload start. Key={Key} Size={Len}", key, fileLength);
			this.progress?.Report(new MirrorProgress
			{
				Phase = Status.Uploading,
				CurrentKey = key,
				CurrentBytesDone = 0,
				CurrentBytesTotal = fileLength,
				FilesDone = (int)this.filesDone,
				FilesTotal = this.filesTotal,
				BytesDone = this.bytesDone,
				BytesTotal = this.bytesTotal
			});

			// Open for async + read
			var fs = new FileStream(
				f.FileName,
				FileMode.Open,
				FileAccess.Read,
				FileShare.Read | FileShare.Write | FileShare.Delete,
				bufferSize: FILE_STREAM_BUFFER_SIZE_DEFAULT,
				useAsync: true);

			try
			{
				// Wrap with throttle
				Stream uploadStream = fs;
				// When a limiter exists, reads go through ThrottledStream to limit the upload
				// rate.
				var limiter = this.GetLimiter();
				if (limiter is not null)
				{
					uploadStream = new ThrottledStream(fs, limiter);
				}

				var putArgs = new PutObjectArgs()
					.WithBucket(bucket)
					.WithObject(key)
					.WithStreamData(uploadStream)
					.WithObjectSize(fileLength)
					.WithContentType(CONTENT_TYPE_DEFAULT);

				try
				{
					var sw = Stopwatch.StartNew();
					await this._client.PutObjectAsync(putArgs, this.ct).ConfigureAwait(false);
					sw.Stop();
					var elapsed = sw.Elapsed;
					// Guards against division by zero for very fast uploads.
					if (elapsed.TotalSeconds > 0)
					{
						var speed = fileLength / elapsed.TotalSeconds;
						Log.Debug("Mirror: Upload finished. Key={Key} Speed={Speed:F0} bytes/sec", key, speed);
					}
				}
				catch (MinioException mex)
				{
					// Only the log reason differs between the two branches. The rethrow sends the
					// error to the outer catch, which counts the failure.
					var msg = mex.Message ?? string.Empty;
					if (msg.Contains("AccessDenied", StringComparison.OrdinalIgnoreCase) ||
						msg.Contains("403"))
					{
						Log.Error(mex, "Mirror: Upload failed. Key={Key} Reason=AccessDenied", key);
					}
					else
					{
						Log.Error(mex, "Mirror: Upload failed. Key={Key} Reason=Exception", key);
					}
					throw;
				}

				// metadata sidecar is committed only after a successful upload request.
				try
				{
					// Records the upload time as the remote mtime in the sidecar, only after
					// PutObjectAsync succeeded.
					LocalFileSyncMetadata.WriteRemoteMtimeUtc(f.FileName, DateTimeOffset.UtcNow);
				}
				catch
				{
					// best-effort only; never fail upload on metadata persistence issues.
				}
				System.Threading.Interlocked.Increment(ref this.filesDone);
				System.Threading.Interlocked.Add(ref this.bytesDone, fileLength);

				this.progress?.Report(new MirrorProgress
				{
					Phase = Status.Uploading,
					CurrentKey = key,
					CurrentBytesDone = fileLength,
					CurrentBytesTotal = fileLength,

					FilesDone = (int)this.filesDone,
					FilesTotal = this.filesTotal,
					BytesDone = this.bytesDone,
					BytesTotal = this.bytesTotal
				});
				onFileCompleted?.Invoke(key);
				Log.Info("Mirror: UPLOADED.         Key={Key}", key);
			}
			finally
			{
				// dispose the FileStream, not the throttled wrapper
				await fs.DisposeAsync().ConfigureAwait(false);
			}
		}
		catch (OperationCanceledException)
		{
			// Cancellation is rethrown so it is not counted as a file failure.
			throw;
		}
		catch (Exception fileEx)
		{
			// Counts the failure and notifies the caller, then returns normally so the batch
			// continues.
			System.Threading.Interlocked.Increment(ref this.failedInBatch);
			try
			{
				onFileFailed?.Invoke(key);
			}
			catch
			{
				// ignore callback exceptions
			}
			Log.Error(fileEx, "Mirror: Upload item failed, continuing. Key={Key} Path={Path}", key, f.FileName);
		}
		finally
		{
			if (shouldSignalStartAfterPermit)
			{
				try
				{
					onFileFinalized?.Invoke(key);
				}
				catch
				{
					// ignore callback exceptions
				}
			}
			// Runs on every path, including skip, failure and cancellation, so each call returns
			// exactly one permit.
			this.sem.Release();
		}
	}

	#endregion

}

}

#endregion
