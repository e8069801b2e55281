/*
 * Writes timestamped, tagged log lines to both stdout and a log file that is created lazily. When
 * the file grows past a size limit, it is renamed to a timestamped ".backup" file and the oldest
 * backups are deleted. Any write, flush or rotate error drops the file writer. The next call then
 * recreates the writer, so logging carries on instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

public static class Logger
{
    private static StreamWriter? _currentLogFile = null;
    private static readonly StreamWriter _stdOutWriter = new(Console.OpenStandardOutput());
    private static readonly object WriteLock = new();
    private static readonly object CreateLock = new();
    /// <summary>
    /// Read once at type initialisation. For example, LOG_LEVEL=warning suppresses Debug and
    /// Information messages, and an unset or unparsable value gives Information.
    /// </summary>
    public static readonly LogLevel MinimumLogLevel = Environment.GetEnvironmentVariable("LOG_LEVEL")?.ToLogLevel() ?? LogLevel.Information;

    private static LogLevel ToLogLevel(this string enumString)
    {
        // The parse ignores case, so "Warning" and "warning" both work.
        if (!Enum.TryParse<LogLevel>(enumString, true, out var level))
            return LogLevel.Information; // Default level if parsing fails
        return level;
    }

    [Conditional("DEBUG")]
    private static void WriteToDebugListeners(string message)
    {
    }

    public static void SetLogSize(int sizeMB, int count)
    {
        LogRotationFileCount = count;
        // The multiplication runs in long to avoid int overflow. For example, 20 gives 20 × 1024 ×
        // 1024 = 20,971,520 bytes.
        MaxLogFileSize = sizeMB * 1024L * 1024L;
    }

    private static void CreateLogFile()
    {
        // Already covered by this ordering of steps
        if (_currentLogFile != null) return;

        // Create directory
        if (!Directory.Exists(Locations.LogDirectory))
        {
            try
            {
                Directory.CreateDirectory(Locations.LogDirectory);
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Create file
        try
        {
            // The file is opened in append mode, so a restart continues the existing log rather
            // than truncating it.
            _currentLogFile = new StreamWriter(Locations.LogPath, true);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <param name="message">Content of log message</param>
    /// <param name="level">Log level - messages below the LOG_LEVEL environment variable are suppressed</param>
    /// <param name="sink">Optional StreamWriter target, defaults to <c>_currentLogFile</c></param>
    /// <param name="tag">Tag identifying message source</param>
    private static void WriteMessage(string message, LogLevel level, StreamWriter? sink, string tag = "GUI")
    {
        if (level < MinimumLogLevel)
            return; // Silently exit
        if (message == null)
            return;

        // CreateLock serialises lazy creation, so two threads cannot both open a writer on the
        // same file.
        lock (CreateLock)
        {
            if (sink == null)
            {
                try
                {
                    CreateLogFile();
                }
                catch (Exception)
                {
                    // If the file cannot be created, the message is dropped entirely and is not
                    // written to stdout either.
                    return;
                }
            }
        }

        // This check applies even when an explicit sink is given, so nothing is written without an
        // open log file.
        if (_currentLogFile == null)
            return;

        var messageTimestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffz", CultureInfo.InvariantCulture);
        var levelString = level.ToString().ToLowerInvariant();
        // Each line of a multi-line message gets its own prefix. For example, "a\nb" produces two
        // lines that share the same timestamp, tag and level.
        var messages = message.Replace("\\r\\n", "\\n").Split('\n').Select(s =>
            $"{messageTimestamp} [{tag}][{levelString}]: {s.Trim()}");

        // WriteLock keeps the lines of one message together, and keeps rotation from swapping the
        // writer in the middle of a write.
        lock (WriteLock)
        {
            foreach (var m in messages)
            {
                try
                {
                    (sink ?? _currentLogFile)?.WriteLine(m);
                }
                catch (Exception e)
                {
                    // Dropping the writer makes the next WriteMessage call reopen the file through
                    // CreateLogFile. Stdout output continues regardless.
                    DropLogFile(e);
                }

                _stdOutWriter.WriteLine(m);
            }

            try
            {
                (sink ?? _currentLogFile)?.Flush();
            }
            catch (Exception e)
            {
                DropLogFile(e);
            }

            _stdOutWriter.Flush();

            try
            {
                // Rotation runs after the flush, so the stream length it checks includes this
                // message.
                RotateLogFile();
            }
            catch (Exception e)
            {
                DropLogFile(e);
            }
        }
    }

    private static void DropLogFile(Exception e)
    {
        try
        {
            _currentLogFile?.Dispose();
        }
        catch (Exception)
        {
        }

        _currentLogFile = null;
    }

    private static int LogRotationFileCount = 10;
    private static long MaxLogFileSize = 20 * 1024 * 1024; // 20 MB

    private static void RotateLogFile()
    {
        if (_currentLogFile == null) return;
        // Size is measured on the underlying stream. With the default limit, rotation starts on
        // the first write that pushes the file past 20,971,520 bytes.
        if (_currentLogFile.BaseStream.Length <= MaxLogFileSize) return;
        _currentLogFile.Flush();
        _currentLogFile.Close();
        var renameTo =  Locations.LogPath;
        try
        {
            try
            {
                // The backup name carries a sortable UTC timestamp, and the move overwrites any
                // file of the same name.
                File.Move(Locations.LogPath, Locations.LogPath + "." + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss.fff", CultureInfo.InvariantCulture) + ".backup", true);
            }
            catch (FileNotFoundException)
            {
                // If there was no file to move, the code starts a fresh, truncated log and skips
                // backup cleanup.
                _currentLogFile = new StreamWriter(Locations.LogPath, false);
                return;
            }
            catch (Exception)
            {
                // The file is probably open somewhere else, even though StreamWriter says it has closed, so reopen and append
                try
                {
                    _currentLogFile = new StreamWriter(Locations.LogPath, true);
                    return;
                }
                catch (Exception)
                {
                    // That failed... best thing to do is log to a fresh timestamped file, so the user can find it, and hope the problem goes away
                    renameTo = Locations.LogPath + "." + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss.fff", CultureInfo.InvariantCulture) + ".backup";
                }
            }

            // Clean up old files
            var backupFiles = Directory.GetFiles(Locations.LogDirectory, "*.backup");
            if (backupFiles.Length != 0)
            {
                // The fixed-width "yyyyMMdd-HHmmss.fff" stamp makes a descending ordinal sort
                // newest-first. Everything after the first LogRotationFileCount entries (10 by
                // default) is deleted.
                foreach (var file in backupFiles.OrderByDescending(f => f, StringComparer.Ordinal).Skip(LogRotationFileCount))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        // failed for this one, don't care, just move on
                    }
                }
            }
        }
        catch (Exception)
        {
            // Nothing to be done about it, just ignore it
        }

        // Normally this reopens a truncated file at the main log path. In the fallback case,
        // logging continues in the timestamped file instead.
        _currentLogFile = new StreamWriter(renameTo, false);
    }

    public static void Log(string message, LogLevel level = LogLevel.Debug, string tag = "GUI")
    {
        // The default level is Debug, so under the default minimum of Information, calls that omit
        // the level are suppressed.
        WriteMessage(message ?? "", level, null, tag);
    }
}
