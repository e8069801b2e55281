using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

/// <summary>
/// Helper class for update notification dismissal and version skip logic
/// </summary>
public static class UpdateNotificationHelper
{
    /// <summary>
    /// Default dismissal duration in seconds (24 hours)
    /// </summary>
    private const int DefaultDismissalDurationSeconds = 24 * 60 * 60; // 24 hours

    /// <summary>
    /// Update check interval in seconds (24 hours)
    /// </summary>
    public const int CheckIntervalSeconds = 24 * 60 * 60; // 24 hours

    /// <summary>
    /// Tag name for the update-available state
    /// </summary>
    public const string UpdateAvailableTag = "update-available";

    /// <summary>
    /// Saves the dismissal timestamp for the update notification
    /// </summary>
    public static async Task DismissUpdateNotificationAsync()
    {
        await DismissUpdateNotificationAsync(DefaultDismissalDurationSeconds);
    }

    /// <summary>
    /// Saves the dismissal timestamp with a custom duration
    /// </summary>
    /// <param name="durationSeconds">How long the dismissal should last in seconds</param>
    public static async Task DismissUpdateNotificationAsync(int durationSeconds)
    {
        // Errors are logged and swallowed, so a failed save just means the notice shows again
        // later.
        try
        {
            var directory = Path.GetDirectoryName(Locations.UpdateDismissedFilePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            // Stored as "roundtrip-UTC-timestamp|seconds", for example "…Z|86400". The reader
            // below expects this layout.
            var dismissalInfo = $"{DateTime.UtcNow:o}|{durationSeconds}";
            await File.WriteAllTextAsync(Locations.UpdateDismissedFilePath, dismissalInfo);
            Logger.Log($"Update notification dismissed for {durationSeconds} seconds", LogLevel.Information, "GUI");
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to save update notification dismissal: " + ex.Message, LogLevel.Warning, "GUI");
        }
    }

    /// <summary>
    /// Checks if the update notification should be shown based on dismissal timestamp
    /// </summary>
    /// <returns>True if the update notification should be shown, false otherwise</returns>
    public static bool ShouldShowUpdateNotification()
    {
        try
        {
            if (!File.Exists(Locations.UpdateDismissedFilePath))
            {
                // Every failure path returns true, so the notice is shown rather than lost.
                return true; // No dismissal file, show notification
            }

            var dismissalContent = File.ReadAllText(Locations.UpdateDismissedFilePath);
            string dismissalTimestamp;
            var dismissalDuration = DefaultDismissalDurationSeconds;

            // Handle both new format (timestamp|duration) and old format (just timestamp)
            if (dismissalContent.Contains("|"))
            {
                var parts = dismissalContent.Split('|');
                dismissalTimestamp = parts[0];
                // A duration that is missing or not a number falls back to the 24-hour default.
                if (parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedDuration))
                {
                    dismissalDuration = parsedDuration;
                }
            }
            else
            {
                // Old format - just timestamp, use default duration
                dismissalTimestamp = dismissalContent;
            }

            // Parse the timestamp (round-trip format expected)
            if (!DateTime.TryParse(dismissalTimestamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dismissalDate))
            {
                Logger.Log($"Failed to parse update notification dismissal date: '{dismissalTimestamp}'", LogLevel.Warning, "GUI");
                return true; // Show notification if we can't parse the dismissal date
            }

            // Check if dismissal duration has passed based on UTC time
            // Use Kind to determine how to normalize the timestamp
            var dismissalUtc = dismissalDate.Kind == DateTimeKind.Utc 
                ? dismissalDate 
                : dismissalDate.ToUniversalTime();
            var timeSinceDismissal = DateTime.UtcNow - dismissalUtc;
            // Strictly greater: at exactly the duration the notice stays hidden. A negative
            // duration means it always shows.
            return timeSinceDismissal.TotalSeconds > dismissalDuration;
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to read update notification dismissal: " + ex.Message, LogLevel.Warning, "GUI");
            return true; // Show notification if we can't read the dismissal file
        }
    }

    /// <summary>
    /// Saves a version that should be permanently skipped
    /// </summary>
    /// <param name="version">The version to skip</param>
    public static async Task SkipVersionAsync(string version)
    {
        try
        {
            var directory = Path.GetDirectoryName(Locations.UpdateSkippedVersionFilePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            // Overwrites any earlier entry, so only the most recent skipped version is remembered.
            await File.WriteAllTextAsync(Locations.UpdateSkippedVersionFilePath, version);
            Logger.Log($"Skipped update version: {version}", LogLevel.Information, "GUI");
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to save skipped version: " + ex.Message, LogLevel.Warning, "GUI");
        }
    }

    /// <summary>
    /// Checks if the given version has been skipped by the user
    /// </summary>
    /// <param name="version">The version to check</param>
    /// <returns>True if the version has been skipped, false otherwise</returns>
    public static bool IsVersionSkipped(string version)
    {
        try
        {
            if (!File.Exists(Locations.UpdateSkippedVersionFilePath))
            {
                return false;
            }

            var skippedVersion = File.ReadAllText(Locations.UpdateSkippedVersionFilePath).Trim();
            // Comparison ignores case. Trim covers newlines added if the file was edited by hand.
            return string.Equals(skippedVersion, version, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to read skipped version: " + ex.Message, LogLevel.Warning, "GUI");
            return false;
        }
    }
}
