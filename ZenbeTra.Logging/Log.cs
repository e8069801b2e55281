using System;

namespace ZenbeTra.Logging
{
    /// <summary>
    /// The ZenbeTra libraries log through this class; it writes to Serilog's shared logger, which
    /// the host configures (sinks, level). Messages take "{0}"-style positional arguments.
    /// </summary>
    public static class Log
    {
        public static void Trace(string message, params object[] args) => Serilog.Log.Verbose(message, args);
        public static void Trace(Exception exception, string message, params object[] args) => Serilog.Log.Verbose(exception, message, args);

        public static void Debug(string message, params object[] args) => Serilog.Log.Debug(message, args);
        public static void Debug(Exception exception, string message, params object[] args) => Serilog.Log.Debug(exception, message, args);

        public static void Info(string message, params object[] args) => Serilog.Log.Information(message, args);
        public static void Info(Exception exception, string message, params object[] args) => Serilog.Log.Information(exception, message, args);

        public static void Warning(string message, params object[] args) => Serilog.Log.Warning(message, args);
        public static void Warning(Exception exception, string message, params object[] args) => Serilog.Log.Warning(exception, message, args);

        public static void Error(string message, params object[] args) => Serilog.Log.Error(message, args);
        public static void Error(Exception exception, string message, params object[] args) => Serilog.Log.Error(exception, message, args);
    }
}
