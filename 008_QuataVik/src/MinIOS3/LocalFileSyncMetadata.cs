using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using QuataVik.Services;
using QuataVik.Services.Logging;
using Microsoft.Data.Sqlite;

namespace MinIOS3
{
    /// <summary>
    /// A static store of per-file sync metadata, kept both in a per-root SQLite database
    /// (syncMetadata.db) and in JSON sidecars under "_metadata". Database work goes through one
    /// shared connection per file, serialized by GetDbLock. Sidecar read-modify-write is serialized
    /// by GetLock on the sidecar path.
    /// </summary>
    public static class LocalFileSyncMetadata
    {
        private const string ExtractionFolderName = "_extraction";
        private const string MetadataFolderName = "_metadata";
        public const string ExtractionStateUploaded = "uploaded";
        public const string ExtractionStateFailed = "failed";
        private const string FilterSkipDecision = "SKIP";
        private const string FilterSyncDecision = "SYNC";

        private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
        /// <summary>
        /// All maps here ignore case, matching the NOCASE path column, so paths differing only in
        /// case share one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, byte> _roots = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, string> _rootDbPaths = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, byte> _ensuredDbPaths = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, DbHealthStatus> _dbHealthByPath = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, byte> _extractionSchemaEnsured = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, DateTimeOffset> _dbUnavailableLogByPath = new(StringComparer.OrdinalIgnoreCase);
        private static readonly TimeSpan DbHealthRecheckCooldown = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan DbUnavailableLogCooldown = TimeSpan.FromMinutes(5);
        private static readonly ConcurrentDictionary<string, SqliteConnection> _dbConns
            = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, object> _dbConnLocks
            = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading. Null values are left out
        /// of written JSON.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            WriteIndented = false,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private static object GetLock(string path)
            => _locks.GetOrAdd(path, _ => new object());

        /// <summary>
        /// For a failed result, CheckedUtc starts the recheck cooldown.
        /// </summary>
        private readonly record struct DbHealthStatus(bool IsHealthy, string Summary, DateTimeOffset CheckedUtc);

        /// <summary>
        /// The shape of a "_metadata/&lt;name&gt;.json" sidecar. Version starts at 1 and stays 1
        /// when a file has no version field.
        /// </summary>
        private sealed class SyncMeta
        {
            [JsonPropertyName("remoteMtimeUtc")]
            public DateTimeOffset? RemoteMtimeUtc { get; set; }

            [JsonPropertyName("selfSyncedUtc")]
            public DateTimeOffset? SelfSyncedUtc { get; set; }

            [JsonPropertyName("createdUtc")]
            public DateTimeOffset? CreatedUtc { get; set; }

            [JsonPropertyName("changedUtc")]
            public DateTimeOffset? ChangedUtc { get; set; }

            [JsonPropertyName("localPath")]
            public string LocalPath { get; set; }

            [JsonPropertyName("contentHashSha256")]
            public string ContentHashSha256 { get; set; }

            [JsonPropertyName("version")]
            public int Version { get; set; } = 1;
        }

        public sealed record ExtractionUploadOutcome(
            string State,
            DateTimeOffset? UpdatedUtc,
            string Reason);


        /// <summary>
        /// A timestamp is null when the stored value is missing or unparsable.
        /// </summary>
        public sealed record BaselineRow(string Path, DateTimeOffset? RemoteMtimeUtc, DateTimeOffset? SelfSyncedUtc);

        private static object GetDbLock(string dbPath)
            => _dbConnLocks.GetOrAdd(dbPath, _ => new object());

