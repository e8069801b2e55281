using System;
using System.Collections.Generic;
using NLog;
using QuataVik.Infrastructure.Runtime;

namespace QuataVik.Services.Diagnostics;

/// <summary>
/// Provides lightweight trace logging to the TorteRex application data directory.
/// </summary>
public static class LoggerHelper
{
    /// <summary>
    /// Appends a log entry with a timestamp, method name, and joined message text.
    /// </summary>
    /// <param name="messages">Message fragments to join.</param>
    /// <param name="methodName">Method name recorded in the log.</param>
    public static void Log(IEnumerable<string> messages, string methodName)
    {
        try
        {
            // The folder is created on demand, so the first log call works on a fresh install.
            string logDir = AppPathResolver.GetAppDataRoot(); // Путь к папке
            if (!System.IO.Directory.Exists(logDir))
            {
                System.IO.Directory.CreateDirectory(logDir); // Создаем папку, если её нет
            }

            string logFilePath = System.IO.Path.Combine(logDir, "log.txt"); // Полный путь к файлу
            
            // The newline is written before each entry, so the file starts with a blank line and
            // never ends with a trailing one.
            System.IO.File.AppendAllText(logFilePath, Environment.NewLine);
            // Fragments are joined with commas; an empty sequence still writes the timestamp and
            // method name.
            System.IO.File.AppendAllText(logFilePath, FormatLogMessage(methodName, string.Join(",", messages)));
        }
        catch (Exception ex)
        {
            // Logging failures go to the console only and never propagate to the caller.
            Console.WriteLine(ex);
        }
    }

    private static string FormatLogMessage(string methodName, string message)
    {
        return $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {methodName} - {message}";
    }
}
