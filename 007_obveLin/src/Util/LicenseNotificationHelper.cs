/*
 * Tracks when the user dismissed a license-renewal notice by keeping a timestamp in a file, and
 * uses that file to decide whether to show the notice again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using obveLin.Models;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

public static class LicenseNotificationHelper
{
    public static async Task DismissLicenseNotificationAsync()
    {
        try
        {
            // Ensure directory exists
            var directory = Path.GetDirectoryName(Locations.LicenseDismissedFilePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Write current timestamp
            await File.WriteAllTextAsync(Locations.LicenseDismissedFilePath, DateTime.UtcNow.ToString("o"));
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to save license notification dismissal: " + ex.Message, LogLevel.Warning);
        }
    }

    public static bool ShouldShowLicenseNotification(LicenseExpiryStatus expiryStatus)
    {
        // If license doesn't need renewal, don't show
        if (!expiryStatus.ShouldRenew)
            return false;
        // An expired license shows the notice every time and ignores any dismissal.
        if (expiryStatus == LicenseExpiryStatus.EXPIRED)
            return true;

        try
        {
            // Check if dismissal file exists
            if (!File.Exists(Locations.LicenseDismissedFilePath))
                return true;

            // Read dismissal timestamp
            var dismissedTimestampString = File.ReadAllText(Locations.LicenseDismissedFilePath);
            if (!DateTime.TryParse(dismissedTimestampString,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind,
                    out var dismissedTime))
            {
                Logger.Log("Failed to parse license notification dismissal date: '" + dismissedTimestampString + "'", LogLevel.Warning);
                // ShouldRenew is always true at this point, so an unreadable timestamp shows the
                // notice.
                return expiryStatus.ShouldRenew;
            }

            // Check if more than 7 days have passed
            var daysSinceDismissal = (DateTime.UtcNow - dismissedTime).TotalDays;
            // A dismissal from 8 days ago gives 8 > 7, so the notice shows. At exactly 7.0 days it
            // stays hidden.
            return daysSinceDismissal > 7;
        }
        catch (Exception ex)
        {
            Logger.Log("Failed to read license notification dismissal: " + ex.Message, LogLevel.Warning);
            // If we can't read the file, show the notification
            return expiryStatus.ShouldRenew;
        }
    }
}