        /// <summary>
        /// Closes every shared connection. Each database is left as a single file without -wal or
        /// -shm. All errors are swallowed so shutdown continues with the next database.
        /// </summary>
        public static void Shutdown()
        {
            try
            {
                foreach (var kv in _dbConns.ToArray())
                {
                    var path = kv.Key;
                    var conn = kv.Value;
                    try
                    {
                        // The per-database lock is held so no read or upsert is mid-flight while
                        // the connection closes.
                        lock (GetDbLock(path))
                        {
                            try
                            {
                                using var cmd = conn.CreateCommand();

                                // The checkpoint folds any write-ahead log back into the main
                                // file, and journal_mode=DELETE leaves no new one behind.
                                cmd.CommandText = "PRAGMA wal_checkpoint(TRUNCATE); PRAGMA journal_mode=DELETE;";
                                cmd.ExecuteNonQuery();
                            }
                            catch { }

                            try { conn.Close(); } catch { }
                            try { conn.Dispose(); } catch { }
                            // Removing the entry makes any later call open a fresh connection
                            // instead of using the disposed one.
                            _dbConns.TryRemove(path, out _);
                        }
                        TryCleanupSidecars(path);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Registers a sync root and its database, idempotently for the same root. A refused
        /// overlap only leaves a log line, and any exception is swallowed, so a caller cannot tell
        /// from here whether registration happened.
        /// </summary>
        public static void RegisterRoot(string rootDir)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(rootDir)) return;
                // Trailing separators are trimmed so "x/" and "x" are one key in the
                // case-insensitive maps.
                var fullRoot = Path.GetFullPath(rootDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                // Identical-root case: the caller may be reconnecting after a clean detach
                // (same root being re-tracked). Idempotent; never trip the guard.
                var overlap = SyncRootOverlapGuard.FindConflict(fullRoot, _roots.Keys);
                if (overlap is not null && overlap.Kind != SyncRootOverlapKind.SameRoot)
                {
                    // This would otherwise produce two independent DBs for the same physical files.
                    Log.Warn("Metadata DB: root registration refused. Root={Root} Kind={Kind} Other={Other}",
                        fullRoot, overlap.Kind, overlap.ConflictingRoot);
                    return;
                }
                var isNewEntry = !_roots.ContainsKey(fullRoot);
                // Only a genuinely new root needs the nested-database probe.
                if (isNewEntry)
                {
                    var outer = SyncRootOverlapGuard.FindDatabaseAbove(fullRoot);
                    if (outer is not null)
                    {
                        Log.Warn("Metadata DB: root registration refused because a metadata database exists above it. Root={Root} OuterRoot={Outer}",
                            fullRoot, outer);
                        return;
                    }
                }
                // The root is added before its database is ensured, so ResolveDbPath already maps
                // paths under it.
                _roots.TryAdd(fullRoot, 1);

                var dbPath = Path.Combine(fullRoot, "syncMetadata.db");
                EnsureDb(dbPath);
                EnsureDbHealthChecked(dbPath);
                // The path is recorded even when the health check failed. Every operation still
                // goes through IsDbUsable.
                _rootDbPaths[fullRoot] = dbPath;

                if (IsDbUsable(dbPath, "register-root-warmup"))
                {
                    try
                    {
                        // Warmup: opens the connection and pays the PRAGMA cost up front
                        // instead of on the first worker upsert.
                        GetOrOpenConnection(dbPath);
                    }
                    catch
                    {
                        // We tried to prewarm the connection for the next operations, but
                        // something went wrong. Maybe next time it will work.
                    }
                }

                // This probe only warns. The outer root stays registered.
                if (isNewEntry)
                {
                    // Nesting goes BOTH ways: a nested root can have registered itself before
                    // this outer one. Its DB is still running and would be synced
                    // a second time while this root owns it.
                    var nested = SyncRootOverlapGuard.FindDatabaseBelow(fullRoot, out var nestedTruncated);
                    if (nested is not null)
                    {
                        Log.Warn(
                            "Metadata DB: a nested root was found below this one and would be synced twice. Root={Root} Nested={Nested} ProbeTruncated={Truncated}",
                            fullRoot, nested, nestedTruncated);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retargets every metadata row from oldRoot to newRoot after the share is
        /// adopted at a new absolute location, repairs the sidecar local paths and
        /// registers the new root.
        /// Returns true if the rows were rewritten.
        /// </summary>
        public static bool RelocateRoot(string oldRoot, string newRoot)
        {
            if (string.IsNullOrWhiteSpace(oldRoot) || string.IsNullOrWhiteSpace(newRoot))
                return false;

            string fullOld, fullNew;
            try
            {
                fullOld = Path.GetFullPath(oldRoot).TrimEnd('\\', '/');
                fullNew = Path.GetFullPath(newRoot).TrimEnd('\\', '/');
            }
            catch (Exception)
            {
                return false;
            }

            // The database must already exist at the new location, having moved with the share.
            // Without it there is nothing to retarget and false is returned.
            var newDbPath = Path.Combine(fullNew, "syncMetadata.db");
            if (!File.Exists(newDbPath))
                return false;

            try
            {
                EnsureDb(newDbPath);
                lock (GetDbLock(newDbPath))
                {
                    var con = GetOrOpenConnection(newDbPath);
                    // Matching rows are collected and the reader is closed before the transaction
                    // begins. The updates then commit together or not at all.
                    var rowsToUpdate = new List<(long RowId, string Path, string LocalPath)>();

                    using (var selectCmd = con.CreateCommand())
                    {
                        selectCmd.CommandText = "SELECT rowid, path, local_path FROM metas";
                        using var reader = selectCmd.ExecuteReader();
                        while (reader.Read())
                        {
                            var path = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            var localPath = reader.IsDBNull(2) ? null : reader.GetString(2);
                            // A row qualifies when either its key path or its local path lies
                            // under the old root. RePrefix leaves the other value unchanged when
                            // it does not.
                            if (StartsWithRoot(path, fullOld) ||
                                (localPath is not null && StartsWithRoot(localPath, fullOld)))
                            {
                                rowsToUpdate.Add((reader.GetInt64(0), path, localPath));
                            }
                        }
                    }

                    using var transaction = con.BeginTransaction();
                    foreach (var row in rowsToUpdate)
                    {
                        using var updateCmd = con.CreateCommand();
                        updateCmd.Transaction = transaction;
                        updateCmd.CommandText = "UPDATE metas SET path=$p, local_path=$lp WHERE rowid=$r";
                        updateCmd.Parameters.AddWithValue("$p", RePrefix(row.Path, fullOld, fullNew));
                        updateCmd.Parameters.AddWithValue("$lp", row.LocalPath is null ? DBNull.Value : RePrefix(row.LocalPath, fullOld, fullNew));
                        updateCmd.Parameters.AddWithValue("$r", row.RowId);
                        updateCmd.ExecuteNonQuery();
                    }
                    transaction.Commit();

                    Log.Info("Metadata DB: relocated root rows. From={From} To={To} Rows={Rows}", fullOld, fullNew, rowsToUpdate.Count);
                }

                // Sidecar repair runs after the commit. Its failures are only logged and do not
                // change the return value.
                RepairSidecarPaths(fullNew, fullOld);

                // The old root is dropped before the new one registers. Otherwise the overlap
                // check in RegisterRoot would see the old root as a conflict whenever one root
                // contains the other.
                _roots.TryRemove(fullOld, out _);
                _rootDbPaths.TryRemove(fullOld, out _);
                // RegisterRoot swallows its own errors, so true means the rows were rewritten, not
                // that the new root is registered.
                RegisterRoot(fullNew);
                return true;
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: relocate root failed. From={From} To={To} Err={Err}", fullOld, fullNew, ex.Message); } catch { }
                return false;
            }
        }

        /// <summary>
        /// Rewrites LocalPath in sidecar JSON files under newRoot that still point below oldRoot.
        /// At most 5000 files are rewritten per run, and only rewritten files count toward that
        /// limit.
        /// </summary>
        private static void RepairSidecarPaths(string newRoot, string oldRoot)
        {
            try
            {
                var count = 0;
                foreach (var file in Directory.EnumerateFiles(newRoot, "*.json", SearchOption.AllDirectories))
                {
                    if (count >= 5000) break;
                    // Backslashes are normalized first, so the "/_metadata/" test matches with
                    // either separator.
                    if (!file.Replace('\\', '/').Contains("/_metadata/", StringComparison.OrdinalIgnoreCase)) continue;
                    var meta = ReadMeta(file);
                    // Missing or unreadable files come back as an empty SyncMeta and are skipped
                    // here.
                    if (string.IsNullOrWhiteSpace(meta.LocalPath)) continue;
                    if (!StartsWithRoot(meta.LocalPath, oldRoot)) continue;

                    meta.LocalPath = RePrefix(meta.LocalPath, oldRoot, newRoot);
                    WriteMeta(file, meta);
                    count++;
                }
                if (count > 0) Log.Info("Metadata: repaired sidecar local paths after relocation. Root={Root} Repaired={Repaired}", newRoot, count);
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata: sidecar path repair skipped. Root={Root} Err={Err}", newRoot, ex.Message); } catch { }
            }
        }

        /// <summary>
        /// True only when value is longer than root and the next character is a separator, compared
        /// case-insensitively. So "/a/bc" is not under "/a/b", and the root itself does not match.
        /// </summary>
        private static bool StartsWithRoot(string value, string root)
            => value.Length > root.Length
               && value.StartsWith(root, StringComparison.OrdinalIgnoreCase)
               && (value[root.Length] == Path.DirectorySeparatorChar
                   || value[root.Length] == Path.AltDirectorySeparatorChar
                   || value[root.Length] == '\\' || value[root.Length] == '/');

        /// <summary>
        /// Example: with old "/mnt/old" and new "/srv/new", "/mnt/old/docs/_metadata/a.txt.json"
        /// becomes "/srv/new/docs/_metadata/a.txt.json". "/mnt/older/x" is left as is.
        /// </summary>
        private static string RePrefix(string value, string oldRoot, string newRoot)
            => StartsWithRoot(value, oldRoot) ? newRoot + value[oldRoot.Length..] : value;

        // The health result is cached per database. A healthy result is kept; a failed one is
        // only checked again after the cooldown, so repeated calls do not rerun the checks.
        private static void EnsureDbHealthChecked(string dbPath)
        {
            try
            {
                // Fast path without the lock. A healthy result is kept for the life of the
                // process. A failed one blocks rechecks for DbHealthRecheckCooldown: a check that
                // failed at 10:00 runs again no earlier than 10:05.
                if (_dbHealthByPath.TryGetValue(dbPath, out DbHealthStatus cached) &&
                    (cached.IsHealthy || (DateTimeOffset.UtcNow - cached.CheckedUtc) < DbHealthRecheckCooldown))
                {
                    return;
                }

                lock (GetDbLock(dbPath))
                {
                    // The check is repeated under the lock, so callers that waited here do not run
                    // the checks and a repair a second time.
                    if (_dbHealthByPath.TryGetValue(dbPath, out cached) &&
                        (cached.IsHealthy || (DateTimeOffset.UtcNow - cached.CheckedUtc) < DbHealthRecheckCooldown))
                    {
                        return;
                    }

                    var status = CheckDbHealthLocked(dbPath);
                    string repairDetails = null;
                    if (!status.IsHealthy)
                    {
                        // After a successful repair the file is checked again. That reopens the
                        // shared connection, which the repair closed, and the stored status is
                        // this second result.
                        if (TryRepairDbLocked(dbPath, status, out var repairOutcome))
                        {
                            repairDetails = repairOutcome;
                            status = CheckDbHealthLocked(dbPath);
                        }
                        else
                        {
                            repairDetails = repairOutcome;
                            // A failed repair is stamped with the current time, so the cooldown
                            // counts from the repair attempt.
                            status = new DbHealthStatus(false, status.Summary + "; repair=" + repairOutcome, DateTimeOffset.UtcNow);
                        }
                    }

                    _dbHealthByPath[dbPath] = status;

                    if (status.IsHealthy)
                    {
                        // Clearing the throttle entry lets the next outage be logged at once
                        // instead of waiting out an old cooldown.
                        _dbUnavailableLogByPath.TryRemove(dbPath, out _);
                        if (string.IsNullOrWhiteSpace(repairDetails))
                        {
                            try { Log.Debug("Metadata DB health check ok. Db={Db} Details={Details}", dbPath, status.Summary); } catch { }
                        }
                        else
                        {
                            try { Log.Warn("Metadata DB auto-repair completed. Db={Db} Repair={Repair} Details={Details}", dbPath, repairDetails, status.Summary); } catch { }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(repairDetails))
                        {
                            try { Log.Error("Metadata DB health check failed. Db={Db} Details={Details}", dbPath, status.Summary); } catch { }
                        }
                        else
                        {
                            try { Log.Error("Metadata DB auto-repair failed. Db={Db} Repair={Repair} Details={Details}", dbPath, repairDetails, status.Summary); } catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is cached as unhealthy too, so callers back off for the cooldown
                // instead of rerunning the checks on every call.
                var status = new DbHealthStatus(false, "health-check-error: " + ex.Message, DateTimeOffset.UtcNow);
                _dbHealthByPath[dbPath] = status;
                try { Log.Error(ex, "Metadata DB health check failed with exception. Db={Db} Err={Err}", dbPath, ex.Message); } catch { }
            }
        }

        private static DbHealthStatus CheckDbHealthLocked(string dbPath)
        {
            var con = GetOrOpenConnection(dbPath);
            return CheckDbHealthOnConnection(con);
        }

        private static DbHealthStatus CheckDbHealthOnConnection(SqliteConnection con)
        {
            var now = DateTimeOffset.UtcNow;

            // Only the first 16 and 128 message rows are kept. That is enough to tell ok from not
            // ok and to fill the summary.
            var quickCheck = ExecuteSingleColumnText(con, "PRAGMA quick_check;", limit: 16);
            var quickOk = IsOkPragmaResult(quickCheck);

            List<string> integrityCheck = null;
            var integrityOk = true;
            if (!quickOk)
            {
                // The full integrity_check only runs when quick_check reports a problem.
                integrityCheck = ExecuteSingleColumnText(con, "PRAGMA integrity_check;", limit: 128);
                integrityOk = IsOkPragmaResult(integrityCheck);
            }

            // path is the primary key with NOCASE, so duplicate paths can only exist when the
            // index no longer matches the table.
            var (duplicatePathSample, duplicatePathCount) = FindDuplicatePathSample(con);
            var duplicateOk = duplicatePathSample is null;

            var isHealthy = quickOk && integrityOk && duplicateOk;

            var summary =
                $"quick={SummarizeRows(quickCheck)}; integrity={(integrityCheck is null ? "<skipped>" : SummarizeRows(integrityCheck))}; duplicate={(duplicateOk ? "<none>" : duplicatePathSample + " (count=" + duplicatePathCount + ")")}";

            return new DbHealthStatus(isHealthy, summary, now);
        }

        private static (string Path, long Count) FindDuplicatePathSample(SqliteConnection con)
        {
            // NOT INDEXED scans the table itself, so a damaged index cannot hide duplicates.
            using var cmd = con.CreateCommand();
            cmd.CommandText = "SELECT path, COUNT(*) AS c FROM metas NOT INDEXED GROUP BY path COLLATE NOCASE HAVING c > 1 LIMIT 1";

            using var reader = cmd.ExecuteReader();
            // Returns (null, 0) when no duplicate exists. A NULL path is reported as "<null>".
            if (!reader.Read())
            {
                return (null, 0);
            }

            var path = reader.IsDBNull(0) ? "<null>" : reader.GetString(0);
            var count = reader.IsDBNull(1) ? 0L : reader.GetInt64(1);
            return (path, count);
        }

        private static bool IsOkPragmaResult(IReadOnlyList<string> rows)
        {
            if (rows.Count != 1)
            {
                return false;
            }

            return string.Equals(rows[0], "ok", StringComparison.OrdinalIgnoreCase);
        }

        private static List<string> ExecuteSingleColumnText(SqliteConnection con, string sql, int limit)
        {
            var rows = new List<string>();
            using var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            using var reader = cmd.ExecuteReader();
            while (reader.Read() && rows.Count < limit)
            {
                rows.Add(reader.IsDBNull(0) ? string.Empty : reader.GetString(0));
            }
            // An empty result becomes one blank row, so callers always get at least one entry and
            // the summary shows "<blank>".
            if (rows.Count == 0)
            {
                rows.Add(string.Empty);
            }
            return rows;
        }

        /// <summary>
        /// Example: rows "a", "b", "c", "d", "e" give "a | b | c | ... (+2 more)". Blank rows print
        /// as "&lt;blank&gt;".
        /// </summary>
        private static string SummarizeRows(IReadOnlyList<string> rows)
        {
            if (rows.Count == 0) return "<empty>";
            var takeCount = Math.Min(3, rows.Count);
            var builder = new StringBuilder();
            for (var i = 0; i < takeCount; i++)
            {
                if (i > 0) builder.Append(" | ");
                var value = rows[i];
                if (string.IsNullOrWhiteSpace(value)) builder.Append("<blank>");
                else builder.Append(value.Trim());
            }
            if (rows.Count > takeCount) builder.Append(" | ... (+" ).Append(rows.Count - takeCount).Append(" more)");
            return builder.ToString();
        }

        /// <summary>
        /// Returns true when the health check passed or left no cached result. Returns false when
        /// the result is cached as unhealthy or the check threw. Every caller skips its database
        /// work on false.
        /// </summary>
        private static bool IsDbUsable(string dbPath, string operation)
        {
            try
            {
                EnsureDbHealthChecked(dbPath);
                if (_dbHealthByPath.TryGetValue(dbPath, out var status) && !status.IsHealthy)
                {
                    LogDbUnavailableThrottled(dbPath, operation, status.Summary);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB usability check failed. Db={Db} Op={Op} Err={Err}", dbPath, operation, ex.Message); } catch { }
                return false;
            }
        }

        /// <summary>
        /// Logs at most one warning per database per DbUnavailableLogCooldown. The entry is removed
        /// only when the database turns healthy again.
        /// </summary>
        private static void LogDbUnavailableThrottled(string dbPath, string operation, string reason)
        {
            try
            {
                var now = DateTimeOffset.UtcNow;
                if (_dbUnavailableLogByPath.TryGetValue(dbPath, out var lastLoggedUtc) &&
                    (now - lastLoggedUtc) < DbUnavailableLogCooldown)
                {
                    return;
                }

                _dbUnavailableLogByPath[dbPath] = now;
                Log.Warn("Metadata DB unavailable. Db={Db} Op={Op} Reason={Reason}", dbPath, operation, reason);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds a damaged database into a fresh file and swaps it in only if the rebuilt copy
        /// passes the same health check. On any failure the original file stays where it is, false
        /// is returned and the reason is left in details. The caller must hold the database lock,
        /// because the shared connection is closed here.
        /// </summary>
        private static bool TryRepairDbLocked(string dbPath, DbHealthStatus failedStatus, out string details)
        {
            details = string.Empty;
            // The backup name is the database path plus ".corrupt.", the UTC time as
            // yyyyMMddTHHmmssfff, and ".bak". Repeated repairs of one file therefore get distinct
            // backups down to the millisecond.
            var backupPath = dbPath + ".corrupt." + DateTimeOffset.UtcNow.UtcDateTime.ToString("yyyyMMddTHHmmssfff") + ".bak";
            var tempPath = dbPath + ".repair." + Guid.NewGuid().ToString("N") + ".tmp";
            long sourceRows = 0;
            long sourceDistinctPaths = 0;
            long restoredRows = 0;

            try
            {
                // The shared connection and every pooled handle must be gone before the file is
                // attached and later replaced. File.Replace fails while another handle still has
                // the file open.
                CloseAndDisposeConnectionLocked(dbPath);

                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                }

                // EnsureDb gives the temp file the current table layout, so the INSERT below only
                // has to supply data.
                EnsureDb(tempPath);

                var tmpBuilder = new SqliteConnectionStringBuilder
                {
                    DataSource = tempPath,
                    Cache = SqliteCacheMode.Private,
                    Mode = SqliteOpenMode.ReadWrite
                };

                DbHealthStatus repairedStatus;
                using (var tmpCon = new SqliteConnection(tmpBuilder.ToString()))
                {
                    tmpCon.Open();

                    using (var attachCmd = tmpCon.CreateCommand())
                    {
                        attachCmd.CommandText = "ATTACH DATABASE $src AS src";
                        attachCmd.Parameters.AddWithValue("$src", dbPath);
                        attachCmd.ExecuteNonQuery();
                    }

                    try
                    {
                        // The counts use NOT INDEXED so a damaged primary-key index cannot skew
                        // them. They only feed the details text.
                        sourceRows = ExecuteScalarLong(tmpCon, "SELECT COUNT(*) FROM src.metas NOT INDEXED");
                        sourceDistinctPaths = ExecuteScalarLong(tmpCon, "SELECT COUNT(*) FROM (SELECT path FROM src.metas NOT INDEXED WHERE path IS NOT NULL AND TRIM(path) <> '' GROUP BY path COLLATE NOCASE)");

                        using (var txn = tmpCon.BeginTransaction())
                        using (var insertCmd = tmpCon.CreateCommand())
                        {
                            insertCmd.Transaction = txn;

                            // Keep one row per path: prefer rows that carry an update timestamp,
                            // then the newest one, then the highest rowid.
                            insertCmd.CommandText = @"
INSERT INTO main.metas(path, remote_mtime_utc, self_synced_utc, created_utc, changed_utc, local_path, content_hash_sha256, updated_utc)
SELECT path, remote_mtime_utc, self_synced_utc, created_utc, changed_utc, local_path, content_hash_sha256,
       COALESCE(updated_utc, strftime('%Y-%m-%dT%H:%M:%fZ','now'))
FROM (
    SELECT
        path,
        remote_mtime_utc,
        self_synced_utc,
        created_utc,
        changed_utc,
        local_path,
        content_hash_sha256,
        updated_utc,
        rowid,
        ROW_NUMBER() OVER (
            PARTITION BY path COLLATE NOCASE
            ORDER BY
                CASE WHEN updated_utc IS NULL OR TRIM(updated_utc) = '' THEN 0 ELSE 1 END DESC,
                updated_utc DESC,
                rowid DESC
        ) AS rn
    FROM src.metas NOT INDEXED
    WHERE path IS NOT NULL AND TRIM(path) <> ''
) dedup
WHERE rn = 1;";
                            // Worked example: rows "A.txt.json" and "a.txt.json" are one path
                            // under NOCASE. If only one of them has updated_utc set, that one is
                            // kept. Rows with a null or blank path are dropped. A kept row without
                            // updated_utc gets the current time, because the column is NOT NULL in
                            // the new table. The timestamps are ISO-8601 strings in one format, so
                            // sorting them as text sorts them by time.
                            insertCmd.ExecuteNonQuery();
                            txn.Commit();
                        }

                        restoredRows = ExecuteScalarLong(tmpCon, "SELECT COUNT(*) FROM main.metas NOT INDEXED");
                    }
                    finally
                    {
                        // DETACH runs even when the copy threw, so the source file is released by
                        // this connection before the swap is attempted.
                        try
                        {
                            using var detachCmd = tmpCon.CreateCommand();
                            detachCmd.CommandText = "DETACH DATABASE src";
                            detachCmd.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                    }

                    // The rebuilt copy is checked on its own connection before the swap. An
                    // unhealthy copy returns false with both summaries, and the original file is
                    // not touched.
                    repairedStatus = CheckDbHealthOnConnection(tmpCon);
                }

                if (!repairedStatus.IsHealthy)
                {
                    details = "validation-failed; source=" + failedStatus.Summary + "; repaired=" + repairedStatus.Summary;
                    return false;
                }

                try
                {
                    // Pools are cleared again because the temp connection just disposed may still
                    // sit in the pool with an open handle on the temp file, which would block
                    // File.Replace.
                    SqliteConnection.ClearAllPools();
                }
                catch
                {
                }

                // Swap the rebuilt file in; the corrupt original is kept as the backup file.
                File.Replace(tempPath, dbPath, backupPath, ignoreMetadataErrors: true);
                // Leftover -wal and -shm files of the replaced database are removed.
                TryCleanupSidecars(dbPath);

                // Example: 1200 source rows and 1180 restored rows give removedRows=20. Duplicates
                // and blank paths account for the difference, and the clamp keeps the value from
                // going negative.
                var removedRows = Math.Max(0, sourceRows - restoredRows);
                details = $"backup={backupPath}; sourceRows={sourceRows}; sourceDistinct={sourceDistinctPaths}; restoredRows={restoredRows}; removedRows={removedRows}";
                return true;
            }
            catch (Exception ex)
            {
                details = "exception=" + ex.Message + "; source=" + failedStatus.Summary;
                try { Log.Warn(ex, "Metadata DB auto-repair failed. Db={Db} Err={Err}", dbPath, ex.Message); } catch { }
                return false;
            }
            finally
            {
                // The temp file is deleted on every path. After a successful File.Replace it no
                // longer exists, so this only matters when the repair failed.
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The caller holds the database lock. ClearAllPools also releases handles of pooled
        /// connections, such as the short-lived ones EnsureDb opens.
        /// </summary>
        private static void CloseAndDisposeConnectionLocked(string dbPath)
        {
            if (_dbConns.TryRemove(dbPath, out var conn))
            {
                try { SqliteConnection.ClearPool(conn); } catch { }
                try { conn.Close(); } catch { }
                try { conn.Dispose(); } catch { }
            }

            try
            {
                SqliteConnection.ClearAllPools();
            }
            catch
            {
            }
        }

        /// <summary>
        /// NULL, DBNull or a value that does not convert to Int64 all yield 0.
        /// </summary>
        private static long ExecuteScalarLong(SqliteConnection con, string sql)
        {
            using var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            var value = cmd.ExecuteScalar();
            if (value is null || value is DBNull) return 0;
            try { return Convert.ToInt64(value); } catch { return 0; }
        }

        /// <summary>
        /// Writes a compacted copy with VACUUM INTO while holding the database lock, so no upsert
        /// runs during the copy. Returns false with the exception message in error.
        /// </summary>
        public static bool TryCreateSnapshot(string anyRelatedPath, string destinationPath, out string error)
        {
            error = null;
            try
            {
                var dbPath = ResolveDbPath(anyRelatedPath);
                // VACUUM INTO refuses a target that exists and is not empty, so an earlier file at
                // that path is removed first.
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                var con = GetOrOpenConnection(dbPath);
                var gate = GetDbLock(dbPath);
                var lockTaken = false;
                try
                {
                    Monitor.Enter(gate, ref lockTaken);
                    using var cmd = con.CreateCommand();
                    // The path goes into a SQL string literal, so single quotes are doubled:
                    // "it's.db" becomes 'it''s.db'.
                    cmd.CommandText = "VACUUM INTO '" + destinationPath.Replace("'", "''") + "';";
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(gate);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Picks the longest registered root that prefixes the path, so the most specific root
        /// wins. Without a match, the database sits in the file's own directory. If the path cannot
        /// be resolved at all, a database in the temp directory is used.
        /// </summary>
        private static string ResolveDbPath(string anyRelatedPath)
        {
            try
            {
                var full = Path.GetFullPath(anyRelatedPath);
                string bestRoot = null;
                foreach (var root in _roots.Keys)
                {
                    if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) continue;
                    if (bestRoot is null || root.Length > bestRoot.Length) bestRoot = root;
                }

                if (bestRoot is not null && _rootDbPaths.TryGetValue(bestRoot, out var exact)) return exact;

                var dbPath = Path.Combine(bestRoot ?? Path.GetDirectoryName(full) ?? Directory.GetCurrentDirectory(), "syncMetadata.db");
                // Schema creation for a fallback path runs only on the first call per path in this
                // process.
                if (_ensuredDbPaths.TryAdd(dbPath, 1))
                {
                    try { EnsureDb(dbPath); } catch { }
                }
                return dbPath;
            }
            catch
            {
                var dbPath = Path.Combine(Path.GetTempPath(), "syncMetadata.db");
                try { EnsureDb(dbPath); } catch { }
                return dbPath;
            }
        }

        /// <summary>
        /// Keeps one long-lived connection per database file, shared by all threads. Every command
        /// in this class runs on it under GetDbLock for that file. C# lock is reentrant, so callers
        /// may already hold that lock when they call this.
        /// </summary>
        private static SqliteConnection GetOrOpenConnection(string dbPath)
        {
            if (_dbConns.TryGetValue(dbPath, out var existing)) return existing;

            lock (GetDbLock(dbPath))
            {
                // The second lookup under the lock keeps two racing threads from both opening a
                // connection.
                if (_dbConns.TryGetValue(dbPath, out existing)) return existing;

                var builder = new SqliteConnectionStringBuilder
                {
                    DataSource = dbPath,
                    Cache = SqliteCacheMode.Private,
                    Mode = SqliteOpenMode.ReadWriteCreate
                };
                var conn = new SqliteConnection(builder.ToString());
                conn.Open();

                try
                {
                    using var cmd = conn.CreateCommand();
                    // journal_mode=DELETE means no -wal or -shm files during normal use.
                    // synchronous=FULL syncs on every commit. busy_timeout=5000 waits up to 5 s
                    // for a lock held by another process before failing. If these settings fail,
                    // the connection is still cached.
                    cmd.CommandText = "PRAGMA journal_mode=DELETE; PRAGMA synchronous=FULL; PRAGMA busy_timeout=5000; PRAGMA temp_store=MEMORY;";
                    cmd.ExecuteNonQuery();
                }
                catch { }

                _dbConns[dbPath] = conn;
                return conn;
            }
        }

        /// <summary>
        /// Creates the schema idempotently on a short-lived connection of its own, so it can run
        /// while the shared connection is open. The CREATE already includes the extraction columns;
        /// the filter columns exist only after EnsureFilterColumnsLocked.
        /// </summary>
        private static void EnsureDb(string dbPath)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = dbPath,
                Mode = SqliteOpenMode.ReadWriteCreate
            };
            using var con = new SqliteConnection(builder.ToString());
            con.Open();

            using var cmd = con.CreateCommand();
            cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS metas (
  path TEXT PRIMARY KEY COLLATE NOCASE,
  remote_mtime_utc TEXT NULL,
  self_synced_utc TEXT NULL,
  created_utc TEXT NULL,
  changed_utc TEXT NULL,
  local_path TEXT NULL,
  content_hash_sha256 TEXT NULL,
  updated_utc TEXT NOT NULL DEFAULT (strftime('%Y-%m-%dT%H:%M:%fZ','now')),
  extraction_state TEXT NULL,
  extraction_updated_utc TEXT NULL,
  extraction_reason TEXT NULL
);";
            cmd.ExecuteNonQuery();

            try
            {
                using var pragmaCmd = con.CreateCommand();
                pragmaCmd.CommandText = "PRAGMA journal_mode=DELETE; PRAGMA synchronous=FULL; PRAGMA temp_store=MEMORY;";
                pragmaCmd.ExecuteNonQuery();
            }
            catch
            {
            }

            TryCleanupSidecars(dbPath);
        }

        private static void EnsureMetasColumn(SqliteConnection con, string columnName, string columnDefinition)
        {
            var existingColumns = ReadTableColumns(con, null, "metas");
            if (existingColumns.Contains(columnName))
            {
                return;
            }

            using var cmd = con.CreateCommand();
            cmd.CommandText = "ALTER TABLE metas ADD COLUMN " + columnName + " " + columnDefinition + ";";
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The per-database flag is set only after all three columns exist. If one ALTER fails, the
        /// next call tries again and skips those already added.
        /// </summary>
        private static void EnsureExtractionColumnsLocked(SqliteConnection con, string dbPath)
        {
            if (_extractionSchemaEnsured.ContainsKey(dbPath))
            {
                return;
            }

            try
            {
                EnsureMetasColumn(con, "extraction_state", "TEXT NULL");
                EnsureMetasColumn(con, "extraction_updated_utc", "TEXT NULL");
                EnsureMetasColumn(con, "extraction_reason", "TEXT NULL");
                _extractionSchemaEnsured.TryAdd(dbPath, 1);
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: extraction column migration skipped. Db={Db} Err={Err}", dbPath, ex.Message); } catch { }
            }
        }

        private static readonly ConcurrentDictionary<string, byte> _filterSchemaEnsured = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Same rule as the extraction columns: the flag is set only once all six filter columns
        /// exist.
        /// </summary>
        private static void EnsureFilterColumnsLocked(SqliteConnection con, string dbPath)
        {
            if (_filterSchemaEnsured.ContainsKey(dbPath)) return;
            try
            {
                EnsureMetasColumn(con, "filter_decision", "TEXT NULL");
                EnsureMetasColumn(con, "filter_rule_id", "TEXT NULL");
                EnsureMetasColumn(con, "filter_policy_hash", "TEXT NULL");
                EnsureMetasColumn(con, "filter_size_bytes", "INTEGER NULL");
                EnsureMetasColumn(con, "filter_mtime_utc", "TEXT NULL");
                EnsureMetasColumn(con, "filter_decided_utc", "TEXT NULL");
                _filterSchemaEnsured.TryAdd(dbPath, 1);
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: filter column migration skipped. Db={Db} Err={Err}", dbPath, ex.Message); } catch { }
            }
        }

        private static HashSet<string> ReadTableColumns(SqliteConnection con, string schema, string table)
        {
            var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using var cmd = con.CreateCommand();
            cmd.CommandText = string.IsNullOrWhiteSpace(schema)
                ? "PRAGMA table_info(" + table + ");"
                : "PRAGMA " + schema + ".table_info(" + table + ");";

            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // Column 1 of table_info is the column name.
                if (reader.IsDBNull(1))
                {
                    continue;
                }

                columns.Add(reader.GetString(1));
            }

            return columns;
        }

        /// <summary>
        /// Deletes the -wal and -shm files beside the database. Each deletion is tried on its own,
        /// and failures are ignored.
        /// </summary>
        private static void TryCleanupSidecars(string dbPath)
        {
            try
            {
                var wal = dbPath + "-wal";
                if (File.Exists(wal)) File.Delete(wal);
            }
            catch
            {
            }

            try
            {
                var shm = dbPath + "-shm";
                if (File.Exists(shm)) File.Delete(shm);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rows are keyed by the sidecar path, not the body path: "docs/a.txt" is stored under
        /// "docs/_metadata/a.txt.json". Every reader and writer converts the same way, or lookups
        /// miss.
        /// </summary>
        private static bool DbTryGetRemoteMtime(string filePath, out DateTimeOffset value)
        {
            value = default;
            try
            {
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "read remote_mtime_utc")) return false;

                string s = null;
                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = "SELECT remote_mtime_utc FROM metas WHERE path=$p";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);
                    s = cmd.ExecuteScalar() as string;
                }
                // Values are stored as round-trip "o" strings in UTC. An empty or unparsable value
                // counts as a miss.
                if (!string.IsNullOrWhiteSpace(s) && DateTimeOffset.TryParse(s, out var dto))
                {
                    value = dto.ToUniversalTime();
                    try { Log.Debug("Metadata DB: HIT RemoteMtimeUtc. Path={Path} Value={Value}", metaKeyPath, value.UtcDateTime.ToString("o")); } catch { }
                    return true;
                }
                try { Log.Debug("Metadata DB: MISS RemoteMtimeUtc. Path={Path}", metaKeyPath); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Debug(ex, "Metadata DB: read remote_mtime_utc failed. Path={Path}", filePath); } catch { }
            }
            return false;
        }

        private static bool DbTryGetSelfSynced(string metaFilePath, out DateTimeOffset value)
        {
            value = default;
            try
            {
                var dbPath = ResolveDbPath(metaFilePath);
                if (!IsDbUsable(dbPath, "read self_synced_utc")) return false;

                string s = null;
                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = "SELECT self_synced_utc FROM metas WHERE path=$p";
                    cmd.Parameters.AddWithValue("$p", metaFilePath);
                    s = cmd.ExecuteScalar() as string;
                }
                if (!string.IsNullOrWhiteSpace(s) && DateTimeOffset.TryParse(s, out var dto))
                {
                    value = dto.ToUniversalTime();
                    try { Log.Debug("Metadata DB: HIT SelfSyncedUtc. Path={Path} Value={Value}", metaFilePath, value.UtcDateTime.ToString("o")); } catch { }
                    return true;
                }
                try { Log.Debug("Metadata DB: MISS SelfSyncedUtc. Path={Path}", metaFilePath); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Debug(ex, "Metadata DB: read self_synced_utc failed. Path={Path}", metaFilePath); } catch { }
            }
            return false;
        }

        /// <summary>
        /// Overwrites the remote time, created and changed times, local path and hash.
        /// self_synced_utc and the filter and extraction columns of an existing row are left alone.
        /// Null fields are written as NULL, clearing stored values.
        /// </summary>
        private static void DbUpsertRemoteMeta(string filePath, SyncMeta meta)
        {
            try
            {
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "upsert remote metadata")) return;

                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = @"
INSERT INTO metas(path, remote_mtime_utc, created_utc, changed_utc, local_path, content_hash_sha256, updated_utc)
VALUES($p,$rm,$cr,$ch,$lp,$h,$u)
ON CONFLICT(path) DO UPDATE SET
  remote_mtime_utc=excluded.remote_mtime_utc,
  created_utc=excluded.created_utc,
  changed_utc=excluded.changed_utc,
  local_path=excluded.local_path,
  content_hash_sha256=excluded.content_hash_sha256,
  updated_utc=excluded.updated_utc;";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);
                    cmd.Parameters.AddWithValue("$rm", meta.RemoteMtimeUtc.HasValue ? meta.RemoteMtimeUtc.Value.UtcDateTime.ToString("o") : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("$cr", meta.CreatedUtc.HasValue ? meta.CreatedUtc.Value.UtcDateTime.ToString("o") : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("$ch", meta.ChangedUtc.HasValue ? meta.ChangedUtc.Value.UtcDateTime.ToString("o") : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("$lp", (object)meta.LocalPath ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$h", (object)meta.ContentHashSha256 ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$u", DateTimeOffset.UtcNow.UtcDateTime.ToString("o"));
                    cmd.ExecuteNonQuery();
                }
                try { Log.Info("Metadata DB: UPSERT RemoteMtimeUtc. Path={Path} RemoteUtc={Utc}", metaKeyPath, meta.RemoteMtimeUtc.HasValue ? meta.RemoteMtimeUtc.Value.UtcDateTime.ToString("o") : "<null>"); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Debug(ex, "Metadata DB: upsert(remote) failed. Path={Path}", filePath); } catch { }
            }
        }

        /// <summary>
        /// Touches only self_synced_utc, local_path and updated_utc of an existing row.
        /// </summary>
        private static void DbUpsertSelfSynced(string metaFilePath, DateTimeOffset selfSyncedUtc, string localPath)
        {
            try
            {
                var dbPath = ResolveDbPath(metaFilePath);
                if (!IsDbUsable(dbPath, "upsert self_synced")) return;

                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = @"
INSERT INTO metas(path, self_synced_utc, local_path, updated_utc)
VALUES($p,$ss,$lp,$u)
ON CONFLICT(path) DO UPDATE SET
  self_synced_utc=excluded.self_synced_utc,
  local_path=excluded.local_path,
  updated_utc=excluded.updated_utc;";
                    cmd.Parameters.AddWithValue("$p", metaFilePath);
                    cmd.Parameters.AddWithValue("$ss", selfSyncedUtc.UtcDateTime.ToString("o"));
                    cmd.Parameters.AddWithValue("$lp", (object)localPath ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$u", DateTimeOffset.UtcNow.UtcDateTime.ToString("o"));
                    cmd.ExecuteNonQuery();
                }
                try { Log.Info("Metadata DB: UPSERT SelfSyncedUtc. Path={Path} SelfUtc={Utc}", metaFilePath, selfSyncedUtc.UtcDateTime.ToString("o")); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Debug(ex, "Metadata DB: upsert(self) failed. Path={Path}", metaFilePath); } catch { }
            }
        }

        /// <summary>
        /// For a sidecar this returns the self-synced time; for any other file, the remote mtime.
        /// The database is tried first. On a miss the JSON sidecar is read, and a value found there
        /// is written back so the next read hits. dbInfo names the branch taken, for example
        /// "DB_MISS_JSON_WARM_REMOTE".
        /// </summary>
        public static bool TryReadRemoteMtimeUtc(string filePath, out DateTimeOffset value, out string dbInfo)
        {
            value = default;
            dbInfo = "N/A";
            if (string.IsNullOrWhiteSpace(filePath)) return false;
            try
            {
                if (IsMetadataFile(filePath))
                {
                    if (DbTryGetSelfSynced(filePath, out var selfMeta))
                    {
                        value = selfMeta;
                        dbInfo = "DB_HIT_SELF";
                        return true;
                    }

                    var meta = ReadMeta(filePath);
                    if (meta.SelfSyncedUtc.HasValue)
                    {
                        value = meta.SelfSyncedUtc.Value.ToUniversalTime();
                        dbInfo = "DB_MISS_JSON_WARM_SELF";
                        try
                        {
                            string localPath = null;
                            try
                            {
                                // Example: "docs/_metadata/a.txt.json" gives the local path
                                // "docs/a.txt".
                                var metaParent = Path.GetDirectoryName(Path.GetDirectoryName(filePath)) ?? string.Empty;
                                var baseName = Path.GetFileNameWithoutExtension(filePath);
                                localPath = Path.Combine(metaParent, baseName);
                            }
                            catch
                            {
                            }

                            DbUpsertSelfSynced(filePath, value, localPath);
                        }
                        catch
                        {
                        }
                        return true;
                    }

                    dbInfo = "DB_MISS_JSON_MISS_SELF";
                    return false;
                }

                if (DbTryGetRemoteMtime(filePath, out var dbValue))
                {
                    value = dbValue;
                    dbInfo = "DB_HIT_REMOTE";
                    return true;
                }

                var body = GetMetadataPathFor(filePath);
                var meta2Remote = ReadMeta(body);
                var rm = meta2Remote.RemoteMtimeUtc;
                if (rm.HasValue)
                {
                    value = rm.Value.ToUniversalTime();
                    dbInfo = "DB_MISS_JSON_WARM_REMOTE";
                    try
                    {
                        DbUpsertRemoteMeta(filePath, meta2Remote);
                    }
                    catch
                    {
                    }
                    return true;
                }

                dbInfo = "DB_MISS_JSON_MISS_REMOTE";
                return false;
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata: TryRead failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
                return false;
            }
        }

        /// <summary>
        /// True only for a ".json" file whose parent folder is "_metadata"; files under
        /// "_extraction" do not count.
        /// </summary>
        private static bool IsMetadataFile(string filePath)
        {
            try
            {
                var dir = Path.GetDirectoryName(filePath);
                if (string.IsNullOrEmpty(dir)) return false;

                var dirName = Path.GetFileName(dir);
                if (!string.Equals(dirName, MetadataFolderName, StringComparison.OrdinalIgnoreCase))
                    return false;

                return string.Equals(Path.GetExtension(filePath), ".json", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: "docs/a.txt" maps to "docs/_metadata/a.txt.json". The full file name, extension
        /// included, is kept.
        /// </summary>
        private static string GetMetadataPathFor(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath) ?? string.Empty;
            var name = Path.GetFileName(filePath);
            return Path.Combine(Path.Combine(dir, MetadataFolderName), name + ".json");
        }

        /// <summary>
        /// Never returns null. A missing, empty, unreadable or malformed file all yield a new
        /// SyncMeta, so callers cannot tell them from a file without values.
        /// </summary>
        private static SyncMeta ReadMeta(string metaPath)
        {
            try
            {
                if (!File.Exists(metaPath))
                {
                    Log.Debug("Metadata: Read: not found. Path={Path}", metaPath);
                    return new SyncMeta();
                }

                string json;
                // Read and delete sharing let a concurrent writer or deleter proceed while this
                // file is open.
                using (var fs = new FileStream(metaPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var sr = new StreamReader(fs, Encoding.UTF8, detectEncodingFromByteOrderMarks: true, bufferSize: 16384, leaveOpen: false))
                {
                    json = sr.ReadToEnd();
                }
                Log.Debug("Metadata: Read ok. Path={Path} Json={Json}", metaPath, json);
                return string.IsNullOrWhiteSpace(json)
                    ? new SyncMeta()
                    : (JsonSerializer.Deserialize<SyncMeta>(json, JsonOptions) ?? new SyncMeta());
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata: Read failed. Path={Path} Err={Err}", metaPath, ex.Message); } catch { }
                return new SyncMeta();
            }
        }

        /// <summary>
        /// Makes up to 8 attempts on IO or access errors, sleeping 100, 200, 300, 400, 500, 500 and
        /// 500 ms between them, 2.5 s in total. The last failure and any other exception are logged
        /// and swallowed.
        /// </summary>
        private static void WriteMeta(string metaPath, SyncMeta meta)
        {
            try
            {
                try { Directory.CreateDirectory(Path.GetDirectoryName(metaPath)!); }
                catch (Exception ex) { try { Log.Error(ex, "Metadata: Ensure directory failed. Path={Path} Err={Err}", metaPath, ex.Message); } catch { } }

                const int maxAttempts = 8;

                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    try
                    {
                        var json = JsonSerializer.Serialize(meta, JsonOptions);
                        // last-write-wins: truncate, write, flush
                        using (var fs = new FileStream(metaPath, FileMode.Create, FileAccess.Write, FileShare.Read | FileShare.Delete))
                        using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                        {
                            sw.Write(json);
                            sw.Flush();
                            // Flush(true) pushes the data to disk, not just into the OS cache.
                            fs.Flush(true);
                        }
                        if (attempt > 1) { try { Log.Info("Metadata: Write succeeded after retry. Path={Path} Attempts={Attempts}", metaPath, attempt); } catch { } }
                        else { try { Log.Info("Metadata: Write ok. Path={Path}", metaPath); } catch { } }
                        return;
                    }
                    catch (IOException ex) when (attempt < maxAttempts)
                    {
                        try { Log.Warn(ex, "Metadata: Write retry due to IO error. Path={Path} Attempt={Attempt} Err={Err}", metaPath, attempt, ex.Message); } catch { }
                        System.Threading.Thread.Sleep(Math.Min(500, 100 * attempt));
                    }
                    catch (UnauthorizedAccessException ex) when (attempt < maxAttempts)
                    {
                        try { Log.Warn(ex, "Metadata: Write retry due to Unauthorized. Path={Path} Attempt={Attempt} Err={Err}", metaPath, attempt, ex.Message); } catch { }
                        System.Threading.Thread.Sleep(Math.Min(500, 100 * attempt));
                    }
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "Metadata: Write failed. Path={Path} Err={Err}", metaPath, ex.Message); } catch { }
            }
        }

        /// <summary>
        /// Records a sync time for one file. The lock is per sidecar path, so two writers for the
        /// same file cannot interleave the read-modify-write of its JSON.
        /// </summary>
        public static void WriteRemoteMtimeUtc(string filePath, DateTimeOffset remoteTimeUtc)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            try
            {
                lock (GetLock(IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath)))

                {
                    var nd = remoteTimeUtc.ToUniversalTime();

                    if (IsMetadataFile(filePath))
                    {
                        // Self-synced
                        var meta = ReadMeta(filePath);
                        try
                        {
                            var metaParent = Path.GetDirectoryName(Path.GetDirectoryName(filePath)) ?? string.Empty; // .../<base>/_metadata/<name>.json -> .../<base>
                            var baseName = Path.GetFileNameWithoutExtension(filePath);
                            meta.LocalPath = Path.Combine(metaParent, baseName);
                        }
                        catch
                        {
                        }
                        meta.SelfSyncedUtc = nd;
                        try { Log.Debug("Metadata: Update SelfSyncedUtc. Meta={Meta}", filePath); } catch { }
                        WriteMeta(filePath, meta);
                        // The sidecar's last-write time is set after WriteMeta, which would
                        // otherwise leave it at the current time. It then mirrors the recorded
                        // sync time.
                        try { File.SetLastWriteTimeUtc(filePath, DateTime.SpecifyKind(nd.UtcDateTime, DateTimeKind.Utc)); } catch { }
                        try { DbUpsertSelfSynced(filePath, meta.SelfSyncedUtc!.Value, meta.LocalPath); } catch { }
                    }
                    else
                    {
                        // Remote-synced -> body file, write _metadata/<name>.json
                        var metaKeyPath = ResolveDbPath(filePath);
                        // ResolveDbPath returns the database file path. writeDirectDb is true only
                        // when the file being recorded is that database itself.
                        var writeDirectDb = false;
                        try
                        {
                            writeDirectDb = string.Equals(
                                Path.GetFullPath(filePath),
                                Path.GetFullPath(metaKeyPath),
                                StringComparison.OrdinalIgnoreCase);
                        }
                        catch
                        {
                        }

                        var metaPath = GetMetadataPathFor(filePath);
                        var meta = ReadMeta(metaPath);
                        try { meta.LocalPath = filePath; } catch { }
                        meta.RemoteMtimeUtc = nd;
                        try
                        {
                            var fi = new FileInfo(filePath);
                            if (fi.Exists)
                            {
                                meta.CreatedUtc = new DateTimeOffset(DateTime.SpecifyKind(fi.CreationTimeUtc, DateTimeKind.Utc));
                                meta.ChangedUtc = new DateTimeOffset(DateTime.SpecifyKind(fi.LastWriteTimeUtc, DateTimeKind.Utc));
                                // For the database file itself, both the hash and the database
                                // upsert are skipped. Hashing it would open the file while the
                                // shared connection holds it.
                                if (!writeDirectDb)
                                {
                                    using var sha = SHA256.Create();
                                    using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 64 * 1024);
                                    var hash = sha.ComputeHash(fs);
                                    // Uppercase hex, 64 characters for SHA-256.
                                    meta.ContentHashSha256 = Convert.ToHexString(hash);
                                }
                                else
                                {
                                    try { Log.Debug("Metadata: Hash skipped for DB file to avoid lock. File={File}", filePath); } catch { }
                                }
                            }
                        }
                        catch (Exception exFi)
                        {
                            try { Log.Warn(exFi, "Metadata: Failed to enrich with timestamps/hash. File={File} Err={Err}", filePath, exFi.Message); } catch { }
                        }
                        try { Log.Debug("Metadata: Update RemoteMtimeUtc. File={File} Meta={Meta}", filePath, metaPath); } catch { }
                        WriteMeta(metaPath, meta);
                        // Runs after WriteMeta for the same reason: the sidecar's last-write time
                        // carries the remote time.
                        try { File.SetLastWriteTimeUtc(metaPath, DateTime.SpecifyKind(nd.UtcDateTime, DateTimeKind.Utc)); } catch { }
                        if (!writeDirectDb)
                        {
                            try { DbUpsertRemoteMeta(filePath, meta); } catch { }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "Metadata: WriteRemoteMtimeUtc failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
            }
        }

        public static string GetExtractionPath(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath) ?? string.Empty;
            var name = Path.GetFileName(filePath);
            return Path.Combine(Path.Combine(dir, ExtractionFolderName), name + ".json");
        }

        public static string WriteExtractionMetadata(string filePath, string json)
        {
            // Guardrails:
            //  - Hidden metadata/extraction helper files are not body files: skip them so we never write
            //    extraction helper-JSON for helper files.
            //  - Empty/whitespace JSON is never a valid metadata document: skip it all the same.
            // Returns the path of the written extraction file, or null when nothing was written.
            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(json)) return null;
            if (IsHelperJsonPath(filePath)) return null;

            // Reject payloads that are not valid JSON before anything is written.
            try
            {
                // The payload is parsed before the file is opened. FileMode.Create would truncate
                // an existing extraction document even if the new payload were then rejected.
                using var _ = System.Text.Json.JsonDocument.Parse(json);
            }
            catch (System.Text.Json.JsonException jex)
            {
                try { Log.Warn(jex, "Metadata: Extraction payload is not valid JSON, nothing written. File={File} Err={Err}", filePath, jex.Message); } catch { }
                return null;
            }

            try
            {
                var extractionPath = GetExtractionPath(filePath);
                Directory.CreateDirectory(Path.GetDirectoryName(extractionPath)!);
                using (var fs = new FileStream(extractionPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                {
                    sw.Write(json);
                    sw.Flush();
                    fs.Flush(true);
                }
                try { Log.Debug("Metadata: Extraction document written. File={File} Extraction={Extraction}", filePath, extractionPath); } catch { }
                return extractionPath;
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "Metadata: WriteExtractionMetadata failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
                return null;
            }
        }

        private static bool IsHelperJsonPath(string filePath)
        {
            // True if filePath is the helper JSON of a file ("_metadata/<name>.json" or
            // "_extraction/<name>.json"), which must not be treated as body file when writing extraction.
            try
            {
                if (!string.Equals(Path.GetExtension(filePath), ".json", StringComparison.OrdinalIgnoreCase)) return false;
                var parent = Path.GetDirectoryName(filePath) ?? string.Empty;
                var parentName = Path.GetFileName(parent);
                return string.Equals(parentName, MetadataFolderName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(parentName, ExtractionFolderName, StringComparison.OrdinalIgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns true only when a stored decision exists for the same policy hash, file size and
        /// mtime. Any difference makes the cached decision stale, and false is returned. shouldSkip
        /// is true only for a stored "SKIP".
        /// </summary>
        public static bool TryReadFilterDecision(
            string filePath,
            long sizeBytes,
            DateTime mtimeUtc,
            string policyHash,
            out bool shouldSkip,
            out string ruleId)
        {
            shouldSkip = false;
            ruleId = null;

            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(policyHash))
                return false;

            try
            {
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "read filter decision"))
                    return false;

                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    // The filter columns are added before the SELECT, for database files created
                    // without them.
                    EnsureFilterColumnsLocked(con, dbPath);

                    using var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT filter_decision, filter_rule_id, filter_policy_hash, filter_size_bytes, filter_mtime_utc FROM metas WHERE path=$p";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);

                    using var reader = cmd.ExecuteReader();
                    if (!reader.Read()) return false;

                    var decision = reader.IsDBNull(0) ? null : reader.GetString(0);
                    var storedRule = reader.IsDBNull(1) ? null : reader.GetString(1);
                    var storedHash = reader.IsDBNull(2) ? null : reader.GetString(2);
                    long? storedSize = reader.IsDBNull(3) ? null : reader.GetInt64(3);
                    var storedMtime = reader.IsDBNull(4) ? null : reader.GetString(4);

                    if (decision is null) return false;
                    if (!string.Equals(storedHash, policyHash, StringComparison.Ordinal)) return false;
                    if (storedSize != sizeBytes) return false;
                    // The mtime is compared as text, so reader and writer must both format it
                    // through FormatTimestamp.
                    if (!string.Equals(storedMtime, FormatTimestamp(mtimeUtc), StringComparison.Ordinal)) return false;

                    shouldSkip = string.Equals(decision, FilterSkipDecision, StringComparison.Ordinal);
                    ruleId = storedRule;
                    return true;
                }
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: read filter decision failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
                return false;
            }
        }

        public static void WriteFilterDecision(
            string filePath,
            long sizeBytes,
            DateTime mtimeUtc,
            string policyHash,
            bool shouldSkip,
            string ruleId,
            DateTimeOffset decidedUtc)
        {
            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(policyHash))
                return;

            try
            {
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "write filter decision"))
                    return;

                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    EnsureFilterColumnsLocked(con, dbPath);
                    DbUpsertFilterDecision(con, metaKeyPath, filePath, sizeBytes, mtimeUtc, policyHash, shouldSkip, ruleId, decidedUtc);
                }
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: write filter decision failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
            }
        }

        /// <summary>
        /// The caller holds the database lock and has ensured the filter columns. local_path is set
        /// to the body path, and updated_utc takes decidedUtc rather than the current time.
        /// </summary>
        private static void DbUpsertFilterDecision(
            SqliteConnection con,
            string metaKeyPath,
            string filePath,
            long sizeBytes,
            DateTime mtimeUtc,
            string policyHash,
            bool shouldSkip,
            string ruleId,
            DateTimeOffset decidedUtc)
        {
            using var cmd = con.CreateCommand();
            cmd.CommandText = @"
INSERT INTO metas(path, local_path, filter_decision, filter_rule_id, filter_policy_hash, filter_size_bytes, filter_mtime_utc, filter_decided_utc, updated_utc)
VALUES($p,$lp,$d,$r,$h,$s,$m,$t,$u)
ON CONFLICT(path) DO UPDATE SET
  local_path=excluded.local_path,
  filter_decision=excluded.filter_decision,
  filter_rule_id=excluded.filter_rule_id,
  filter_policy_hash=excluded.filter_policy_hash,
  filter_size_bytes=excluded.filter_size_bytes,
  filter_mtime_utc=excluded.filter_mtime_utc,
  filter_decided_utc=excluded.filter_decided_utc,
  updated_utc=excluded.updated_utc;";
            cmd.Parameters.AddWithValue("$p", metaKeyPath);
            cmd.Parameters.AddWithValue("$lp", filePath);
            cmd.Parameters.AddWithValue("$d", shouldSkip ? FilterSkipDecision : FilterSyncDecision);
            cmd.Parameters.AddWithValue("$r", (object)ruleId ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$h", policyHash);
            cmd.Parameters.AddWithValue("$s", sizeBytes);
            cmd.Parameters.AddWithValue("$m", FormatTimestamp(mtimeUtc));
            cmd.Parameters.AddWithValue("$t", FormatTimestamp(decidedUtc.UtcDateTime));
            cmd.Parameters.AddWithValue("$u", FormatTimestamp(decidedUtc.UtcDateTime));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears only the filter columns of matching rows and keeps the rows themselves. Returns
        /// the number of rows cleared. Returns 0 on blank input, an unusable database or an error.
        /// </summary>
        public static int PurgeMissingFilterDecisions(string rootDir)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(rootDir)) return 0;
                var dbPath = ResolveDbPath(rootDir);
                if (!IsDbUsable(dbPath, "purge filter decisions")) return 0;

                var missingPaths = new List<string>();
                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    EnsureFilterColumnsLocked(con, dbPath);

                    using var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT path FROM metas WHERE filter_decided_utc IS NOT NULL AND local_path IS NOT NULL";

                    using var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        var path = reader.GetString(0);
                        if (!File.Exists(path)) missingPaths.Add(path);
                    }
                }

                if (missingPaths.Count == 0) return 0;

                // Scan and update take the lock separately, and each row is updated with its own
                // statement.
                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    foreach (var path in missingPaths)
                    {
                        using var cmd = con.CreateCommand();
                        cmd.CommandText = @"UPDATE metas SET filter_decision=NULL, filter_rule_id=NULL, filter_policy_hash=NULL, filter_size_bytes=NULL, filter_mtime_utc=NULL, filter_decided_utc=NULL WHERE path=$p";
                        cmd.Parameters.AddWithValue("$p", path);
                        cmd.ExecuteNonQuery();
                    }
                }

                return missingPaths.Count;
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: purge filter decisions failed. Root={Root} Err={Err}", rootDir, ex.Message); } catch { }
                return 0;
            }
        }

        /// <summary>
        /// ToUniversalTime treats Local and Unspecified values as local time and converts them; a
        /// Utc value is kept. The output has the shape yyyy-MM-ddTHH:mm:ss.fffffffZ.
        /// </summary>
        private static string FormatTimestamp(DateTime value)
        {
            return value.ToUniversalTime().ToString("O", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void RecordExtractionUploadSucceeded(string filePath, DateTimeOffset updatedUtc)
        {
            DbUpsertExtractionState(filePath, ExtractionStateUploaded, updatedUtc, reason: null);
        }

        public static void RecordExtractionUploadFailed(string filePath, string reason, DateTimeOffset updatedUtc)
        {
            DbUpsertExtractionState(filePath, ExtractionStateFailed, updatedUtc, reason: reason);
        }

        /// <summary>
        /// Returns true whenever a row exists, even with empty extraction columns; the outcome
        /// fields are null in that case.
        /// </summary>
        public static bool TryReadExtractionState(string filePath, out ExtractionUploadOutcome outcome)
        {
            outcome = new ExtractionUploadOutcome(null, null, null);
            if (string.IsNullOrWhiteSpace(filePath)) return false;

            try
            {
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "read extraction state")) return false;

                string state = null;
                string updatedUtc = null;
                string reason = null;
                var found = false;
                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    EnsureExtractionColumnsLocked(con, dbPath);

                    using var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT extraction_state, extraction_updated_utc, extraction_reason FROM metas WHERE path=$p";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);
                    using var reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        found = true;
                        state = reader.IsDBNull(0) ? null : reader.GetString(0);
                        updatedUtc = reader.IsDBNull(1) ? null : reader.GetString(1);
                        reason = reader.IsDBNull(2) ? null : reader.GetString(2);
                    }
                }
                if (!found) return false;

                DateTimeOffset? stamp = null;
                if (!string.IsNullOrWhiteSpace(updatedUtc) && DateTimeOffset.TryParse(updatedUtc, out var dto))
                    stamp = dto.ToUniversalTime();

                outcome = new ExtractionUploadOutcome(state, stamp, reason);
                return true;
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: read extraction state failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
                return false;
            }
        }

        /// <summary>
        /// Returns body paths of rows in the "failed" state, ordered by key path. Keys that do not
        /// map back to a body file are left out. The list is empty on any failure.
        /// </summary>
        public static IReadOnlyList<string> LoadPendingExtractionFiles(string rootDir)
        {
            var files = new List<string>();
            try
            {
                if (string.IsNullOrWhiteSpace(rootDir)) return files;
                var dbPath = ResolveDbPath(rootDir);
                if (!IsDbUsable(dbPath, "load pending extraction uploads")) return files;

                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    EnsureExtractionColumnsLocked(con, dbPath);

                    using var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT path FROM metas WHERE extraction_state=$st ORDER BY path";
                    cmd.Parameters.AddWithValue("$st", ExtractionStateFailed);
                    using var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(0)) continue;
                        var bodyPath = TryGetBodyPathFromMetadataKey(reader.GetString(0));
                        if (!string.IsNullOrWhiteSpace(bodyPath)) files.Add(bodyPath);
                    }
                }
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: load pending extraction uploads failed. Root={Root} Err={Err}", rootDir, ex.Message); } catch { }
            }
            return files;
        }

