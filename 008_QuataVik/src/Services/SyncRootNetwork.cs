using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace QuataVik.Services;

/// <summary>
/// UNC/mapped-drive awareness for sync roots: a path counts as Network when it
/// spells out a UNC path or sits on a drive letter mapped to a network share.
/// </summary>
internal static class SyncRootNetwork
{
    /// <summary>
    /// A null value is cached too, so a local drive is queried once and not again after each miss.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string?> UncByDriveRoot =
        new(StringComparer.OrdinalIgnoreCase); // drive root (e.g. "Z:\") -> UNC target, null for "not a network drive"

    /// <summary>
    /// Injectable letter->UNC resolution (drive root in, UNC target out) so
    /// tests can exercise the drive-letter and UNC logic deterministically,
    /// independent of mapped drives on the test machine.
    /// </summary>
    internal static Func<string, string?> MappedDriveUncResolver { get; set; } = ResolveWithWindowsApi;

    /// <summary>True for a string that spells out a UNC path ("\\server\share\...").</summary>
    internal static bool LooksLikeUnc(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        return path.Trim().Replace('\\', '/').StartsWith("//", StringComparison.Ordinal);
    }

    /// <summary>
    /// Refresh which drives are network drives. The OS offers no cheap change
    /// notification, so callers that need freshness invalidate explicitly.
    /// The cache means hot paths never re-query the API.
    /// </summary>
    internal static void InvalidateCache() => UncByDriveRoot.Clear();

    /// <summary>
    /// True when <paramref name="path"/> is a UNC path or sits in a mapped
    /// network drive.
    /// </summary>
    internal static bool IsNetworkPath(string? path) => LooksLikeUnc(path) || TryResolveUnc(path) != null;

    /// <summary>
    /// Resolve a UNC or drive-letter path to its UNC form for MATCHING (the
    /// literal path stays the display/identity string). UNC input comes back as
    /// the declared-form slash string; a drive-letter path is resolved through
    /// the mapped-drive target (WNetGetConnection), preserving the
    /// remainder of the path. Returns null when the path is neither a UNC path
    /// nor on a mapped network drive.
    /// </summary>
    internal static string? TryResolveUnc(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return null;

        var trimmed = path.Trim();
        if (LooksLikeUnc(trimmed))
            return trimmed.Replace('\\', '/');

        // A 3+ character drive-absolute path is usable as given; anything else
        // falls through to full normalization (e.g. "Z:relative" -> the drive's
        // working directory).
        var full = LooksLikeDriveAbsolute(trimmed) ? trimmed : SafeFullPath(trimmed);
        if (full == null)
            return null;

        string? driveRoot = null;
        if (LooksLikeDriveAbsolute(full))
        {
            // The drive root is rebuilt with a backslash, so "Z:/a" and "Z:\a" share one cache
            // entry "Z:\".
            driveRoot = full[..2] + "\\";
        }
        else
        {
            var root = Path.GetPathRoot(full);
            if (!string.IsNullOrWhiteSpace(root) && root.Length >= 2 && root[1] == ':')
                driveRoot = root;
        }

        if (driveRoot == null)
            return null;

        // If the resolver is replaced, stale entries remain until InvalidateCache runs.
        var target = UncByDriveRoot.GetOrAdd(driveRoot, static key => TryReadTarget(key));
        if (string.IsNullOrWhiteSpace(target))
            return null;

        // Min guards the slice when the drive root is longer than the path, for example a bare
        // "Z:".
        var remainder = full[Math.Min(full.Length, driveRoot.Length)..]
            .TrimStart('\\', '/');
        return remainder.Length == 0
            ? target
            : target.TrimEnd('\\', '/') + "/" + remainder.Replace('\\', '/');
    }

    private static bool LooksLikeDriveAbsolute(string path) =>
        path.Length >= 3 && path[1] == ':' && (path[2] == '\\' || path[2] == '/');

    private static string? SafeFullPath(string path)
    {
        try { return Path.GetFullPath(path); }
        catch (Exception) { return null; }
    }

    private static string? TryReadTarget(string driveRoot)
    {
        try { return MappedDriveUncResolver(driveRoot); }
        catch (Exception) { return null; }
    }

    [DllImport("mpr.dll", EntryPoint = "WNetGetConnectionW", CharSet = CharSet.Unicode)]
    private static extern int WNetGetConnection(string localName, char[] remoteName, ref uint length);

    private static string? ResolveWithWindowsApi(string driveRoot)
    {
        if (!OperatingSystem.IsWindows())
            return null;

        try
        {
            var local = driveRoot.TrimEnd('\\', '/');
            // 520 chars covers typical UNC targets. A longer target makes the call return nonzero
            // and is treated as local.
            var buffer = new char[520];
            var length = (uint)buffer.Length;
            if (WNetGetConnection(local, buffer, ref length) != 0)
                return null; // not a network drive (or not a drive at all)

            // length is the buffer size in characters rather than the string length, so trailing
            // NULs are stripped.
            var target = new string(buffer, 0, (int)length).TrimEnd('\0');
            return target.Length == 0 ? null : target.Replace('\\', '/');
        }
        catch (Exception)
        {
            return null; // API unavailable or refused — stay conservatively local
        }
    }
}
