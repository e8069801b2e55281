using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuataVik.Services;

/// <summary>
/// Path math for the nested sync-root guard. No I/O beyond the bounded
/// probes explicitly requested by the <c>Find*</c> methods.
///
/// Why this exists at all: a sync root is one <c>syncMetadata.db</c> plus the
/// files under it. If two roots overlap, the same file is owned twice — it
/// uploads twice, downloads twice, and the outer root forever reports "pending"
/// for files the inner root's database actually tracks. Nothing in the reconcile
/// model survives that, so the only real answer is to refuse the nested setup.
/// </summary>
internal static class SyncRootOverlapGuard
{
    /// <summary>Name of the per-root database file.</summary>
    internal const string DatabaseFileName = "syncMetadata.db";

    /// <summary>Marker file written at the root of a live sync root.</summary>
    internal const string MarkerFileName = ".torterex-root-id";

    /// <summary>Per-root backup directory.</summary>
    internal const string MetadataFolderName = "_metadata";

    /// <summary>
    /// How deep the downward probe looks for a nested root. Three levels still
    /// catch <c>&lt;root&gt;/2024/patients</c> without degenerating into a
    /// full-disk walk on a large home share.
    /// </summary>
    internal const int MaxProbeDepth = 3;

    /// <summary>
    /// Entry budget for the downward probe. On a network share with thousands of
    /// patient folders even a shallow walk can take seconds, so the probe gives
    /// up rather than stalls: the guard must never get in the way of syncing.
    /// </summary>
    internal const int MaxProbeEntries = 5000;

