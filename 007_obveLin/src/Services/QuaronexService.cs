/*
 * Talks to mounted filesystems through extended attributes and prepares the application's local
 * directories. GetXAttr reads an attribute in two calls, a size query and a data read; when the
 * attribute is missing it first writes a marker value and re-reads, treating a returned marker as
 * absence. The cache resets and the favorites request build on this: resets write a fixed value to
 * one control attribute, while favorites polls GetXAttr until a value appears. The directory
 * helpers create or delete the metadata and disk cache locations, falling back to default paths
 * and recording the error on the configuration when a configured path cannot be created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Threading;
using obveLin.Models;
using obveLin.Util;
using Microsoft.Extensions.Logging;

namespace obveLin.Services;

public class ExistingMiraVioProcessException : Exception
{
    public ExistingMiraVioProcessException(string message) : base(message)
    {
    }
}

public partial class QuaronexService : IQuaronexService
{
    /// <summary>
    /// Errno reported for a missing attribute; macOS and Linux use different numbers, and every
    /// absence check below compares against it.
    /// </summary>
    private static readonly int ENOATTR = OperatingSystem.IsMacOS() ? 93 : 61; // Linux calls it ENODATA

    /// <summary>
    /// Returns the attribute bytes, an empty array for a zero-length value, or null when the
    /// attribute is absent; any other errno raises IOException.
    /// </summary>
    public static byte[]? GetXAttr(string path, string attributeName, bool followSymlinks = true)
    {
        // Marker written when the first size query fails; reading it back unchanged means nothing
        // supplied a real value.
        var invalidValue = "om:INVALID"u8.ToArray();

        Logger.Log($"[{nameof(GetXAttr)}]: attribute '{attributeName}' run on '{path}'", LogLevel.Debug);
        // Options is 1 when symlinks should not be followed and 0 otherwise, and it is passed to
        // every get, set and remove call.
        var options = !followSymlinks ? 1 : 0;

        // A null buffer with size 0 asks only for the value length; the errno is captured at once
        // because later calls overwrite it.
        var bufferSize = getxattr(path, attributeName, null, 0, 0, options);
        var sizeError = bufferSize < 0 ? Marshal.GetLastWin32Error() : 0;
        bool isTemporaryRead = false;

        if (bufferSize < 0)
        {
            // If writing the marker succeeds the size is queried again; if writing fails, the
            // first errno is kept and handled below.
            if (setxattr(path, attributeName, invalidValue, (ulong)invalidValue.Length, 0, options) >= 0)
            {
                bufferSize = getxattr(path, attributeName, null, 0, 0, options);
                if (bufferSize < 0) sizeError = Marshal.GetLastWin32Error();
                // Only attributes whose name contains RemoteCopy have the written marker removed
                // again after the read.
                if (attributeName.Contains("RemoteCopy"))
                {
                    isTemporaryRead = true;
                }
            }
        }

        if (bufferSize < 0)
        {
            var lastError = sizeError;
            if (lastError == ENOATTR)
            {
                Logger.Log($"[{nameof(GetXAttr)}] ENOATTR: attribute '{attributeName}' does not exist on '{path}'",
                    LogLevel.Debug);
                if (isTemporaryRead) removexattr(path, attributeName, options);
                return null;
            }
            throw new IOException($"Failed to read extended attribute '{attributeName}' from '{path}': errno {lastError}");
        }

        Logger.Log($"[{nameof(GetXAttr)}] attribute '{attributeName}' on '{path}' has size: {bufferSize}", LogLevel.Debug);

        if (bufferSize == 0)
        {
            if (isTemporaryRead) removexattr(path, attributeName, options);
            return [];
        }

        // The buffer is sized from the earlier query; the data read may return fewer bytes, and
        // only len bytes are copied out at the end.
        var buffer = new byte[bufferSize];
        var len = getxattr(path, attributeName, buffer, (ulong)bufferSize, 0, options);

        if (isTemporaryRead) removexattr(path, attributeName, options);

        if (len < 0)
        {
            var lastError = Marshal.GetLastWin32Error();
            if (lastError == ENOATTR)
            {
                Logger.Log($"[{nameof(GetXAttr)}] ENOATTR on data read: attribute '{attributeName}' rejected/absent on '{path}'",
                    LogLevel.Debug);
                if (isTemporaryRead) removexattr(path, attributeName, options);
                return null;
            }
            throw new IOException($"Failed to read extended attribute data for '{attributeName}' from '{path}': errno {lastError}");
        }

        // A value of exactly the marker bytes means the marker was read back, so it is removed
        // whatever the attribute name and treated as absent.
        if (len == invalidValue.Length && buffer.AsSpan().StartsWith(invalidValue))
        {
            removexattr(path, attributeName, options);
            Logger.Log($"[{nameof(GetXAttr)}] ENOATTR: attribute '{attributeName}' does not exist on '{path}'",
                LogLevel.Debug);
            return null;
        }

        var trimmedArray = new byte[(int)len];
        Array.Copy(buffer, trimmedArray, (int)len);

        return trimmedArray;
    }

    private static void sendCacheResetUnix(string mountPath, byte[] xattrValue)
    {
        Logger.Log(
            $"attempting to setxattr(\"{mountPath}\", \"{"user.om.dircacheReset"}\", {xattrValue})",
            LogLevel.Trace);

        // Options is fixed at 1 here, matching followSymlinks false; the return value is only
        // logged, so a failed reset is not reported to callers.
        var setxattrReturn = setxattr(mountPath, "user.om.dircacheReset", xattrValue,
            (ulong)xattrValue.ToArray().Length, 0, 1);

        Logger.Log(
            $"setxattr(\"{mountPath}\", \"{"user.om.dircacheReset"}\", {xattrValue}) returned {setxattrReturn}",
            LogLevel.Trace);
    }

    private static bool sendAddToFavorites(string mountPath)
    {
        Logger.Log(
            $"Attempting to add mount to Favorites(\"{mountPath}\", \"{"user.om.addMountToFavorites"}\"",
            LogLevel.Trace);
        // Polls up to 10 times one second apart, giving up after about ten seconds; any non-null
        // value, even an empty one, counts as success, and read errors are logged and retried.
        for (var i = 0; i < 10; i++)
        {
            try
            {
                if (GetXAttr(mountPath, "user.om.addMountToFavorites",
                        followSymlinks: false) != null)
                {
                    Logger.Log("Mount successfully added to Favorites",
                        LogLevel.Trace);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log("Error checking Favorites attribute: " + e.Message,
                    LogLevel.Debug);
            }

            Thread.Sleep(TimeSpan.FromSeconds(1));
        }

        Logger.Log("Mount not added to Favorites before time out",
            LogLevel.Warning);
        return false;
    }


    public static void InvalidateBucketCache(string mountPath)
    {
        // Both cache operations write to the same reset attribute and differ only in the value:
        // lowercase here, uppercase in ClearBucketCache.
        var value = "buckettree"u8.ToArray();
        sendCacheResetUnix(mountPath, value);
    }

    public static void ClearBucketCache(string mountPath)
    {
        var value = "BUCKETTREE"u8.ToArray();
        sendCacheResetUnix(mountPath, value);
    }

    public static bool AddToUserFavorites(string mountPath)
    {
        return sendAddToFavorites(mountPath);
    }

    public static void DeleteCacheDirectories(string metadataCacheLocation, string diskCacheLocation)
    {
        // The metadata cache is emptied through PathUtil, while the disk cache directory is
        // deleted recursively and only if it exists.
        PathUtil.DeleteDirectoryContents(metadataCacheLocation);

        if (Directory.Exists(diskCacheLocation))
        {
            Directory.Delete(diskCacheLocation, true);
        }
    }

    public static void CreateAppDirectories(string metadataCacheLocation, string diskCacheLocation)
    {
        // Null cache locations fall back to the defaults from Locations.
        var directories = new List<string>(5)
        {
            Locations.LocalApplicationStorage,
            Locations.DefaultCredsDirectory,
            Locations.ActiveCredsDirectory,
            metadataCacheLocation ?? Locations.DefaultMetadataCacheLocation,
            diskCacheLocation ?? Locations.DefaultDiskCacheLocation,
        };
        foreach (var dir in directories)
        {
            try
            {
                Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                // The first directory that fails stops the loop and its path goes into the
                // wrapping IOException; directories created before it remain.
                throw new IOException("Error creating local application storage directory at " + dir, ex);
            }
        }
    }

    public static MountsConfiguration CreateCacheDirectories(MountsConfiguration mountsConfig,
        string? fallbackMetaCachePath = null, string? fallbackDiskCachePath = null)
    {
        try
        {
            Directory.CreateDirectory(mountsConfig.MetadataCacheLocation);
        }
        catch (Exception ex)
        {
            var configPath = mountsConfig.MetadataCacheLocation;
            var fallbackPath = fallbackMetaCachePath ?? Locations.DefaultMetadataCacheLocation;
            Logger.Log($"Couldn't create metadata cache directory at " +
                       $"'{configPath}': {ex.Message}. " +
                       $"Reverting configuration to fallback path '{fallbackPath}'", LogLevel.Warning);
            // The configuration is changed in place to the fallback path; creating the fallback is
            // not guarded, so a failure there propagates to the caller.
            mountsConfig.MetadataCacheLocation = fallbackPath;
            Directory.CreateDirectory(fallbackPath);
            // The failure is recorded in DataErrors, wrapping the original exception, instead of
            // being thrown.
            mountsConfig.DataErrors.Add(ExceptionDispatchInfo.Capture(
                new Exception($"Failed to create metadata cache directory at " +
                              $"'{configPath}': \n{ex.Message}\n\n" +
                              $"Using fallback path '{fallbackPath}'",
                    ex)
            ));
        }

        try
        {
            Directory.CreateDirectory(mountsConfig.CacheOptions.DiskCacheLocation);
        }
        catch (Exception ex)
        {
            var configPath = mountsConfig.CacheOptions.DiskCacheLocation;
            var fallbackPath = fallbackDiskCachePath ?? Locations.DefaultDiskCacheLocation;
            Logger.Log($"Couldn't create disk cache directory at " +
                       $"'{configPath}': {ex.Message}. " +
                       $"Reverting configuration to fallback path '{fallbackPath}'", LogLevel.Warning);
            // Same fallback handling as the metadata cache, applied to the disk cache location in
            // CacheOptions.
            mountsConfig.CacheOptions.DiskCacheLocation = fallbackPath;
            Directory.CreateDirectory(fallbackPath);
            mountsConfig.DataErrors.Add(ExceptionDispatchInfo.Capture(
                new Exception($"Failed to create disk cache directory at " +
                              $"'{configPath}': \n{ex.Message}\n\n" +
                              $"Using fallback path '{fallbackPath}'",
                    ex)
            ));
        }

        return mountsConfig;
    }
}
