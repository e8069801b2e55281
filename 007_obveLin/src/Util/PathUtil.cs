/*
 * Path helpers for making a fresh temporary directory, checking and comparing paths, opening a
 * path in the platform's file manager, copying whitelisted files, and emptying a directory.
 * Comparison and hashing share one case rule: case-insensitive on Windows and macOS, exact
 * elsewhere. Copying recurses through subdirectories and narrows the whitelist at each level, and
 * deletion logs each failure and carries on with the next item.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

public static class PathUtil
{
    public static string GetTemporaryDirectory()
    {
        string tempDirectory;
        // Draws random names under the system temp folder until one is not an existing file, then
        // creates that directory.
        do
        {
            tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        } while (File.Exists(tempDirectory));
        Directory.CreateDirectory(tempDirectory);
        return tempDirectory;
    }

    public static bool IsFullPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        var invalidPathChars = Path.GetInvalidPathChars().ToArray();
        if (path.IndexOfAny(invalidPathChars) != -1)
        {
            return false;
        }

        if (!Path.IsPathRooted(path))
        {
            return false;
        }

        // The root must equal the bare separator, so "/home/x" on a Unix-style system has root "/"
        // and passes, while a root such as "C:\" does not; a null root leaves the comparison
        // non-false and the path passes.
        var pathRoot = Path.GetPathRoot(path);
        if (pathRoot?.Equals(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) == false)
        {
            return false;
        }

        return true;
    }

    public static void OpenPathInFileManager(string path)
    {
        // Any exception here, including the one raised for a non-absolute path, falls through to
        // the platform-specific launchers below.
        try
        {
            if (!IsFullPath(path))
            {
                throw new ArgumentException("not an absolute path");
            }
            Process.Start("file://" + path);
        }
        catch
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // A literal & would otherwise be read as a command separator, so it is escaped as
                // ^& before being passed to explorer.
                Process.Start("explorer.exe", path.Replace("&", "^&"));
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start(new ProcessStartInfo("xdg-open") { ArgumentList = { path } });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start(new ProcessStartInfo("open") { ArgumentList = { path } });
            }
            else
            {
                // On any other platform the original exception is rethrown unchanged.
                throw;
            }
        }
    }

    public static bool PathCompare(string? s1, string? s2)
    {
        
        // Two nulls count as equal, while one null against a string never does.
        if (s1 == null && s2 == null)
        {
            return true;
        }

        if (s1 == null || s2 == null)
        {
            return false;
        }
        
        if(RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return s1.Equals(s2, StringComparison.OrdinalIgnoreCase);
        }
        else
        {
            return s1.Equals(s2, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// The hash uses the same case rule as PathCompare, so strings that compare equal also hash
    /// equal; each access builds a new comparer.
    /// </summary>
    public static EqualityComparer<string> PathComparer => EqualityComparer<string>.Create(PathCompare,
        s => (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal).GetHashCode(s));

    // copies the files in 'sourceDir' to 'destinationDir'.
    // If 'recursive' is false, only copies files, but no directories
    // Only files which are in 'fileWhitelist' are copied.
    public static void CopyDirectoryStructure(string sourceDir, string destinationDir, bool recursive, List<string> fileWhitelist)
    {
        DirectoryInfo dir = new(sourceDir);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);
        }

        // Subdirectories are listed before the destination is created, so a destination inside the
        // source is not in this list.
        DirectoryInfo[] dirs = dir.GetDirectories();
          
        Directory.CreateDirectory(destinationDir);

        // Keeps only entries directly inside sourceDir: with sourceDir "/a", "/a/f.txt" leaves
        // "f.txt" and is kept, but "/a/b/g.txt" leaves "b/g.txt", which contains a separator, so
        // it is dropped.
        var immediateSubdirWhitelist = fileWhitelist.FindAll(file => file.Length > sourceDir.Length + 1 && file.StartsWith(sourceDir, StringComparison.OrdinalIgnoreCase)
                                                                               && !file.Substring(sourceDir.Length + 1).Contains(Path.DirectorySeparatorChar));
          
        // Copy the files that are in the whitelist, comparing paths case-insensitively.
        foreach (FileInfo file in dir.GetFiles())
        {
            if (immediateSubdirWhitelist.Contains(file.FullName, StringComparer.OrdinalIgnoreCase))
            {
                string targetFilePath = Path.Combine(destinationDir, file.Name);
                file.CopyTo(targetFilePath, true);
            }
        }

        if (recursive)
        {
            foreach (var subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                // Each subdirectory gets only the whitelist entries that start with its full path,
                // so deeper levels search smaller lists.
                CopyDirectoryStructure(subDir.FullName, newDestinationDir, true, fileWhitelist.FindAll(file => file.StartsWith(subDir.FullName, StringComparison.OrdinalIgnoreCase)));
            }
        }
    }

    public static string PathCommonPrefix(string s, string s1)
    {
        var i = 0;
        // Stops at the first differing character or at the end of the shorter string.
        for (; i < Math.Min(s.Length, s1.Length); i++)
        {
            if (s[i] != s1[i])
            {
                break;
            }
        }

        var res = s.Substring(0, i);
        // return until last "/"
        var idx = res.LastIndexOf('/');
        // With no '/', the raw prefix is returned, so "abc" and "abd" give "ab"; otherwise
        // "/a/bc/x" and "/a/bd/y" share "/a/b", which is cut back to "/a/", keeping the slash.
        if (idx < 0)
        {
            return res;
        }
        else
        {
            return res.Substring(0, idx + 1);
        }
    }

    public static void DeleteDirectoryContents(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            // Nothing to do if the directory doesn't exist
            return;
        }

        // The directory itself is kept and only its contents are removed; a failure on one file or
        // subdirectory is logged as a warning and skipped, while a failure during enumeration is
        // logged as an error and ends the cleanup.
        try
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directoryPath);

            // Delete all files in the directory
            foreach (FileInfo file in dirInfo.EnumerateFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    Logger.Log($"Error deleting file {file.FullName}: {ex.Message}", LogLevel.Warning, "GUI");
                }
            }

            // Recursively delete all subdirectories and their contents
            foreach (DirectoryInfo subDir in dirInfo.EnumerateDirectories())
            {
                try
                {
                    subDir.Delete(true); // true = recursive delete
                }
                catch (Exception ex)
                {
                    Logger.Log($"Error deleting directory {subDir.FullName}: {ex.Message}", LogLevel.Warning, "GUI");
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log($"Error cleaning metadata cache directory {directoryPath}: {ex.Message}", LogLevel.Error, "GUI");
        }
    }
}
