using System;
using NLog;

namespace TA.Ui.Common.Support;

/// <summary>
/// Logging for the code that runs outside DI (start, stop, tray and windows), through NLog with the
/// NLog.config beside the program.
/// </summary>
public static class LoggerHelper
{
    private static readonly Logger Logger = LogManager.GetLogger("TA.Ui");
    private static long _startTicks;

    /// <summary>
    /// Logs the start; startTicks is Environment.TickCount64 at start, so the stop can log the run time.
    /// </summary>
    public static void InitProgram(long startTicks)
    {
        _startTicks = startTicks;
        Logger.Info($"Запуск {TA.Constants.Global.AgentAppName}. Версия: {TA.Services.AgentActualVersion.Version}. ОС: {Environment.OSVersion}");
    }

    /// <summary>
    /// Logs the stop and flushes the log.
    /// </summary>
    public static void CloseProgram()
    {
        Logger.Info($"Завершение работы. Время работы: {TimeSpan.FromMilliseconds(Environment.TickCount64 - _startTicks)}");
        LogManager.Shutdown();
    }

    public static void LogInfo(string message)
    {
        Logger.Info(message);
    }

    public static void LogErrorOfWork(Exception exception, string? message = null)
    {
        Logger.Error(exception, message ?? exception.Message);
    }
}
