/*
 * Converts watcher and disk paths into root-relative POSIX paths and decides which files and
 * directories a sync pass handles. SyncPathFilter compiles include and exclude globs once in its
 * constructor and keeps profile regex strings, date bounds and a size cap alongside them.
 * MatchesFile checks a file in a fixed order, so earlier rules win: hard-excluded SQLite side
 * files and root-id files, the metadata database, helper paths, glob excludes, includes, profile
 * regexes, created date and size. ShouldSkipDirectory is a separate pruning test for directories
 * met during a scan. The small records and classes at the end hold per-file candidates, upload
 * decisions and the retry and deferral state of mirror scans and watcher uploads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Data.Sqlite;

namespace MinIOS3
{
    public partial class MinioService
    {
        /// <summary>
        /// Maps a watcher/disk absolute path to a POSIX path relative to <paramref name="root"/>, or null when it cannot be computed.
        /// </summary>
        internal static string? GetRelativePosixPathOrNull(string root, string fullPath)
        {
            // Path.GetRelativePath throws on a null or empty argument, and any such exception
            // becomes null here. A path outside the root is not rejected: it comes back with
            // leading "..". Example: root "C:\sync" and "C:\sync\a\b.txt" give "a/b.txt".
            try
            {
                return Path.GetRelativePath(root, fullPath).Replace('\\', '/');
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Removes the first case-insensitive match of a relative path (POSIX) from an ordered array; returns a new array or the same instance if nothing was removed.
        /// </summary>
        internal static string[] RemoveRelativePathFromArray(string[] currentPaths, string relativePath)
        {
            // An empty input returns the same instance, so callers can compare by reference to see
            // whether anything changed.
            if (currentPaths.Length == 0)
            {
                return currentPaths;
            }

            // Only the first case-insensitive match is removed, so for ["a","A"] removing "a"
            // leaves ["A"].
            var index = -1;
            for (var i = 0; i < currentPaths.Length; i++)
            {
                if (string.Equals(currentPaths[i], relativePath, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                return currentPaths;
            }

            // A lone matching entry yields the shared empty array instead of a new zero-length
            // one.
            if (currentPaths.Length == 1)
            {
                return Array.Empty<string>();
            }

            // The result is built from two copies, the entries before the match and the entries
            // after it, shifted left by one. Example: ["a","b","c"] minus "B" finds index 1,
            // copies "a" to slot 0, then copies 3-1-1=1 entry ("c") from slot 2 to slot 1, giving
            // ["a","c"].
            var next = new string[currentPaths.Length - 1];
            if (index > 0)
            {
                Array.Copy(currentPaths, 0, next, 0, index);
            }

            if (index < currentPaths.Length - 1)
            {
                Array.Copy(currentPaths, index + 1, next, index, currentPaths.Length - index - 1);
            }

            return next;
        }

        /// <summary>
        /// When this returns false, the relative path could not be computed and isHelper is set to
        /// false, which is not a real answer.
        /// </summary>
        internal static bool TryGetHelperPathFlag(string rootDir, string fullPath, out bool isHelper)
        {
            try
            {
                var rel = Path.GetRelativePath(rootDir, fullPath).Replace('\\', '/');
                isHelper = IsForegroundHelperOrInternalPath(rel);
                return true;
            }
            catch
            {
                isHelper = false;
                return false;
            }
        }

        private readonly record struct SyncBaselineInfo(bool HasAttr, DateTimeOffset AttrTime, string DbInfo);

        private readonly record struct SyncUploadDecision(bool ShouldUpload, bool RemoteExists, bool HeadFailed);

        /// <summary>
        /// Holds one local file as its absolute path, its root-relative path and its FileInfo.
        /// </summary>
        private readonly record struct LocalCandidateFile(string Full, string Rel, FileInfo Info);

        private sealed class SyncPathFilter
        {
            private const string SyntheticFileNameForDirectoryExcludeProbe = "__sync_dir_probe__";
            private readonly Regex[] _includeRegexes;
            private readonly Regex[] _excludeRegexes;
            private readonly Regex[] _directoryPruneExcludeRegexes;
            private readonly Regex[] _rootIncludeDirectoryRegexes;
            private readonly bool _hasIncludes;

            public SyncPathFilter(
                string[]? includes,
                string[]? excludes,
                string? folderRegexMask,
                string? folderRegexExclude,
                string? fileRegexMask,
                string? fileRegexExclude,
                DateTimeOffset? dateCreatedMin,
                DateTimeOffset? dateCreatedMax,
                long? maxFileSizeBytes)
            {
                _includeRegexes = BuildGlobRegexes(includes);
                _excludeRegexes = BuildGlobRegexes(excludes);
                _directoryPruneExcludeRegexes = BuildGlobRegexes(excludes?.Where(IsDirectoryPrunePatternCandidate));
                _rootIncludeDirectoryRegexes = BuildRootIncludeDirectoryRegexes(includes);
                // With no non-blank include patterns, the include step is skipped and every path
                // passes it.
                _hasIncludes = _includeRegexes.Length > 0;
                _folderRegexMask = folderRegexMask;
                _folderRegexExclude = folderRegexExclude;
                _fileRegexMask = fileRegexMask;
                _fileRegexExclude = fileRegexExclude;
                _dateCreatedMin = dateCreatedMin;
                _dateCreatedMax = dateCreatedMax;
                _maxFileSizeBytes = maxFileSizeBytes;
            }

            private readonly string? _folderRegexMask;
            private readonly string? _folderRegexExclude;
            private readonly string? _fileRegexMask;
            private readonly string? _fileRegexExclude;
            private readonly DateTimeOffset? _dateCreatedMin;
            private readonly DateTimeOffset? _dateCreatedMax;
            private readonly long? _maxFileSizeBytes;

            public bool MatchesFile(
                string relativePath,
                DateTimeOffset? dateCreatedUtc = null,
                DateTimeOffset? dateModifiedUtc = null,
                long? fileSizeBytes = null)
            {
                var normalized = NormalizePath(relativePath);
                if (IsHardExcludedFile(normalized))
                {
                    return false;
                }

                // The database file passes before any exclude, include, profile, date or size
                // rule, while its -wal, -shm and -journal siblings were already rejected above.
                // The leading slash is required, so a bare "syncMetadata.db" at the root falls
                // through to the normal rules.
                if (normalized.EndsWith("/syncMetadata.db", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (IsFilterExemptHelperPath(normalized))
                {
                    return true;
                }

                // Excludes are checked before includes, so a path matching both is rejected.
                if (_excludeRegexes.Any(r => r.IsMatch(normalized)))
                {
                    return false;
                }

                if (_hasIncludes && !_includeRegexes.Any(r => r.IsMatch(normalized)))
                {
                    return false;
                }

                if (!ProfileRegexMatch(normalized, _folderRegexMask, _folderRegexExclude, _fileRegexMask, _fileRegexExclude))
                {
                    return false;
                }

                if (!MatchDateRange(_dateCreatedMin, _dateCreatedMax, dateCreatedUtc))
                {
                    return false;
                }

                // The modified time stands in for the created time only when no created time is
                // known (as for a bucket object); a null time passes the range check.
                if (dateCreatedUtc is null && !MatchDateRange(_dateCreatedMin, _dateCreatedMax, dateModifiedUtc))
                {
                    return false;
                }

                return MatchMaxFileSize(_maxFileSizeBytes, fileSizeBytes);
            }

            public bool ShouldSkipDirectory(string relativeDirectoryPath)
            {
                // Slashes are trimmed so "/a/" and "a" are treated the same. The root itself (an
                // empty path) is never skipped.
                var normalized = NormalizePath(relativeDirectoryPath).Trim('/');
                if (normalized.Length == 0)
                {
                    return false;
                }

                // Never skip reserved helper dirs.
                if (IsNeverPruneHelperDirectory(normalized))
                {
                    return false;
                }

                // Prune root-level directories not named by an explicit include "TopSegment/..." pattern.
                if (_rootIncludeDirectoryRegexes.Length > 0 &&
                    normalized.IndexOf('/', StringComparison.Ordinal) < 0 &&
                    !_rootIncludeDirectoryRegexes.Any(r => r.IsMatch(normalized)))
                {
                    return true;
                }

                if (_directoryPruneExcludeRegexes.Length == 0)
                {
                    return false;
                }

                var probePath = normalized + "/" + SyntheticFileNameForDirectoryExcludeProbe;
                return _directoryPruneExcludeRegexes.Any(r => r.IsMatch(probePath));
            }

            private static bool IsNeverPruneHelperDirectory(string normalizedDirectoryPath)
            {
                // Padding with slashes lets a helper name match as a whole segment at any depth,
                // first or last. Example: "a/_metadata" becomes "/a/_metadata/", which matches,
                // while "a/_metadata2" does not.
                var padded = "/" + normalizedDirectoryPath + "/";
                return padded.IndexOf("/_metadata/", StringComparison.OrdinalIgnoreCase) >= 0 ||
                       padded.IndexOf("/_thumbnails/", StringComparison.OrdinalIgnoreCase) >= 0 ||
                       padded.IndexOf("/_thumbnail/", StringComparison.OrdinalIgnoreCase) >= 0 ||
                       padded.IndexOf("/_extraction/", StringComparison.OrdinalIgnoreCase) >= 0;
            }

            private static bool IsHardExcludedFile(string normalizedPath)
            {
                // The root-id file is matched both bare at the root and nested. The SQLite side
                // files match only below some folder.
                return normalizedPath.EndsWith("/syncMetadata.db-wal", StringComparison.OrdinalIgnoreCase) ||
                       normalizedPath.EndsWith("/syncMetadata.db-shm", StringComparison.OrdinalIgnoreCase) ||
                       normalizedPath.EndsWith("/syncMetadata.db-journal", StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(normalizedPath, ".torterex-root-id", StringComparison.OrdinalIgnoreCase) ||
                       normalizedPath.EndsWith("/.torterex-root-id", StringComparison.OrdinalIgnoreCase);
            }

            private static string NormalizePath(string path)
            {
                return path.Replace('\\', '/');
            }

            private static bool IsDirectoryPrunePatternCandidate(string pattern)
            {
                var trimmed = NormalizePath(pattern).Trim();
                if (trimmed.Length == 0)
                {
                    return false;
                }

                return trimmed.Contains("/*", StringComparison.Ordinal);
            }

            private static Regex[] BuildRootIncludeDirectoryRegexes(IEnumerable<string>? includes)
            {
                if (includes == null ||
                    includes.Any(p => !string.IsNullOrWhiteSpace(p) && TryExtractRootIncludeDirectorySegment(p) == null))
                {
                    return Array.Empty<Regex>();
                }

                return includes
                    .Select(TryExtractRootIncludeDirectorySegment)
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(segment =>
                        new Regex(
                            "^" + Regex.Escape(segment!).Replace("\\?", ".") + "$",
                            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant))
                    .ToArray();
            }

            /// <summary>
            /// Second-stage prune safety: only direct children of the sync root may be skipped, and only when their
            /// name matches an explicit include "TopSegment/**" pattern (empty include list cannot prune).
            /// </summary>
            private static string? TryExtractRootIncludeDirectorySegment(string includePattern)
            {
                if (string.IsNullOrWhiteSpace(includePattern))
                {
                    return null;
                }

                var n = NormalizePath(includePattern).Trim().TrimStart('/');
                if (n.Length == 0)
                {
                    return null;
                }

                var slash = n.IndexOf('/');
                // A pattern with no slash, such as "readme.txt", names no directory and yields
                // null.
                if (slash <= 0)
                {
                    return null;
                }

                var segment = n[..slash].Trim();
                if (segment.Length == 0)
                {
                    return null;
                }

                // Reject wildcard root segments (prune must stay explicit).
                if (segment.Contains('*', StringComparison.Ordinal))
                {
                    return null;
                }

                return segment;
            }

            private static Regex[] BuildGlobRegexes(IEnumerable<string>? patterns)
            {
                if (patterns == null)
                    return Array.Empty<Regex>();

                return patterns
                    .Where(p => !string.IsNullOrWhiteSpace(p))
                    .Select(BuildGlobRegex)
                    .ToArray();
            }

            private static Regex BuildGlobRegex(string glob)
            {
                var normalized = NormalizePath(glob.Trim());
                // Treat single "*" as "match any depth path segments" for simple config usage.
                var escaped = Regex.Escape(normalized).Replace("\\*", ".*").Replace("\\?", ".");
                return new Regex("^" + escaped + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            }
        }

        private readonly record struct MirrorScanDeferredRuntimeState(int AttemptCount, DateTime NextAttemptUtc);

        /// <summary>
        /// Stores the next attempt time as ticks, unlike the DateTime held in
        /// MirrorScanDeferredRuntimeState.
        /// </summary>
        private sealed class MirrorScanDeferredState
        {
            public string Path { get; set; } = string.Empty;
            public int AttemptCount { get; set; }
            public long NextAttemptUtcTicks { get; set; }
        }

        /// <summary>
        /// RetryAttempts uses case-insensitive keys, so directory paths that differ only in letter
        /// case share one counter.
        /// </summary>
        private sealed class MirrorScanStateSnapshot
        {
            public string RootPath { get; set; } = string.Empty;
            public long LastUpdatedUtcTicks { get; set; }
            public int PressureScore { get; set; }
            public List<string> PendingDirectories { get; set; } = [];
            public List<MirrorScanDeferredState> DeferredDirectories { get; set; } = [];
            public Dictionary<string, int> RetryAttempts { get; set; } =
                new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly record struct WatcherUploadResult(WatcherUploadOutcome Outcome, string Key);

        private sealed partial record WatcherPendingState
        {
            /// <summary>
            /// Because the parameter names match the property names, this. is needed to assign the
            /// properties instead of the parameters.
            /// </summary>
            public WatcherPendingState(DateTime LastEventUtc, DateTime NextAttemptUtc, DateTime? FirstFailureUtc, int FailureCount)
            {
                this.LastEventUtc = LastEventUtc;
                this.NextAttemptUtc = NextAttemptUtc;
                this.FirstFailureUtc = FirstFailureUtc;
                this.FailureCount = FailureCount;
            }
        }
    }
}