        private static string TryGetBodyPathFromMetadataKey(string metaKeyPath)
        {
            // A metadata key path looks like .../_metadata/<base>.json; map it back to its body file.
            try
            {
                if (string.IsNullOrWhiteSpace(metaKeyPath)) return null;
                if (!string.Equals(Path.GetExtension(metaKeyPath), ".json", StringComparison.OrdinalIgnoreCase)) return null;
                var dir = Path.GetDirectoryName(metaKeyPath);
                if (string.IsNullOrEmpty(dir)) return null;
                if (!string.Equals(Path.GetFileName(dir), MetadataFolderName, StringComparison.OrdinalIgnoreCase)) return null;
                var body = Path.GetDirectoryName(dir);
                if (string.IsNullOrEmpty(body)) return null;
                var baseName = Path.GetFileNameWithoutExtension(metaKeyPath);
                if (string.IsNullOrEmpty(baseName)) return null;
                // Example: "docs/_metadata/a.txt.json" maps back to "docs/a.txt". Anything not
                // shaped like a sidecar key gives null.
                return Path.Combine(body, baseName);
            }
            catch { return null; }
        }

        /// <summary>
        /// extraction_updated_utc stores the caller's time, while updated_utc stores the current
        /// time.
        /// </summary>
        private static void DbUpsertExtractionState(string filePath, string state, DateTimeOffset updatedUtc, string reason)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath)) return;
                var metaKeyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "upsert extraction state")) return;

                lock (GetDbLock(dbPath))
                {
                    var con = GetOrOpenConnection(dbPath);
                    EnsureExtractionColumnsLocked(con, dbPath);

                    using var cmd = con.CreateCommand();
                    cmd.CommandText = @"
INSERT INTO metas(path, extraction_state, extraction_updated_utc, extraction_reason, updated_utc)
VALUES($p,$st,$ts,$rs,$u)
ON CONFLICT(path) DO UPDATE SET
  extraction_state=excluded.extraction_state,
  extraction_updated_utc=excluded.extraction_updated_utc,
  extraction_reason=excluded.extraction_reason,
  updated_utc=excluded.updated_utc;";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);
                    cmd.Parameters.AddWithValue("$st", state);
                    cmd.Parameters.AddWithValue("$ts", updatedUtc.ToUniversalTime().UtcDateTime.ToString("o"));
                    cmd.Parameters.AddWithValue("$rs", (object)reason ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$u", DateTimeOffset.UtcNow.UtcDateTime.ToString("o"));
                    cmd.ExecuteNonQuery();
                }
                try { Log.Info("Metadata DB: UPSERT extraction state. Path={Path} State={State} Reason={Reason}", metaKeyPath, state, reason ?? "<none>"); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: upsert extraction state failed. File={File} Err={Err}", filePath, ex.Message); } catch { }
            }
        }

        public static bool TryReadRemoteMtimeUtc(string filePath, out DateTimeOffset value)
        {
            return TryReadRemoteMtimeUtc(filePath, out value, out _);
        }

        // === DB HELPER ===
        public static bool ExistsInDb(string filePath)
        {
            try
            {
                // False covers both "no row" and "database unusable or failed", so it cannot prove
                // absence.
                var keyPath = IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);
                return DbHasRow(keyPath);
            }
            catch { return false; }
        }

        // === DB HELPER ===
        private static bool DbHasRow(string metaKeyPath)
        {
            try
            {
                var dbPath = ResolveDbPath(metaKeyPath);
                if (!IsDbUsable(dbPath, "exists-in-db")) return false;

                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = "SELECT 1 FROM metas WHERE path=$p LIMIT 1";
                    cmd.Parameters.AddWithValue("$p", metaKeyPath);
                    var o = cmd.ExecuteScalar();
                    return o != null && o != DBNull.Value;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// A sidecar path comes back unchanged; any other path maps to its sidecar, the same
        /// mapping used for database keys.
        /// </summary>
        public static string GetSidecarPath(string filePath) =>
            IsMetadataFile(filePath) ? filePath : GetMetadataPathFor(filePath);

        /// <summary>
        /// Loads every row of the root's database, keyed case-insensitively to match the NOCASE
        /// column. Rows with a blank path are left out, and an unparsable timestamp becomes null.
        /// Any failure or an unusable database gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, BaselineRow> LoadBaselinesForRoot(string rootDir)
        {
            var result = new Dictionary<string, BaselineRow>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (string.IsNullOrWhiteSpace(rootDir)) return result;
                var dbPath = ResolveDbPath(rootDir);
                if (!IsDbUsable(dbPath, "load baselines")) return result;

                lock (GetDbLock(dbPath))
                {
                    using var cmd = GetOrOpenConnection(dbPath).CreateCommand();
                    cmd.CommandText = "SELECT path, remote_mtime_utc, self_synced_utc FROM metas";
                    using var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            var path = reader.IsDBNull(0) ? null : reader.GetString(0);
                            if (string.IsNullOrWhiteSpace(path)) continue;

                            DateTimeOffset? rm = null;
                            DateTimeOffset? ss = null;

                            if (!reader.IsDBNull(1))
                            {
                                var s = reader.GetString(1);
                                if (!string.IsNullOrWhiteSpace(s) && DateTimeOffset.TryParse(s, out var dto))
                                    rm = dto.ToUniversalTime();
                            }

                            if (!reader.IsDBNull(2))
                            {
                                var s = reader.GetString(2);
                                if (!string.IsNullOrWhiteSpace(s) && DateTimeOffset.TryParse(s, out var dto))
                                    ss = dto.ToUniversalTime();
                            }

                            result[path] = new BaselineRow(path, rm, ss);
                        }
                        catch
                        {
                            // tolerate single bad rows
                        }
                    }
                }

                try { Log.Debug("Metadata DB: Preload baselines ok. Root={Root} Count={Count}", rootDir, result.Count); } catch { }
            }
            catch (Exception ex)
            {
                try { Log.Warn(ex, "Metadata DB: Preload baselines failed. Root={Root} Err={Err}", rootDir, ex.Message); } catch { }
            }

            return result;
        }

    }
}
