/*
 * Decides whether a relative path passes sync filtering, and cleans up local files and empty
 * folders. FileMatch turns backslashes into slashes and rejects the SQLite sidecar files of
 * syncMetadata.db. It admits the database itself and anything under the helper folders before any
 * filter runs. Other paths must pass glob excludes, then glob includes, then the per-rule regex
 * and attribute checks in SyncRulesMatch. The helper-path checks wrap paths in slashes so folder
 * names match only as whole segments. The two cleanup methods swallow every error so one failure
 * does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Storage.Providers.AwsS3;

internal partial class AwsS3StorageProvider
{
    /// <summary>
    /// Passes no date or size and disables the attribute gates, so rule date ranges and size limits
    /// have no effect here.
    /// </summary>
    private static bool FileMatch(string relativePath, string?[]? includes, string?[]? excludes, IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules)
    {
        return FileMatch(relativePath, includes, excludes, syncRules, null, null, false);
    }

    private static bool FileMatch(
        string relativePath,
        string?[]? includes,
        string?[]? excludes,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules,
        DateTimeOffset? dateCreatedUtc,
        long? fileSizeBytes,
        bool evaluateAttributeGates)
    {
        var normalizedPath = relativePath.Replace('\\', '/');
        // Adding a leading slash lets a top-level "syncMetadata.db" match the "/syncMetadata.db"
        // suffix checks, the same as a nested one.
        var rootedPath = "/" + normalizedPath.TrimStart('/');
        if (rootedPath.EndsWith("/syncMetadata.db-wal", StringComparison.OrdinalIgnoreCase) ||
            rootedPath.EndsWith("/syncMetadata.db-shm", StringComparison.OrdinalIgnoreCase) ||
            rootedPath.EndsWith("/syncMetadata.db-journal", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        if (rootedPath.EndsWith("/syncMetadata.db", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (IsFilterExemptHelperPath(normalizedPath))
        {
            return true;
        }

        // Excludes are checked first, so a path matching both lists is rejected.
        if (excludes is { Length: > 0 } && excludes.Any(pattern => GlobMatch(normalizedPath, pattern!)))
        {
            return false;
        }

        // A null or empty include list admits every path; otherwise at least one pattern must
        // match.
        if (includes is { Length: > 0 } && !includes.Any(pattern => GlobMatch(normalizedPath, pattern!)))
        {
            return false;
        }

        return SyncRulesMatch(normalizedPath, syncRules, dateCreatedUtc, fileSizeBytes, evaluateAttributeGates);
    }

    private static bool IsFilterExemptHelperPath(string normalizedPath)
    {
        // For example, "a/_metadata/x.json" becomes "/a/_metadata/x.json/" and matches, while
        // "a/my_metadata/x" does not.
        var wrapped = WrapNormalizedPath(normalizedPath);
        return wrapped.IndexOf("/_metadata/", StringComparison.OrdinalIgnoreCase) >= 0
               || wrapped.IndexOf("/_thumbnails/", StringComparison.OrdinalIgnoreCase) >= 0
               || wrapped.IndexOf("/_thumbnail/", StringComparison.OrdinalIgnoreCase) >= 0
               || wrapped.IndexOf("/_extraction/", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    private static bool IsWatcherHelperPath(string path)
    {
        return IsFilterExemptHelperPath(path.Replace('\\', '/'));
    }

    private static bool IsForegroundHelperOrInternalPath(string path)
    {
        // Trimming the leading slash lets a root-level "/syncMetadata.db" equal the bare name.
        var normalized = path.Replace('\\', '/').TrimStart('/');
        if (IsWatcherHelperPath(normalized))
        {
            return true;
        }

        return string.Equals(normalized, "syncMetadata.db", StringComparison.OrdinalIgnoreCase) ||
               normalized.EndsWith("/syncMetadata.db", StringComparison.OrdinalIgnoreCase);
    }

    private static string WrapNormalizedPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return "/";
        }

        return "/" + path.Trim('/') + "/";
    }

    private static bool GlobMatch(string path, string pattern)
    {
        // Regex.Escape turns * and ? into \* and \?, and these are rewritten as wildcards. For
        // example, "*.jpg" becomes "^.*\.jpg$". Because . also matches '/', a * can span folders.
        var escaped = Regex.Escape(pattern.Trim())
            .Replace("\\*", ".*")
            .Replace("\\?", ".");
        return Regex.IsMatch(path, "^" + escaped + "$", RegexOptions.IgnoreCase);
    }

    private static bool SyncRulesMatch(
        string relativePath,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules,
        DateTimeOffset? dateCreatedUtc,
        long? fileSizeBytes,
        bool evaluateAttributeGates)
    {
        // With no rules at all, every path that reached this point is admitted.
        if (syncRules is null || syncRules.Count <= 0)
        {
            return true;
        }

        var normalized = relativePath.Replace('\\', '/');
        var slash = normalized.LastIndexOf('/');
        // For example, "photos/2020/a.jpg" splits into "photos/2020" and "a.jpg", and "a.jpg"
        // gives an empty folder.
        var folderRel = slash >= 0 ? normalized[..slash] : string.Empty;
        var fileNameOnly = slash >= 0 ? normalized[(slash + 1)..] : normalized;

        // Rules are alternatives: the first rule passing all its checks admits the path. If none
        // does, the result is false, which includes a list holding only null rules.
        foreach (var rule in syncRules)
        {
            if (rule is null)
            {
                continue;
            }

            // The patterns are not anchored, so a match anywhere in the folder or name counts
            // unless the pattern anchors itself.
            if (!MatchesRegexInclude(folderRel, rule.FolderRegexMask) ||
                MatchesRegexExclude(folderRel, rule.FolderRegexExclude) ||
                !MatchesRegexInclude(fileNameOnly, rule.FileRegexMask) ||
                MatchesRegexExclude(fileNameOnly, rule.FileRegexExclude))
            {
                continue;
            }

            if (evaluateAttributeGates &&
                (!MatchDateCreatedRange(rule.DateCreatedMin, rule.DateCreatedMax, dateCreatedUtc) ||
                 !MatchMaxFileSize(rule.MaxFileSizeBytes, fileSizeBytes)))
            {
                continue;
            }

            return true;
        }

        return false;
    }

    private static bool MatchesRegexInclude(string input, string? pattern)
    {
        if (string.IsNullOrWhiteSpace(pattern))
        {
            return true;
        }

        return Regex.IsMatch(input, pattern!, RegexOptions.IgnoreCase);
    }

    private static bool MatchesRegexExclude(string input, string? pattern)
    {
        if (string.IsNullOrWhiteSpace(pattern))
        {
            return false;
        }

        return Regex.IsMatch(input, pattern!, RegexOptions.IgnoreCase);
    }

    private static bool MatchDateCreatedRange(
        DateTimeOffset? dateCreatedMin,
        DateTimeOffset? dateCreatedMax,
        DateTimeOffset? dateCreatedUtc)
    {
        // With no minimum, only the maximum is checked, and a file with no creation date passes.
        if (dateCreatedMin is null)
        {
            return dateCreatedMax is null || dateCreatedUtc is null || dateCreatedUtc.Value.UtcDateTime <= dateCreatedMax.Value.UtcDateTime;
        }

        if (dateCreatedUtc is null)
        {
            return true;
        }

        var fileUtc = dateCreatedUtc.Value.UtcDateTime;
        var minUtc = dateCreatedMin.Value.UtcDateTime;
        if (fileUtc < minUtc)
        {
            return false;
        }

        if (dateCreatedMax is null)
        {
            return true;
        }

        var maxUtc = dateCreatedMax.Value.UtcDateTime;
        // An inverted range, where max is before min, rejects every file with a known date.
        if (maxUtc < minUtc)
        {
            return false;
        }

        return fileUtc <= maxUtc;
    }

    private static bool MatchMaxFileSize(long? maxFileSizeBytes, long? fileSizeBytes)
    {
        // A null or non-positive limit means unlimited. With a limit set, an unknown size fails.
        // The test is strict: limit 100 and size 100 gives false.
        if (!maxFileSizeBytes.HasValue || maxFileSizeBytes.Value <= 0)
        {
            return true;
        }

        if (!fileSizeBytes.HasValue)
        {
            return false;
        }

        return fileSizeBytes.Value < maxFileSizeBytes.Value;
    }

    private static void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                // Resetting attributes first lets read-only files be deleted.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }
        catch
        {
            // ignored
        }
    }

    private static void RemoveEmptyDirectories(string root)
    {
        // Longest paths come first, so children are handled before their parents. A parent left
        // empty by removing its children is then removed in the same pass, while root itself is
        // never deleted.
        foreach (var directory in Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
        {
            try
            {
                if (!Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    // A non-recursive delete fails on a folder that gained entries, and that
                    // failure is ignored instead of wiping the folder's contents.
                    Directory.Delete(directory, recursive: false);
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
