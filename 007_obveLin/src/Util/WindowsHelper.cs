/*
 * Provides drive-letter helpers that work on Windows only. The thumbnail-registry and process
 * methods return fixed values or do nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Collections.Generic;

namespace obveLin.Util;

public static class WindowsHelper
{
    public static bool IsOSWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    public static List<char> UnusedDriveLetters()
    {
        // Returns an empty list on other platforms, so callers never need to check the OS
        // themselves.
        if (!IsOSWindows)
        {
            return [];
        }

        var driveInfoList = DriveInfo.GetDrives();

        var unusedDriveLetters = new List<char>();

        for (var i = 0; i < 26; ++i) // 0 - A, ..., 25 - Z
        {
            var driveLetter = (char)('A' + i);

            // A letter counts as free when no drive's root name starts with it, compared
            // case-insensitively. With drives C:\ and D:\ present, the result runs A, B, E through
            // Z in alphabetical order.
            if (driveInfoList.All(d => !d.Name.StartsWith(driveLetter.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                unusedDriveLetters.Add(driveLetter);
            }
        }

        return unusedDriveLetters;
    }

    /// <summary>
    /// For example, 'e' becomes "E:\" on Windows, where the directory separator is a backslash.
    /// </summary>
    public static string AbsolutePathToDrive(char driveLetter)
    {
        // Windows-only
        return $"{driveLetter.ToString().ToUpperInvariant()}:{Path.DirectorySeparatorChar}";
    }

    [SupportedOSPlatform(platformName: "windows")]
    public static bool HasThumbnailDisablingRegistryKeys()
    {
        return false;
    }

    [SupportedOSPlatform(platformName: "windows")]
    public static bool SetThumbnailDisablingRegistryKeys()
    {
        return false;
    }

    [SupportedOSPlatform(platformName: "windows")]
    public static bool UnsetThumbnailDisablingRegistryKeys()
    {
        return true;
    }

    public static void SoftKillProcess(Process process)
    {
    }
}