    /// <summary>
    /// Normalises a path for containment comparison: no trailing separator,
    /// forward slashes only, local paths resolved through
    /// <see cref="Path.GetFullPath(string)"/> so <c>X:\data\..\backup</c> and
    /// <c>X:\backup\</c> compare equal, and UNC paths folded to a
    /// <c>//server/share/...</c> form with server and share in lower case.
    /// </summary>
    internal static string Canonicalize(string path)
    {
        // Null, empty or whitespace input yields the empty string, which Classify and both Find
        // methods treat as "nothing to compare" rather than an error.
        if (string.IsNullOrWhiteSpace(path))
        {
            return string.Empty;
        }

        var trimmed = path.Trim();
        var full = trimmed;

        // Prefer the UNC form when the path resolves to one, so two spellings of
        // the same share compare as one root.
        var unc = SyncRootNetwork.TryResolveUnc(trimmed);
        if (!string.IsNullOrWhiteSpace(unc))
        {
            full = unc;
        }
        else
        {
            try
            {
                full = Path.GetFullPath(trimmed);
            }
            catch (Exception)
            {
                // Not a resolvable path (tree placeholders, virtual ids). Fall
                // back to the literal string so the check stays total.
            }
        }

        // Backslashes are turned into forward slashes before the UNC test, so both separator
        // spellings of a share reach the same branch below.
        full = full.Replace('\\', '/');

        // Fold the server and share of a UNC path to lower case and keep the
        // child path as it is.
        if (full.StartsWith("//", StringComparison.Ordinal))
        {
            var segments = full.TrimStart('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            // Only server and share are lowered: "//Srv/Data/Patients" becomes
            // "//srv/data/Patients". With fewer than two segments the whole remainder is lowered,
            // so "//Srv" becomes "//srv".
            full = segments.Length >= 2
                ? "//" + segments[0].ToLowerInvariant() + "/" + segments[1].ToLowerInvariant() +
                  (segments.Length > 2 ? "/" + string.Join('/', segments.Skip(2)) : string.Empty)
                : "//" + string.Join('/', segments).ToLowerInvariant();
        }

        // Trailing separators are removed last, so "X:/backup/" and "X:/backup" compare equal and
        // a drive root "C:/" becomes "C:".
        return full.TrimEnd('/');
    }

    /// <summary>
    /// Relationship between a candidate root and an existing one, assuming the
    /// candidate is neither inside nor around a database found by a probe (those
    /// are answered by the <c>Find*</c> methods). Purely a string comparison of
    /// canonical paths — case-insensitive on every OS because Windows and macOS
    /// shares are.
    /// </summary>
    internal static SyncRootOverlapKind Classify(string candidate, string other)
    {
        var left = Canonicalize(candidate);
        var right = Canonicalize(other);
        // A side that canonicalizes to empty never produces a conflict, so a blank entry in the
        // existing-roots list cannot block a candidate.
        if (left.Length == 0 || right.Length == 0)
        {
            return SyncRootOverlapKind.Ok;
        }

        if (string.Equals(left, right, StringComparison.OrdinalIgnoreCase))
        {
            return SyncRootOverlapKind.SameRoot;
        }

        // The appended "/" keeps sibling prefixes apart: "X:/data2" is not inside "X:/data", but
        // "X:/data/2024" is.
        if (left.StartsWith(right + "/", StringComparison.OrdinalIgnoreCase))
        {
            return SyncRootOverlapKind.InsideExistingRoot;
        }

        // This is the same test with the roles swapped. The candidate is the outer folder here.
        if (right.StartsWith(left + "/", StringComparison.OrdinalIgnoreCase))
        {
            return SyncRootOverlapKind.ContainsExistingRoot;
        }

        return SyncRootOverlapKind.Ok;
    }

    /// <summary>
    /// First overlap of <paramref name="candidate"/> against any existing root,
    /// or <c>null</c>.
    /// </summary>
    internal static SyncRootConflict? FindConflict(
        string candidate,
        IEnumerable<string> existingRoots)
    {
        // A null list counts as empty. Roots are checked in the order given and the first overlap
        // wins, so the message names only that one root.
        foreach (var root in existingRoots ?? Enumerable.Empty<string>())
        {
            var kind = Classify(candidate, root);
            // Ok matches no case, and the loop moves on to the next root.
            switch (kind)
            {
                case SyncRootOverlapKind.SameRoot:
                    return new SyncRootConflict(kind, root, "This folder is already synced.");

                case SyncRootOverlapKind.InsideExistingRoot:
                    return new SyncRootConflict(kind, root,
                        $"This folder is inside the folder \"{root}\", which is already synced. Syncing both would upload the same files twice; choose the outer folder or a folder outside it.");

                case SyncRootOverlapKind.ContainsExistingRoot:
                    return new SyncRootConflict(kind, root,
                        $"This folder contains the folder \"{root}\", which is already synced. Syncing both would upload the same files twice; choose the inner folder or a folder that does not contain it.");
            }
        }

        return null;
    }

    /// <summary>
    /// Upward probe: the first ancestor of <paramref name="candidate"/> — walking
    /// up to the filesystem root, because there is no depth limit going up — that
    /// already holds a metadata database, or <c>null</c>.
    /// </summary>
    /// <remarks>
    /// This is the check the string comparison cannot do: a folder whose
    /// grandparent is already synced may not appear anywhere in the
    /// existing-roots list. A marker or backup folder is required alongside the
    /// database so that a stray copy of a database does not read as a live root.
    /// </remarks>
    internal static string? FindDatabaseAbove(string candidate)
    {
        var canonical = Canonicalize(candidate);
        if (canonical.Length == 0)
        {
            return null;
        }

        // The walk starts at the parent. A database in the candidate itself is the same-root case,
        // not an ancestor.
        var directory = Path.GetDirectoryName(canonical.Replace('/', Path.DirectorySeparatorChar));
        while (!string.IsNullOrWhiteSpace(directory))
        {
            var database = Path.Combine(directory, DatabaseFileName);
            try
            {
                // LooksLikeSyncRoot is checked only after the database file exists, so folders
                // without one cost a single probe.
                if (File.Exists(database) && LooksLikeSyncRoot(directory))
                {
                    return directory;
                }
            }
            catch (Exception)
            {
                // Unreachable mount or lost share: treat as "no database here"
                // rather than failing the whole check.
            }

            // GetDirectoryName returns null at the filesystem root, which ends the loop. The
            // equality test also stops it if a parent ever equals its child.
            var parent = Path.GetDirectoryName(directory);
            if (string.Equals(parent, directory, StringComparison.OrdinalIgnoreCase))
            {
                break;
            }

            directory = parent;
        }

        return null;
    }

    /// <summary>
    /// Downward probe: the first directory strictly inside
    /// <paramref name="root"/> (at most <see cref="MaxProbeDepth"/> levels below)
    /// that holds a metadata database, or <c>null</c>.
    /// <paramref name="probeTruncated"/> is set when the probe ran out of budget,
    /// so the caller can proceed with an "unconfirmed" note instead of blocking.
    /// </summary>
    internal static string? FindDatabaseBelow(string root, out bool probeTruncated)
    {
        probeTruncated = false;
        var canonical = Canonicalize(root);
        if (canonical.Length == 0)
        {
            return null;
        }

        var visited = 0;
        var found = new List<string>();
        // Depth starts at 0 for the root's own children. CollectDatabases checks databases only in
        // subdirectories, never in the folder it was given.
        CollectDatabases(canonical.Replace('/', Path.DirectorySeparatorChar), 0, found, ref visited);

        // Entries appear in depth-first walk order, so the holder returned is the first one met on
        // the walk, not necessarily the shallowest.
        foreach (var database in found)
        {
            var holder = Path.GetDirectoryName(database);
            if (holder is null)
            {
                continue;
            }

            // The root's own database (this root was synced before) is the
            // "same root" case, not a nested one.
            if (string.Equals(Canonicalize(holder), canonical, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // A non-null result is a nested database found before the budget ran out. The flag
            // only says that part of the tree went unchecked.
            probeTruncated = visited >= MaxProbeEntries;
            return holder;
        }

        probeTruncated = visited >= MaxProbeEntries;
        return null;
    }

    /// <summary>
    /// A stray <c>syncMetadata.db</c> is not enough to claim a folder, so this
    /// also requires something the application itself writes under a live root:
    /// the marker file or the backup directory.
    /// </summary>
    internal static bool LooksLikeSyncRoot(string folder)
    {
        try
        {
            // Any I/O failure while probing reads as "not a sync root".
            return File.Exists(Path.Combine(folder, MarkerFileName)) ||
                   Directory.Exists(Path.Combine(folder, MetadataFolderName));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// This is a depth-first walk. visited is shared by ref across every level, so MaxProbeEntries
    /// bounds the whole walk, not each folder.
    /// </summary>
    private static void CollectDatabases(
        string directory,
        int depth,
        List<string> found,
        ref int visited)
    {
        if (depth > MaxProbeDepth)
        {
            return;
        }

        if (visited >= MaxProbeEntries)
        {
            return;
        }

        // Enumerate under the budget rather than materialising the whole child
        // list first: a large folder can hold tens of thousands of subdirectories.
        var subdirectories = new List<string>();
        try
        {
            foreach (var sub in Directory.EnumerateDirectories(directory))
            {
                subdirectories.Add(sub);
                // This folder alone may not exceed the remaining budget. With visited at 4990, at
                // most 10 children are listed.
                if (visited + subdirectories.Count >= MaxProbeEntries)
                {
                    break;
                }
            }
        }
        catch (Exception)
        {
            // An unreadable or vanished directory contributes nothing. Its siblings at the
            // caller's level are still probed.
            return;
        }

        foreach (var sub in subdirectories)
        {
            // Every child counts, skipped ones included. When a child brings visited to 5000, the
            // walk stops before that child is checked.
            visited++;
            if (visited >= MaxProbeEntries)
            {
                return;
            }

            var name = Path.GetFileName(sub);

            // Skip the per-root backup directory and hidden folders.
            if (string.Equals(name, MetadataFolderName, StringComparison.OrdinalIgnoreCase) ||
                name.StartsWith(".", StringComparison.Ordinal))
            {
                continue;
            }

            try
            {
                if (File.Exists(Path.Combine(sub, DatabaseFileName)))
                {
                    // Any database file counts on this path. LooksLikeSyncRoot is not consulted
                    // here.
                    found.Add(Path.Combine(sub, DatabaseFileName));
                }
            }
            catch (Exception)
            {
                // Hung/unreadable child share: skip just this one, keep probing siblings.
            }

            // The walk descends even after a database was found, so deeper databases are collected
            // too.
            CollectDatabases(sub, depth + 1, found, ref visited);
        }
    }
}
