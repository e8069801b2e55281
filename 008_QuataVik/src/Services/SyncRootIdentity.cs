using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuataVik.Services;

/// <summary>A root's persistent id together with its path within its mount root.</summary>
internal sealed record SyncRootIdentityRecord(string RootId, string PathWithin);

/// <summary>
/// Filesystem-identity resolution for a selected sync root and everything under
/// it.  A root survives letter remaps and network/volume unmount-remount because
/// lookup does not rely on the root's literal path — it uses the root's persistent
/// id, and the root's mount root + the selected directory's relative remainder
/// (finding the root again after it moved).
/// </summary>
internal static class SyncRootIdentity
{
    /// <summary>Hidden marker file holding a root's persistent id.</summary>
    internal const string MarkerFileName = ".torterex-root-id";

    /// <summary>The id stored for exactly <paramref name="rootDir"/>; null when absent.</summary>
    internal static string? ReadRootId(string rootDir)
    {
        try
        {
            var marker = Path.Combine(rootDir, MarkerFileName);
            if (!File.Exists(marker))
                return null;

            // Ids are normalised to 32 hex digits with no dashes, so a marker written in any Guid
            // format compares equal.
            return Guid.TryParse(File.ReadAllText(marker).Trim(), out var id)
                ? id.ToString("N")
                : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The id recorded in <paramref name="rootDir"/>, minting and persisting one
    /// when the folder exists but carries no marker yet — the folder a user picks
    /// carries its own identity from then on.  Null only when <paramref name="rootDir"/>
    /// is not an existing directory or its marker cannot be written.
    /// </summary>
    internal static string? ReadOrCreateRootId(string rootDir)
    {
        var existing = ReadRootId(rootDir);
        if (existing != null)
            return existing;

        if (!Directory.Exists(rootDir))
            return null;

        try
        {
            var id = Guid.NewGuid().ToString("N");
            // A failed write, such as a read-only share, yields null, and the folder stays without
            // a persistent id.
            File.WriteAllText(Path.Combine(rootDir, MarkerFileName), id);
            return id;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>True only when <paramref name="rootDir"/> records exactly <paramref name="rootId"/>.</summary>
    internal static bool IsRoot(string? rootDir, string? rootId)
    {
        if (string.IsNullOrWhiteSpace(rootDir) || string.IsNullOrWhiteSpace(rootId))
            return false;

        return string.Equals(ReadRootId(rootDir), rootId, StringComparison.OrdinalIgnoreCase);
    }

    // A Unix share or removable volume mounts under /Volumes; every other
    // Unix path is treated as belonging to the filesystem root.
    private const string MacVolumesPrefix = "/Volumes/";

    /// <summary>
    /// The mount root owning <paramref name="fullPath"/>: "//server/share" for a
    /// UNC path, the drive root on Windows, the volume's mount path under
    /// /Volumes, otherwise "/".
    /// </summary>
    internal static string MountRootOf(string fullPath)
    {
        var normalized = fullPath.Replace('\\', '/');
        if (normalized.StartsWith("//", StringComparison.Ordinal))
        {
            // A network path is reported as //server/share/...; its first two
            // segments form the mount root.
            var parts = normalized.TrimStart('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            // "//server/share/a" gives "//server/share". "//server" alone gives "//server".
            return parts.Length >= 2 ? "//" + parts[0] + "/" + parts[1] : "//" + string.Join('/', parts);
        }

        var root = Path.GetPathRoot(fullPath) ?? string.Empty;
        if (!root.StartsWith("/", StringComparison.Ordinal))
            return root;   // Windows drive or malformed — callers guard on non-empty
        if (normalized.StartsWith(MacVolumesPrefix, StringComparison.OrdinalIgnoreCase))
        {
            var segments = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);
            // "/Volumes/Disk/x" gives "/Volumes/Disk". A bare "/Volumes" path maps to "/Volumes"
            // itself.
            return segments.Length >= 2 ? "/" + segments[0] + "/" + segments[1] : "/Volumes";
        }

        return "/";
    }

    /// <summary>
    /// The full path of the chosen directory within its mount root, '/'-delimited
    /// (empty when the directory IS the mount root). Stored next to the id so a
    /// remounted root can be located by re-attaching this remainder beneath the
    /// volume's current mount root.
    /// </summary>
    internal static string PathWithinMount(string fullPath)
    {
        var mountRoot = MountRootOf(fullPath);
        if (mountRoot.Length == 0)
            return string.Empty;
        var mount = mountRoot.TrimEnd('\\', '/');
        var full = fullPath.TrimEnd('\\', '/');
        // A path equal to its mount root yields empty, which FindMovedRoot treats as meaning the
        // mount root itself.
        if (full.Length <= mount.Length || !full.StartsWith(mount, StringComparison.OrdinalIgnoreCase))
            return string.Empty;
        return full[mount.Length..].TrimStart('\\', '/').Replace('\\', '/');
    }

    /// <summary>
    /// Where the marked root is NOW: the first candidate mount root whose
    /// matching path carries <paramref name="rootId"/>. The network-drive cache is
    /// refreshed first, so this must not run per file.
    /// </summary>
    internal static string? FindMovedRoot(string rootId, string pathWithinMount, IEnumerable<string> mountRoots)
    {
        if (string.IsNullOrWhiteSpace(rootId))
            return null;

        // The cache is cleared before probing because drive mappings may have changed since the
        // root was last seen.
        SyncRootNetwork.InvalidateCache();
        // Candidates are tried in the order given, and the first one with a matching marker wins.
        // If two volumes carry the same id, order decides which is returned.
        foreach (var mountRoot in mountRoots.Where(m => !string.IsNullOrWhiteSpace(m)))
        {
            var candidate = string.IsNullOrEmpty(pathWithinMount)
                ? mountRoot
                : Path.Combine(mountRoot, pathWithinMount.Replace('/', Path.DirectorySeparatorChar));
            if (IsRoot(candidate, rootId))
                return candidate;
        }
        return null;
    }

    /// <summary>
    /// The mount roots currently present: every ready Windows drive, or "/" plus
    /// every Unix volume directory. A volume whose matching path is absent simply
    /// never answers because <see cref="IsRoot"/> is false there.
    /// </summary>
    internal static IReadOnlyList<string> ConnectedMountRoots()
    {
        var roots = new List<string>();
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // IsReady can throw on a disconnected drive, so each drive is checked separately.
                // One bad drive then does not drop the rest.
                roots.AddRange(DriveInfo.GetDrives()
                    .Where(d =>
                    {
                        try
                        {
                            return d.IsReady;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    })
                    .Select(d => d.RootDirectory.FullName));
            }
            else
            {
                roots.Add("/");
                // On Unix the /Volumes entries come after "/". A volume mounted under "/" that has
                // the same path remainder is therefore probed first.
                foreach (var volume in Directory.EnumerateDirectories(MacVolumesPrefix.TrimEnd('/')))
                    roots.Add(volume);
            }
        }
        catch (Exception)
        {
            // An unreadable mount table simply yields the roots found so far.
        }

        return roots;
    }
}
