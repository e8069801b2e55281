// ReSharper disable all

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using obveLin.Services;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

public static partial class MacHelper
{
    private static bool _isInitialized;

#pragma warning disable SYSLIB1054
    [LibraryImport("libc", SetLastError = true)]
    private static partial int kill(int pid, int sig);
#pragma warning restore SYSLIB1054

    /// <summary>
    /// Ensures all Mac-specific dependencies are checked at startup.
    /// </summary>
    public static void EnsureInitialized()
    {
        if (_isInitialized)
            return;
        _isInitialized = true;
    }

    /// <summary>
    /// Sends a raw signal to the process by pid through libc. The return value and errno are
    /// ignored.
    /// </summary>
    public static void LibcKill(this Process process, int signal)
    {
        kill(process.Id, signal);
    }

    public static bool IsMacfuseInstalled()
    {
        return Directory.Exists(Locations.MacFuseInstallationLocation);
    }

    public static bool MountPathTaken(string candidatePath, string? currentMountPath)
    {
        return !candidatePath.Equals(currentMountPath, StringComparison.OrdinalIgnoreCase) &&
               Path.Exists(candidatePath);
    }

    /// <summary>
    /// Detects leftover mount directories from crashed/killed miravio backends.
    /// A directory is considered a leftover if it exists but has no entries —
    /// easy to confirm in containers. ...but not so easy to detect on a real machine...
    /// </summary>
    public static bool IsLeftoverMountDirectory(string path)
    {
        try
        {
            return Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return true;
        }
    }

    // A path directly under /Volumes counts as taken when it exists and is not one of
    // our own mounts. If the mount information cannot be read, the path is treated as taken.
    public static bool VolumesPathTaken(string mountPath, string? volumesPath = "/Volumes")
    {
        // Compared by exact string, so only paths directly under volumesPath with that exact
        // spelling are checked.
        if (Path.GetDirectoryName(mountPath) != volumesPath) return false;
        if (!MountPathTaken(mountPath, null)) return false;
        var info = MacPlatformOperations.GetMountInfo(mountPath);
        if (info is null) return true;
        var (fsType, mountedFrom) = info.Value;
        return !IsOwnMount(fsType, mountedFrom);
    }

    public static bool IsOwnMount(string fsType, string mountedFrom)
    {
        return fsType switch
        {
            "macfuse" => mountedFrom == "objectMount",
            "smbfs" => OwnSmbSource().IsMatch(mountedFrom),
            _ => false,
        };
    }

    [GeneratedRegex(@"^//([^@/]*@)?(localhost|127\.0\.0\.1)(:\d+)?/", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture, 1000)]
    private static partial Regex OwnSmbSource();

    /// <summary>
    /// A version that cannot be read fails only when a minimum applies. With no minimum for this
    /// macOS, an installed macFUSE always counts as ready.
    /// </summary>
    public static bool IsMacfuseReady(out bool isOutdated, out string requirementText)
    {
        if (!IsMacfuseInstalled())
        {
            isOutdated = false;
            requirementText = "Requirement: macFUSE is not installed";
            return false;
        }

        var installedVersion = GetMacFuseVersion();
        var minRequired = GetMinimumMacFuseVersion();

        if (minRequired != null && installedVersion == null)
        {
            isOutdated = false;
            requirementText = "Requirement: could not determine installed macFUSE version";
            return false;
        }

        if (installedVersion != null && minRequired != null && installedVersion < minRequired)
        {
            isOutdated = true;
            requirementText = $"Requirement: macFUSE update needed (installed: {installedVersion}, minimum: {minRequired})";
            return false;
        }

        isOutdated = false;
        requirementText = "";
        return true;
    }

