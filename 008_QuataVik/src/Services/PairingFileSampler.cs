using System.IO;

namespace QuataVik.Services;

/// <summary>
/// Implements a per-group round-robin sampling policy. Files are bucketed by extension plus their
/// top-level folder under the root (top-level files share a bare-extension bucket). Samples are then
/// drawn one at a time from each bucket in turn until the limit is reached. The app's own files are
/// skipped. Pure (no filesystem access) and deterministic for a given input order.
/// </summary>
internal static class PairingFileSampler
{
    /// <summary>
    /// Directory names the app itself writes into media folders. Pairing labels live next to the
    /// synced media and must not influence sampling; <see cref="Sample"/> and <see cref="CountGroups"/>
    /// skip them.
    /// </summary>
    internal const string SidecarFolderName = "_metadata";
    internal const string SyncDatabaseFileName = "syncMetadata.db";

    /// <summary>True when <paramref name="path"/> is one of the app's own files or sidecars.</summary>
    internal static bool IsApplicationArtifact(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        if (string.Equals(Path.GetFileName(path), SyncDatabaseFileName, StringComparison.OrdinalIgnoreCase)
            || string.Equals(Path.GetFileName(path), SyncRootIdentity.MarkerFileName, StringComparison.OrdinalIgnoreCase)
            || IsInFolder(path, "_thumbnails"))
        {
            return true;
        }

        return string.Equals(Path.GetExtension(path), ".json", StringComparison.OrdinalIgnoreCase)
            && (IsInFolder(path, SidecarFolderName) || IsInFolder(path, Storage.Abstractions.ExtractionMetadataObject.FolderName));
    }

    private static bool IsInFolder(string path, string folderName)
    {
        var directory = Path.GetDirectoryName(path);
        // Walks up through every ancestor, so a sidecar folder anywhere above the file counts, not
        // only the direct parent.
        while (!string.IsNullOrEmpty(directory))
        {
            var name = Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (string.Equals(name, folderName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var parent = Path.GetDirectoryName(directory);
            // At a filesystem root the parent may come back equal to the directory itself;
            // stopping here prevents an endless loop.
            if (string.Equals(parent, directory, StringComparison.Ordinal))
            {
                break;
            }

            directory = parent;
        }

        return false;
    }

    /// <summary>
    /// Samples up to <paramref name="limit"/> paths from <paramref name="orderedFiles"/> (paths under
    /// <paramref name="root"/>, in the scanner's deterministic order) using per-group round-robin.
    /// </summary>
    internal static IReadOnlyList<string> Sample(IReadOnlyList<string> orderedFiles, int limit, string root)
    {
        // Artifacts are dropped before the limit checks, so the returned count and the
        // pass-through shortcut both see only the user's media.
        orderedFiles = orderedFiles.Where(path => !IsApplicationArtifact(path)).ToList();
        if (limit <= 0 || orderedFiles.Count == 0)
        {
            return Array.Empty<string>();
        }

        // With nothing to cut, the filtered list comes back in input order rather than in group
        // order.
        if (orderedFiles.Count <= limit)
        {
            return orderedFiles;
        }

        // Groups are sorted by key with ordinal comparison so the round-robin starts from the same
        // group every run, whatever order the scanner grouped them in.
        var groups = orderedFiles
            .GroupBy(path => GroupKey(root, path))
            .OrderBy(group => group.Key, StringComparer.Ordinal)
            .Select(group => new Queue<string>(group))
            .ToList();

        var sample = new List<string>(limit);
        var index = 0;
        while (sample.Count < limit)
        {
            // Buckets that are already empty are passed over without adding anything; the loop
            // still advances to the next bucket.
            var group = groups[index % groups.Count];
            if (group.Count > 0)
            {
                sample.Add(group.Dequeue());
            }

            // This check runs every step, so when all buckets drain before the limit the loop ends
            // rather than cycling forever.
            if (groups.All(group => group.Count == 0))
            {
                break;
            }

            index++;
        }

        return sample;
    }

    /// <summary>The number of distinct round-robin groups <paramref name="orderedFiles"/> spans.</summary>
    internal static int CountGroups(IReadOnlyList<string> orderedFiles, string root)
    {
        return orderedFiles
            .Where(path => !IsApplicationArtifact(path))
            .Select(path => GroupKey(root, path))
            .Distinct(StringComparer.Ordinal)
            .Count();
    }

    private static string GroupKey(string root, string path)
    {
        string parent;
        try
        {
            var relative = Path.GetRelativePath(root, path);
            // A file directly under the root has a single segment and gets an empty folder part.
            var segments = relative.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            parent = segments.Length > 1
                ? segments[0]
                : string.Empty;
        }
        catch (Exception)
        {
            parent = string.Empty;
        }

        // Extensions are lower-cased so ".DCM" and ".dcm" share a bucket; for example
        // "scans/a.DCM" gives "scans/.dcm" and a top-level "b.jpg" gives "/.jpg".
        return parent + "/" + Path.GetExtension(path).ToLowerInvariant();
    }
}
