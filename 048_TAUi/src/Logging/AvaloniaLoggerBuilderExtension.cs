/*
 * Routes Avalonia's internal log messages into NLog. LogToNLog is called on the AppBuilder during
 * startup and replaces Avalonia's global log sink with AvaloniaLogSink. That sink maps each
 * Avalonia level to an NLog level and passes the message template, prefixed with its area, to a
 * single NLog logger.
 */
using Avalonia;
using Avalonia.Logging;
using NLog;

namespace TA.Ui.Logging
{
    public static class AvaloniaLoggingExtensions
    {
        /// <summary>
        /// Use NLog for Avalonia internal logs - by replacing the standard log sink
        /// </summary>
        /// <param name="builder">The original AppBuilder instance.</param>
        /// <returns>The modified AppBuilder instance.</returns>
        public static AppBuilder LogToNLog(this AppBuilder builder)
        {
            // The sink is static and global, so it covers every Avalonia log call made after this
            // point. The builder is returned unchanged so the call can be chained.
            Avalonia.Logging.Logger.Sink = new AvaloniaLogSink();
            return builder;
        }
    }

    internal class AvaloniaLogSink : ILogSink
    {
        private readonly global::NLog.ILogger _logger;

        public AvaloniaLogSink()
        {
            // GetCurrentClassLogger names the logger after this class, so all Avalonia areas share
            // one NLog logger. The area survives only as the text prefix added in Log.
            _logger = LogManager.GetCurrentClassLogger();
        }

        public bool IsEnabled(LogEventLevel level, string area)
        {
            // Avalonia asks this before it builds a message, so it can skip messages whose
            // translated level NLog would filter out.
            return _logger?.IsEnabled(TranslateLogLevel(level)) ?? false;
        }

        public void Log(LogEventLevel level, string area, object source, string messageTemplate)
        {
            _logger?.Log(TranslateLogLevel(level), area + ": " + messageTemplate);
        }

        public void Log(LogEventLevel level, string area, object source, string messageTemplate, params object[] propertyValues)
        {
            // Values are passed to NLog as format arguments for the template. The source object is
            // not forwarded by either overload.
            _logger?.Log(TranslateLogLevel(level), area + ": " + messageTemplate, propertyValues);
        }
        
        private LogLevel TranslateLogLevel(LogEventLevel avaloniaLevel)
        {
            // Verbose maps to Trace, and each other named level maps to its NLog counterpart. Any
            // value outside the six listed falls back to Info.
            return avaloniaLevel switch
            {
                LogEventLevel.Debug => global::NLog.LogLevel.Debug,
                LogEventLevel.Verbose => global::NLog.LogLevel.Trace,
                LogEventLevel.Information => global::NLog.LogLevel.Info,
                LogEventLevel.Warning => global::NLog.LogLevel.Warn,
                LogEventLevel.Error => global::NLog.LogLevel.Error,
                LogEventLevel.Fatal => global::NLog.LogLevel.Fatal,
                _ => global::NLog.LogLevel.Info
            };
        }
    }
}
