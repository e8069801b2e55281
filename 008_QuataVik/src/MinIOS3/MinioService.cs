/*
 * Holds a MinIO client and app configuration, and provides three groups of helpers for syncing
 * local files. The first chooses an upload speed limit from several sources and keeps one
 * BandwidthLimiter shared by every instance under SharedLimiterLock. The second decides whether a
 * file should be uploaded by comparing its local timestamp with a baseline taken from a preloaded
 * database row or a sidecar file. The third handles mirror directory scans: retry delays, a
 * pressure score, and a JSON file for each scan root that saves progress so an interrupted scan
 * can resume. Calls that need the client must come after _client is set, because EnsureClient
 * throws while it is null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.RateLimiting;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Minio;
using Minio.Exceptions;
using Minio.DataModel;
using Minio.DataModel.Args;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Configuration;
using QuataVik.Services.Logging;
using QuataVik.Infrastructure.Storage;

namespace MinIOS3
{
    public partial class MinioService
    {
        /// <summary>
        /// Stays null until a client is assigned; IsConnected reports true, and EnsureClient
        /// passes, only once this is non-null.
        /// </summary>
        private IMinioClient? _client;
        private readonly IAppConfig _appConfig;
        /// <summary>
        /// Callbacks that reach a running backfill helper; while a callback is null, the matching
        /// TryRequest method returns false and does nothing.
        /// </summary>
        private Action<string>? _externalBackfillPreemptionRequest;
        private Action<string>? _externalBackfillRunNowRequest;

        internal const string CONTENT_TYPE_DEFAULT = "application/octet-stream";
        /// <summary>
        /// Stream copy buffer of 80 KiB (81920 bytes).
        /// </summary>
        internal const int FILE_STREAM_BUFFER_SIZE_DEFAULT = 81920;
        internal const string TMP_FILE_EXTENSION = ".part.minio";
        internal const int MIRROR_FILE_CONCURRENCY_DEFAULT = 4;
        internal const int WATCHER_PERIODIC_FULL_SYNC_SECONDS = 600;
        internal const int WATCHER_HELPER_READY_PREEMPT_THRESHOLD = 50;
        internal const int MIRROR_SCAN_DIRECTORY_RETRY_MAX_ATTEMPTS = 3;
        internal const int MIRROR_SCAN_STATE_CHECKPOINT_EVERY_VISITED_DIRS = 100;
        /// <summary>
        /// Cap on deferred directories written by TrySaveMirrorScanState; the entries with the
        /// earliest NextAttemptUtc are kept.
        /// </summary>
        internal const int MIRROR_SCAN_STATE_MAX_DEFERRED_DIRECTORIES = 5000;
        internal const int MIRROR_SCAN_THROTTLE_MAX_DELAY_MS = 250;
        internal const int MIRROR_SCAN_PRESSURE_RECOVERY_STEP = 2;
        /// <summary>
        /// Default tolerance for IsNewerThanBaseline: the local time must be more than 6 seconds
        /// past the baseline to count as newer.
        /// </summary>
        internal const int SYNC_TOLERANCE_MS = 6000;

        internal static Action<int, int>? WatcherPeriodicSkipObserver { get; set; }
        internal static Action? WatcherReadyObserver { get; set; }

        /// <summary>
        /// The parameterless form builds its own AppConfigService.
        /// </summary>
        public MinioService() : this(new AppConfigService())
        {
        }

        public MinioService(IAppConfig appConfig)
        {
            _appConfig = appConfig;
        }

        /// <summary>
        /// A missing key means enabled; only an explicit false turns scan state persistence off.
        /// </summary>
        private bool IsMirrorScanStatePersistenceEnabled()
        {
            return _appConfig.Get<bool?>("Local:MirrorScanStatePersistenceEnabled") ?? true;
        }

        private bool IsMirrorScanAdaptiveThrottleEnabled()
        {
            return _appConfig.Get<bool?>("Local:MirrorScanAdaptiveThrottleEnabled") ?? true;
        }

        /// <summary>
        /// Externí adaptér požádá běžící backfill helper process o safe stop.
        /// </summary>
        public bool TryRequestBackfillPreemption(string reason)
        {
            // Reading the delegate once into a local gives a single snapshot, so a concurrent
            // change cannot turn it null between the null check and the call.
            Action<string>? requestPreemption = Volatile.Read(ref _externalBackfillPreemptionRequest);
            if (requestPreemption is null)
            {
                return false;
            }

            requestPreemption(reason);
            return true;
        }

        /// <summary>
        /// Externí adaptér může vynutit okamžitý start backfillu.
        /// </summary>
        public bool TryRequestBackfillRunNow(string reason)
        {
            Action<string>? requestRunNow = Volatile.Read(ref _externalBackfillRunNowRequest);
            if (requestRunNow is null)
            {
                return false;
            }

            requestRunNow(reason);
            return true;
        }

        /// <summary>
        /// Limits are in bytes per second. In GetLimiter, the Day and Night values take priority
        /// over this general one.
        /// </summary>
        public long? MaximumUploadSpeed { get; set; }
        public long? MaximumUploadSpeedDay { get; set; }
        public long? MaximumUploadSpeedNight { get; set; }


        /// <summary>
        /// By default, day is the local hours from 7 up to, but not including, 19.
        /// </summary>
        private const int UploadDayStartHourDefault = 7;
        private const int UploadNightStartHourDefault = 19;

        // Shared limiter across ALL instances (Sync & History loops).
        private static BandwidthLimiter? _sharedLimiter;
        /// <summary>
        /// Last speed written to the log, null included, so each limit change is logged once and
        /// not on every call.
        /// </summary>
        private static long? _sharedLastLoggedSpeed;

        /// <summary>
        /// Vrací BandwidthLimiter, pokud je nastaven omezení rychlosti.
        /// </summary>
        internal BandwidthLimiter? GetLimiter()
        {
            string source = "Unknown";
            long? speed = null;

            // Denní / noční perioda podle nastavených hodin
            DateTimeOffset now = DateTimeOffset.Now;
            // Example: with start hours 7 and 19, 18:59 has Hour 18 and counts as Day, while 19:00
            // counts as Night. If the day start is not below the night start, no hour passes both
            // tests, so every hour is Night.
            int dayStartHour = GetConfiguredHour("Local:UploadSpeedDayStartHour", UploadDayStartHourDefault);
            int nightStartHour = GetConfiguredHour("Local:UploadSpeedNightStartHour", UploadNightStartHourDefault);
            bool isDay = now.Hour >= dayStartHour && now.Hour < nightStartHour;
            string period = isDay ? "Day" : "Night";

            // 1. Property pro den / noc (nejvyšší priorita)
            if (MaximumUploadSpeedDay.HasValue || MaximumUploadSpeedNight.HasValue)
            {
                // If only one of the two period values is set and the current period's value is
                // null, speed stays null and the next source is tried.
                speed = isDay ? MaximumUploadSpeedDay : MaximumUploadSpeedNight;
                if (speed.HasValue)
                {
                    source = "Property " + period;
                }
            }

            // 2. Property (manuální nastavení)
            if (!speed.HasValue)
            {
                speed = MaximumUploadSpeed;
                if (speed.HasValue)
                {
                    source = "Property";
                }
            }

            // 3. Device Settings OVERRIDE (per-device nastavení na serveru)
            if (!speed.HasValue)
            {
                // The period name is appended to the key, e.g.
                // "DeviceSettings:UploadSpeedOverrideNight" during the night.
                speed = _appConfig.Get<long?>("DeviceSettings:UploadSpeedOverride" + period);
                if (speed.HasValue)
                {
                    source = "DeviceSettings " + period;
                }
            }

            // 4. Lokální AppConfig override
            if (!speed.HasValue)
            {
                speed = _appConfig.Get<long?>("Local:UploadSpeedOverride" + period);
                if (speed.HasValue)
                {
                    source = "AppConfig " + period;
                }
            }

            // 5. Odvození z rychlosti síťového rozhraní (fallback)
            if (!speed.HasValue)
            {
                // The fallback always returns a value, possibly 0, so after this step speed is
                // non-null. Failed detection therefore ends up disabling throttling.
                var fallback = GetFallbackUploadSpeed();
                speed = fallback.Speed;
                source = $"Fallback ({fallback.Source})";
            }

            // Pokud je speed 0, throttling je VYPNUTÝ (žádné omezení).
            if (!speed.HasValue || speed.Value <= 0)
            {
                // Both branches use the same lock, so the shared limiter and the last logged speed
                // always change together.
                lock (SharedLimiterLock)
                {
                    // Reset last logged speed if it was not 0, so we see the transition in logs
                    if (_sharedLastLoggedSpeed != speed)
                    {
                        Log.Info("MinIO: Upload throttling disabled (Speed: {Speed}, Source: {Source})", speed, source);
                        _sharedLastLoggedSpeed = speed;
                    }
                    // Dropping the shared limiter means the next positive speed creates a new one.
                    _sharedLimiter = null;
                }
                return null;
            }

            lock (SharedLimiterLock)
            {
                // Log only if speed changed or first time
                if (_sharedLastLoggedSpeed != speed)
                {
                    Log.Info("MinIO: Upload speed limit set to {Speed} bytes/sec (Source: {Source})", speed, source);
                    _sharedLastLoggedSpeed = speed;
                }

                // Created only once; every instance that calls GetLimiter while throttling is on
                // gets this same object, and the next line updates its rate in place.
                _sharedLimiter ??= new BandwidthLimiter(speed.Value);

                // Zajistíme, že instance má aktuální rychlost (pokud se změnila v config bez restartu)
                _sharedLimiter.MaximumBytesPerSecond = speed.Value;

                return _sharedLimiter;
            }
        }

        // Pomocná metoda: vrací dvojici (Speed, Source) pro fallback.
        // Preferuje adaptér S GATEWAYEM (skutečný internet) před virtuálními.
        private (long Speed, string Source) GetFallbackUploadSpeed()
        {
            // Any exception while reading network interfaces returns speed 0 with the error text
            // as its source, so no limit is applied.
            try
            {
                // 1. Zkus najít rozhraní, které má Gateway (znamená to, že jde do internetu nebo je to důležitý gateway)
                var bestInterface = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                                n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                 n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .Select(n => new
                    {
                        Name = n.Name,
                        Speed = n.Speed,
                        HasGateway = n.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !g.Address.Equals(System.Net.IPAddress.Any))
                    })
                    .OrderByDescending(n => n.HasGateway)
                    .ThenByDescending(n => n.Speed)
                    .FirstOrDefault();

                // Only the first interface in the ordering is checked: gateway interfaces come
                // first, then the highest link speed. If that interface reports a non-positive
                // speed, no other interface is tried. Example: a 1 Gbps link gives 1,000,000,000 /
                // 8 / 2 = 62,500,000 bytes/sec.
                if (bestInterface != null && bestInterface.Speed > 0)
                {
                    // Rychlost v bitech/sec -> bytes/sec.
                    // A: /8 (bity na bajty)
                    // B: /2 (polovina přenosové šířky pro rezervu)
                    long bytesPerSec = bestInterface.Speed / 8 / 2;
                    return (bytesPerSec, $"{bestInterface.Name}, link speed {bestInterface.Speed / 1000000.0:F2} Mbps");
                }

                return (0, "No suitable interface found");
            }
            catch (Exception ex)
            {
                return (0, $"Detection failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Missing values or values outside 0–23 fall back to the default; for example, 24 yields
        /// the default hour.
        /// </summary>
        private int GetConfiguredHour(string key, int defaultValue)
        {
            var hour = _appConfig.Get<int?>(key);
            if (hour.HasValue && hour.Value >= 0 && hour.Value <= 23)
            {
                return hour.Value;
            }
            return defaultValue;
        }

        public bool IsConnected => _client != null;

        private void EnsureClient()
        {
            if (_client == null) throw new InvalidOperationException("MinIO client is not initialized. Call Initialize() first.");
        }

        /// <summary>
        /// Turns a boxed database or JSON value into a DateTimeOffset. A DateTime keeps its Kind,
        /// so an Unspecified value is taken as local time. Any other value is parsed from its
        /// ToString text using the current culture. Both a failed parse and an exception return
        /// null.
        /// </summary>
        private static DateTimeOffset? ToDateTimeOffset(object? value)
        {
            try
            {
                if (value is null)
                {
                    return null;
                }

                if (value is DateTimeOffset dto)
                {
                    return dto;
                }

                if (value is DateTime dt)
                {
                    return new DateTimeOffset(dt);
                }

                if (DateTimeOffset.TryParse(value.ToString(), out var parsed))
                {
                    return parsed;
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        private static void LogSyncDecision(
            string file,
            bool shouldUpload,
            bool overwrite,
            bool isMetadataJson,
            bool remoteExists,
            bool headFailed,
            bool hasAttr,
            DateTimeOffset localDto,
            DateTimeOffset? attrTime,
            string dbInfo)
        {
            string action = shouldUpload ? "UPLOAD" : "SKIP";

            if (action != "SKIP")
            {
                string mode = overwrite ? "overwrite" : "create-only";
                string attrStr = hasAttr ? (attrTime?.UtcDateTime.ToString("o") ?? "<none>") : "<none>";
                Log.Debug(
                    "SyncDecision: {Action}. mode={Mode} meta={Meta} remoteExists={RemoteExists} headFailed={HeadFailed} baseline={Baseline} localUtc={LocalUtc} baselineUtc={BaselineUtc} db={DbInfo} file={File}",
                    action,
                    mode,
                    isMetadataJson,
                    remoteExists,
                    headFailed,
                    hasAttr,
                    localDto.UtcDateTime.ToString("o"),
                    attrStr,
                    dbInfo,
                    file);
            }
        }

        /// <summary>
        /// The comparison is strictly greater than the tolerance, and a negative tolerance is
        /// treated as 0. Example with 6000 ms and a baseline of 10:00:00: a local time of 10:00:06
        /// is not newer, while 10:00:06.001 is.
        /// </summary>
        private static bool IsNewerThanBaseline(
            DateTimeOffset value,
            DateTimeOffset baseline,
            double toleranceMs = SYNC_TOLERANCE_MS)
        {
            return (value - baseline) > TimeSpan.FromMilliseconds(Math.Max(0, toleranceMs));
        }
        private static SyncBaselineInfo ResolveSyncBaselineInfo(
            string fullFilePath,
            bool isMetadataJson,
            IReadOnlyDictionary<string, LocalFileSyncMetadata.BaselineRow> baselines)
        {
            // Preloaded baselines are keyed by the sidecar path, not by the data file's path.
            string sidecarPath = LocalFileSyncMetadata.GetSidecarPath(fullFilePath);
            if (baselines.TryGetValue(sidecarPath, out var baselineRow))
            {
                // Metadata JSON files are compared with the time they were last synced themselves;
                // all other files are compared with the recorded remote modification time.
                DateTimeOffset? preloadedValue = isMetadataJson ? baselineRow.SelfSyncedUtc : baselineRow.RemoteMtimeUtc;
                if (preloadedValue.HasValue)
                {
                    return new SyncBaselineInfo(
                        true,
                        preloadedValue.Value,
                        isMetadataJson ? "DB_PRELOAD_SELF" : "DB_PRELOAD_REMOTE");
                }
            }

            // Reached both when no preloaded row exists and when the row lacks the needed value;
            // the sidecar file is then read directly.
            if (LocalFileSyncMetadata.TryReadRemoteMtimeUtc(fullFilePath, out var fallbackValue, out var reason))
            {
                return new SyncBaselineInfo(true, fallbackValue, reason);
            }

            // No baseline: HasAttr is false and AttrTime holds default, which callers test only
            // after checking HasAttr.
            return new SyncBaselineInfo(false, default, "DB_PRELOAD_MISS");
        }

        /// <summary>
        /// Decides without contacting the server. In create-only mode, remote existence is assumed
        /// from whether a baseline exists: a data file uploads only when there is no baseline, and
        /// a metadata JSON also uploads when its local time is newer. In overwrite mode, a file
        /// uploads when there is no baseline or the local time is newer. Example: baseline 12:00:00
        /// and local 12:00:10 differ by 10 s, which exceeds 6 s, so it uploads. When a baseline
        /// exists but is not exceeded, headFailed is reported true, remoteExists is true, and the
        /// result is SKIP.
        /// </summary>
        private static SyncUploadDecision ComputeSyncUploadDecision(
            bool overwrite,
            bool isMetadataJson,
            DateTimeOffset localDto,
            SyncBaselineInfo baseline)
        {
            bool remoteExists = false;
            bool headFailed = false;
            bool remoteDataUnknown = true;

            // V create-only režimu není nutný HEAD, stav remote se bere z baseline.
            if (!overwrite)
            {
                remoteExists = baseline.HasAttr;
                remoteDataUnknown = false;
            }

            // V overwrite režimu: pokud baseline chybí nebo je lokální soubor novější, stav remote se bere z baseline.
            if (remoteDataUnknown && overwrite)
            {
                if (!baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime))
                {
                    remoteExists = baseline.HasAttr; // Trustujeme baseline (true, pokud máme DB preload nebo aspoň sidecar)
                    remoteDataUnknown = false;
                }
            }

            if (remoteDataUnknown)
            {
                headFailed = true;
                if (headFailed && overwrite && baseline.HasAttr)
                {
                    remoteExists = baseline.HasAttr;
                }
            }

            bool shouldUpload;
            if (!overwrite)
            {
                if (isMetadataJson)
                {
                    shouldUpload = !baseline.HasAttr
                                   || IsNewerThanBaseline(localDto, baseline.AttrTime)
                                   || !remoteExists;
                }
                else
                {
                    shouldUpload = !remoteExists;
                }
            }
            else
            {
                bool logicPass = !baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime);
                shouldUpload = !remoteExists || logicPass;
            }

            return new SyncUploadDecision(shouldUpload, remoteExists, headFailed);
        }

        /// <summary>
        /// Follows the same rules as ComputeSyncUploadDecision, but uses debounceIntervalMs as the
        /// tolerance. In the one undecided case, overwrite mode with a baseline that the local time
        /// does not exceed, it asks the server through ProbeRemoteAsync. The upload then happens
        /// only if the object is reported missing.
        /// </summary>
        private async Task<SyncUploadDecision> ComputeWatcherSyncUploadDecisionAsync(
            string bucket,
            string key,
            string fullFilePath,
            bool overwrite,
            bool isMetadataJson,
            DateTimeOffset localDto,
            SyncBaselineInfo baseline,
            int debounceIntervalMs,
            CancellationToken ct)
        {
            bool remoteExists = false;
            bool headFailed = false;
            bool remoteDataUnknown = true;

            if (!overwrite)
            {
                remoteExists = baseline.HasAttr;
                remoteDataUnknown = false;
            }

            if (remoteDataUnknown && overwrite)
            {
                if (!baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs))
                {
                    remoteExists = baseline.HasAttr;
                    remoteDataUnknown = false;
                }
            }

            if (remoteDataUnknown)
            {
                var remoteProbe = await ProbeRemoteAsync(bucket, key, ct).ConfigureAwait(false);
                remoteExists = remoteProbe.Exists;
                headFailed = remoteProbe.HeadFailed;
                if (headFailed)
                {
                    // When the HEAD request fails, existence is taken from whether the sidecar
                    // holds a remote modification time.
                    remoteExists = LocalFileSyncMetadata.TryReadRemoteMtimeUtc(fullFilePath, out _);
                }
            }

            bool shouldUpload;
            if (!overwrite)
            {
                if (isMetadataJson)
                {
                    shouldUpload = !baseline.HasAttr
                                   || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs)
                                   || !remoteExists;
                }
                else
                {
                    shouldUpload = !remoteExists;
                }
            }
            else
            {
                bool logicPass = !baseline.HasAttr || IsNewerThanBaseline(localDto, baseline.AttrTime, debounceIntervalMs);
                shouldUpload = !remoteExists || logicPass;
            }

            return new SyncUploadDecision(shouldUpload, remoteExists, headFailed);
        }

        /// <summary>
        /// DirectoryNotFoundException and PathTooLongException derive from IOException, so the
        /// IOException test already covers them; any other exception type returns false.
        /// </summary>
        private static bool IsDirectoryEnumerationException(Exception ex)
        {
            return ex is UnauthorizedAccessException
                || ex is DirectoryNotFoundException
                || ex is IOException
                || ex is PathTooLongException;
        }

        /// <summary>
        /// Trimming trailing separators makes "C:\data\" and "C:\data" map to the same state file.
        /// If GetFullPath throws, the raw text is only trimmed of whitespace.
        /// </summary>
        private static string NormalizeScanRootPath(string rootDir)
        {
            try
            {
                return Path.GetFullPath(rootDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            catch
            {
                return rootDir.Trim();
            }
        }

        /// <summary>
        /// The file name is the uppercase hex SHA-256 of the UTF-8 normalized root, so each root
        /// gets a fixed file name of 64 hex characters plus ".json".
        /// </summary>
        private static string GetMirrorScanStateFilePath(string localDir)
        {
            string normalizedRoot = NormalizeScanRootPath(localDir);
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(normalizedRoot)));
            string appDataRoot = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "TorterexPropojka",
                "MirrorScanState");
            return Path.Combine(appDataRoot, hash + ".json");
        }

        /// <summary>
        /// The exponential part is 2^attempt, with the attempt clamped to at least 1 and the result
        /// capped at 30 s: attempt 1 gives 2, attempt 3 gives 8, and attempt 5 or more gives 30.
        /// Pressure adds 30 at 80 or above, 15 at 50–79, 5 at 20–49, and nothing below 20. Jitter
        /// adds 0–2 s. Example: attempt 2 with pressure 60 gives 4 + 15 + jitter, which is 19–21 s;
        /// the maximum is 62 s.
        /// </summary>
        private static TimeSpan ComputeMirrorScanRetryDelay(int attemptCount, int pressureScore)
        {
            int normalizedAttempt = Math.Max(1, attemptCount);
            int exponential = Math.Min(30, 1 << Math.Min(5, normalizedAttempt));
            int pressureComponent = pressureScore >= 50
                ? (pressureScore >= 80 ? 30 : 15)
                : pressureScore >= 20 ? 5 : 0;
            int jitterSeconds = Random.Shared.Next(0, 3);
            return TimeSpan.FromSeconds(exponential + pressureComponent + jitterSeconds);
        }

        /// <summary>
        /// Every failure adds 10. Resource exhaustion messages add 25 more, for 35, and "network
        /// path not found" messages add 18 more, for 28. Both English and Czech message texts are
        /// matched, ignoring case.
        /// </summary>
        private static int ComputeMirrorScanPressureIncrease(Exception ex)
        {
            int pressureIncrease = 10;
            string message = ex.Message ?? string.Empty;

            if (message.Contains("insufficient system resources", StringComparison.OrdinalIgnoreCase)
                || message.Contains("dostatek prostředků", StringComparison.OrdinalIgnoreCase))
            {
                pressureIncrease += 25;
            }
            else if (message.Contains("network path was not found", StringComparison.OrdinalIgnoreCase)
                     || message.Contains("síti nebyla nalezena", StringComparison.OrdinalIgnoreCase))
            {
                pressureIncrease += 18;
            }

            return pressureIncrease;
        }

        internal static TimeSpan ComputeMirrorScanRetryDelayForDiagnostics(int attemptCount, int pressureScore)
            => ComputeMirrorScanRetryDelay(attemptCount, pressureScore);

        /// <summary>
        /// The message is wrapped in an IOException so the same text matching applies; a null
        /// message becomes empty and yields the base 10.
        /// </summary>
        internal static int ComputeMirrorScanPressureIncreaseForDiagnostics(string message)
            => ComputeMirrorScanPressureIncrease(new IOException(message ?? string.Empty));

        internal static string GetMirrorScanStateFilePathForDiagnostics(string localDir)
            => GetMirrorScanStateFilePath(localDir);

        internal static void DeleteMirrorScanStateForDiagnostics(string localDir)
            => TryDeleteMirrorScanState(localDir);

        /// <summary>
        /// A missing file is a no-op, and delete failures are only logged at debug level, so
        /// callers never see an exception.
        /// </summary>
        private static void TryDeleteMirrorScanState(string localDir)
        {
            string stateFilePath = GetMirrorScanStateFilePath(localDir);
            try
            {
                if (File.Exists(stateFilePath))
                {
                    File.Delete(stateFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Mirror: Failed to delete persisted scan state. Path={Path} Err={Err}", stateFilePath, ex.Message);
            }
        }

        /// <summary>
        /// Returns true only for a file that parses, belongs to the same root and is not stale. A
        /// null result, a different root, a stale timestamp or a read/parse failure deletes the
        /// file and returns false, so a bad file is not retried on the next load.
        /// </summary>
        private static bool TryLoadMirrorScanState(string localDir, out MirrorScanStateSnapshot? snapshot)
        {
            snapshot = null;
            string stateFilePath = GetMirrorScanStateFilePath(localDir);
            if (!File.Exists(stateFilePath))
            {
                return false;
            }

            try
            {
                string json = File.ReadAllText(stateFilePath);
                MirrorScanStateSnapshot? loaded = JsonSerializer.Deserialize<MirrorScanStateSnapshot>(json, MirrorScanStateJsonOptions);
                if (loaded is null)
                {
                    TryDeleteMirrorScanState(localDir);
                    return false;
                }

                // Roots are compared after normalization and ignoring case, so a file whose stored
                // root names a different directory is discarded.
                if (!string.Equals(NormalizeScanRootPath(localDir), NormalizeScanRootPath(loaded.RootPath), StringComparison.OrdinalIgnoreCase))
                {
                    TryDeleteMirrorScanState(localDir);
                    return false;
                }

                // A zero or negative timestamp skips the staleness check, and the snapshot is
                // accepted.
                if (loaded.LastUpdatedUtcTicks > 0)
                {
                    var lastUpdatedUtc = new DateTime(loaded.LastUpdatedUtcTicks, DateTimeKind.Utc);
                    if (lastUpdatedUtc + MIRROR_SCAN_STATE_STALE_AFTER < DateTime.UtcNow)
                    {
                        TryDeleteMirrorScanState(localDir);
                        return false;
                    }
                }

                snapshot = loaded;
                return true;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Mirror: Failed to load persisted scan state. Path={Path} Err={Err}", stateFilePath, ex.Message);
                TryDeleteMirrorScanState(localDir);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the whole state file with the current queues. Any failure, including failure
        /// to create the directory, is logged and returns false instead of throwing.
        /// </summary>
        private static bool TrySaveMirrorScanState(
            string localDir,
            IEnumerable<string> pendingDirectories,
            IDictionary<string, MirrorScanDeferredRuntimeState> deferredDirectories,
            IDictionary<string, int> retryAttempts,
            int pressureScore)
        {
            try
            {
                string stateFilePath = GetMirrorScanStateFilePath(localDir);
                string? stateDir = Path.GetDirectoryName(stateFilePath);
                if (!string.IsNullOrWhiteSpace(stateDir))
                {
                    Directory.CreateDirectory(stateDir);
                }

                // Blank paths are dropped and duplicates removed ignoring case; the first
                // occurrence of each path keeps its place in the order.
                var pending = pendingDirectories
                    .Where(path => !string.IsNullOrWhiteSpace(path))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Sorting by next attempt before the cap keeps the directories due soonest;
                // negative attempt counts are stored as 0.
                var deferred = deferredDirectories
                    .Where(entry => !string.IsNullOrWhiteSpace(entry.Key))
                    .OrderBy(entry => entry.Value.NextAttemptUtc)
                    .Take(MIRROR_SCAN_STATE_MAX_DEFERRED_DIRECTORIES)
                    .Select(entry => new MirrorScanDeferredState
                    {
                        Path = entry.Key,
                        AttemptCount = Math.Max(0, entry.Value.AttemptCount),
                        NextAttemptUtcTicks = entry.Value.NextAttemptUtc.Ticks
                    })
                    .ToList();

                // Pressure is clamped to 0–100, and only retry counts above zero are saved, with
                // case-insensitive keys.
                var snapshot = new MirrorScanStateSnapshot
                {
                    RootPath = NormalizeScanRootPath(localDir),
                    LastUpdatedUtcTicks = DateTime.UtcNow.Ticks,
                    PressureScore = Math.Clamp(pressureScore, 0, 100),
                    PendingDirectories = pending,
                    DeferredDirectories = deferred,
                    RetryAttempts = retryAttempts
                        .Where(entry => !string.IsNullOrWhiteSpace(entry.Key) && entry.Value > 0)
                        .ToDictionary(entry => entry.Key, entry => entry.Value, StringComparer.OrdinalIgnoreCase)
                };

                // Uses the same serializer options as TryLoadMirrorScanState, so saved property
                // names and formats can be read back.
                string json = JsonSerializer.Serialize(snapshot, MirrorScanStateJsonOptions);
                File.WriteAllText(stateFilePath, json);
                return true;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Mirror: Failed to save persisted scan state. Root={Root} Err={Err}", localDir, ex.Message);
                return false;
            }
        }
    }
}
