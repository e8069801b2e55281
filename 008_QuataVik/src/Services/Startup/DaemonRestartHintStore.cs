/*
 * Passes a one-shot "daemon restart requested" signal from one process run to the next through a
 * marker file. The file holds a Unix-seconds timestamp and sits in the parent of the executable's
 * directory. MarkDaemonRestartRequested writes the marker. TryConsumeDaemonRestartHint reads it,
 * deletes it, and reports whether it is at most 15 minutes old. Both methods swallow every
 * exception, so any file failure just means no hint.
 */
using System;
using System.IO;

namespace QuataVik.Services.Startup
{
    internal static class DaemonRestartHintStore
    {
        private const string MarkerFileName = ".daemon-restart.hint";
        /// <summary>
        /// Inclusive limit: with a marker at 1000 s, a consume at 1900 s gives an age of 900 s and
        /// returns true, while a consume at 1901 s returns false.
        /// </summary>
        private static readonly TimeSpan MaxHintAge = TimeSpan.FromMinutes(15);

        public static void MarkDaemonRestartRequested()
        {
            try
            {
                var markerPath = GetMarkerPath();
                if (string.IsNullOrWhiteSpace(markerPath))
                {
                    return;
                }

                var directory = Path.GetDirectoryName(markerPath);
                if (!string.IsNullOrWhiteSpace(directory))
                {
                    _ = Directory.CreateDirectory(directory);
                }

                File.WriteAllText(markerPath, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            }
            catch (Exception)
            {
                // Best-effort signal; startup will still continue normally if file access fails.
            }
        }

        public static bool TryConsumeDaemonRestartHint()
        {
            try
            {
                var markerPath = GetMarkerPath();
                if (string.IsNullOrWhiteSpace(markerPath) || !File.Exists(markerPath))
                {
                    return false;
                }

                var markerInfo = new FileInfo(markerPath);
                var raw = File.ReadAllText(markerPath).Trim();
                // The file is deleted before the age check, so a stale or unparsable marker is
                // still consumed and never read again.
                File.Delete(markerPath);

                DateTimeOffset markerTime;
                if (long.TryParse(raw, out var unixSeconds))
                {
                    markerTime = DateTimeOffset.FromUnixTimeSeconds(unixSeconds);
                }
                else
                {
                    // When the content is not an integer, the FileInfo's last write time is used
                    // as the marker time instead.
                    markerTime = new DateTimeOffset(markerInfo.LastWriteTimeUtc, TimeSpan.Zero);
                }

                // A timestamp in the future is clamped to now, giving an age of zero, so the hint
                // counts as fresh.
                if (markerTime > DateTimeOffset.UtcNow)
                {
                    markerTime = DateTimeOffset.UtcNow;
                }

                return (DateTimeOffset.UtcNow - markerTime) <= MaxHintAge;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the process path, its directory or that directory's parent is missing.
        /// For example, /opt/app/bin/app gives /opt/app/.daemon-restart.hint.
        /// </summary>
        private static string? GetMarkerPath()
        {
            var processPath = Environment.ProcessPath;
            if (string.IsNullOrWhiteSpace(processPath))
            {
                return null;
            }

            var processDir = Path.GetDirectoryName(processPath);
            if (string.IsNullOrWhiteSpace(processDir))
            {
                return null;
            }

            var parentDir = Directory.GetParent(processDir)?.FullName;
            if (string.IsNullOrWhiteSpace(parentDir))
            {
                return null;
            }

            return Path.Combine(parentDir, MarkerFileName);
        }
    }
}
