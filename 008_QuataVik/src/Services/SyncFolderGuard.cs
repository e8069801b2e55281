namespace QuataVik.Services;

/// <summary>
/// Refuses folders that are implausible (or dangerous) to designate as a synced folder —
/// the system drive root or an operating-system folder.
/// </summary>
internal static class SyncFolderGuard
{
    /// <summary>
    /// Returns null when <paramref name="folder"/> may be chosen as the synced folder,
    /// otherwise a messagebox-ready, plain-language reason it may not.
    /// </summary>
    internal static string? DescribeProblem(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
            return "No folder was entered.";

        string full;
        try
        {
            full = Path.GetFullPath(folder.Trim());
        }
        catch (Exception)
        {
            return "The folder path is not valid.";
        }

        var trimmed = TrimSeparators(full);
        if (IsSystemDriveRoot(trimmed))
            return "The system drive cannot be synced; pick a folder on another disk.";

        // An empty path after trimming separators, such as "/" on Unix, is refused the same way as
        // the system drive.
        if (trimmed.Length == 0)
            return "The system drive cannot be synced; pick a folder on another disk.";

        // Other disks: only folders belonging to the operating system itself are refused.
        // Personal folders such as Documents, Downloads and Desktop remain selectable.
        var parent = Path.GetDirectoryName(trimmed);
        var leaf = Path.GetFileName(trimmed);
        // A name is refused only directly under a drive root. "D:\Windows" is refused, while
        // "D:\Data\Windows" is accepted.
        if (parent != null
            && string.Equals(
                TrimSeparators(Path.GetPathRoot(trimmed) ?? string.Empty),
                TrimSeparators(parent),
                StringComparison.OrdinalIgnoreCase)
            && SystemFolderNames.Contains(leaf))
            return $"\"{leaf}\" is a system folder and cannot be the synced folder.";

        return null;
    }

    /// <summary>
    /// True when <paramref name="rootFolder"/> is the drive root of <paramref name="filePath"/>
    /// and the file lies inside one of that root's top-level system folders.
    /// </summary>
    internal static bool IsInsideSystemFolderOfRoot(string? rootFolder, string? filePath)
    {
        if (string.IsNullOrWhiteSpace(rootFolder) || string.IsNullOrWhiteSpace(filePath))
            return false;
        string full;
        string path;
        try
        {
            full = Path.GetFullPath(rootFolder.Trim());
            path = Path.GetFullPath(filePath.Trim());
        }
        catch (Exception)
        {
            return false;
        }
        // This applies only when the root is exactly the file's drive root. For a deeper root,
        // nothing inside it is reported as a system folder.
        if (!string.Equals(TrimSeparators(full), TrimSeparators(Path.GetPathRoot(path) ?? string.Empty), StringComparison.OrdinalIgnoreCase))
            return false;
        var drive = Path.GetPathRoot(path) ?? string.Empty;
        var remainder = path.StartsWith(drive, StringComparison.OrdinalIgnoreCase) ? path[drive.Length..] : path;
        remainder = remainder.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var boundary = remainder.IndexOfAny([Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar]);
        // A boundary of -1 means there is no separator left, so the file sits directly in the
        // root. A boundary of 0 cannot occur after the TrimStart.
        if (boundary <= 0)
            return false;   // file directly in the drive root – nothing under it is a system folder
        return SystemFolderNames.Contains(remainder[..boundary]);
    }

    private static string TrimSeparators(string path) => path.TrimEnd('\\', '/');

    /// <summary>True for the system drive root "C:\" or an empty path; the system drive itself is refused outright.</summary>
    internal static bool IsSystemDriveRoot(string path)
    {
        var trimmed = TrimSeparators(path);
        // Only drive letter C is treated as the system drive; the drive Windows actually boots
        // from is not consulted.
        return trimmed.Length == 0 ||
               (trimmed.Length == 2 && trimmed[1] == ':' && char.ToUpperInvariant(trimmed[0]) == 'C');
    }

    // Top-level Windows/Unix folders that are never a sensible synced-folder choice.
    private static readonly HashSet<string> SystemFolderNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Windows", "Program Files", "Program Files (x86)", "ProgramData", "System Volume Information",
        "$Recycle.Bin", "Recovery", "Boot", "System", "Library", "Applications", "Users",
        "usr", "etc", "bin", "sbin", "var", "opt", "private", "proc", "sys", "dev", "boot",
    };
}