    /// <summary>
    /// Re-checks macFUSE installation and version at runtime.
    /// Returns null if macFUSE is ready, or a failure reason string.
    /// </summary>
    public static string? RecheckMacfuseStatus()
    {
        if (!IsMacfuseInstalled())
            return $"macFUSE not found at {Locations.MacFuseInstallationLocation}";

        var installedVersion = GetMacFuseVersion();
        var minRequired = GetMinimumMacFuseVersion();

        if (minRequired != null && installedVersion == null)
            return "Could not determine installed macFUSE version";

        if (installedVersion != null && minRequired != null && installedVersion < minRequired)
            return $"macFUSE {installedVersion} is still outdated — version {minRequired} or later is required";

        return null; // ready
    }

    // Key: min macOS major version, Value: min macFUSE version for that macOS
    private static readonly System.Collections.Generic.SortedDictionary<int, Version> MinMacFuseVersionForMacOs = new()
    {
        { 12, new Version(4, 2, 0) },
        { 13, new Version(4, 4, 0) },
        { 14, new Version(4, 5, 0) },
        { 15, new Version(4, 8, 0) },
        { 26, new Version(5, 0, 6) },
    };

    /// <summary>
    /// Reads CFBundleShortVersionString from the bundle plist, where the value is the
    /// &lt;string&gt; element after the matching &lt;key&gt;. Returns null if the file is missing
    /// or the value is unparseable.
    /// </summary>
    private static Version? GetMacFuseVersion()
    {
        var plistPath = Path.Join(Locations.MacFuseInstallationLocation, "Contents", "Info.plist");
        if (!File.Exists(plistPath))
            return null;
        try
        {
            var doc = XDocument.Load(plistPath);
            var versionString =
                doc.Descendants("key").FirstOrDefault(k => k.Value == "CFBundleShortVersionString")
                    ?.ElementsAfterSelf()
                    .FirstOrDefault(e => e.Name == "string")?.Value;
            if (versionString != null && Version.TryParse(versionString, out var version))
                return version;
        }
        catch (Exception ex) when (ex is XmlException or IOException)
        {
            Logger.Log($"Failed to read macFUSE version from plist: {ex.Message}", LogLevel.Warning);
        }
        catch (Exception ex)
        {
            Logger.Log($"Unexpected error reading macFUSE version: {ex.Message}", LogLevel.Warning);
        }

        return null;
    }

    private static Version? GetMinimumMacFuseVersion()
    {
        // Using the .NET API because sw_vers output is localized and too unreliable to parse
        int macOsMajor = Environment.OSVersion.Version.Major;
        // The dictionary is sorted by key, so LastOrDefault picks the entry with the highest major
        // version not above the running one. For example macOS 14 gives 4.5.0. Versions below 12
        // give null, meaning no minimum.
        return MinMacFuseVersionForMacOs
            .Where(kv => macOsMajor >= kv.Key)
            .Select(kv => kv.Value)
            .LastOrDefault();
    }

    public static System.Collections.Generic.List<string> ListMountedDrives()
    {
        IExecutableInvokable exec = new PathResolvedExecutableInvokable("df");
        var stdout = "";
        var stderr = "";
        var success = false;

        try
        {
            // The status predicate accepts every exit code, so only failures to run df itself land
            // in the catch.
            exec.InvokeAndCheck(["-P"], out stdout, out stderr, status => true);
            success = true;
        }
        catch (Exception _)
        {
            Console.WriteLine($"{exec.ExecutableFilePath} call returned error:\nstdout: {stdout}\nstderr: {stderr}");
        }

        if (!success)
            return [];

        var lines = stdout.Split('\n');
        var mountDirs = new System.Collections.Generic.List<string>();
        
        foreach (var line in lines)
        {
            if (line.StartsWith("objectMount", StringComparison.Ordinal))
            {
                // Split into parts and join everything from the sixth element (which is the mount point) onward back together
                // This is fine, filepaths are intended to not contain spaces
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Skip(5);
                mountDirs.Add(string.Join(" ", parts));
            }
        }
        return mountDirs;
    }
}
