/*
 * Wraps an NLog Logger so that every write carries a DeviceLogPath property, made of the logger
 * name optionally followed by the calling member's name. A FastLog is built either from a type or
 * by wrapping an existing logger. For a type, its full name with '+' replaced by '.' names both
 * the logger and the path prefix. For a wrapped logger, the logger's name is the prefix. Every
 * level method on FastLog and on the FastLogSite returned by Here() ends in Write, which builds
 * and logs one LogEventInfo.
 */
using System.Runtime.CompilerServices;
using NLog;

namespace QuataVik.Services.Logging;

public sealed class FastLog
{
    private readonly Logger _logger;
    /// <summary>
    /// This is the base of the DeviceLogPath value, and ComposePath appends a member name to it.
    /// </summary>
    private readonly string _pathPrefix;

    private FastLog(Logger logger, string pathPrefix)
    {
        _logger = logger;
        _pathPrefix = pathPrefix;
    }

    public static FastLog For<T>()
    {
        return For(typeof(T));
    }

    public static FastLog For(Type type)
    {
        // For example, a nested type whose FullName is "A.B.Outer+Inner" names both the logger and
        // the prefix "A.B.Outer.Inner".
        var loggerName = ResolveLoggerName(type);
        return new FastLog(LogManager.GetLogger(loggerName), loggerName);
    }

    /// <summary>
    /// The prefix is the wrapped logger's own name, so classes that use GetCurrentClassLogger() get
    /// their class name as the path.
    /// </summary>
    public static FastLog Wrap(Logger logger)
    {
        if (logger is null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        return new FastLog(logger, logger.Name);
    }

    /// <summary>
    /// The conversion goes through Wrap, so converting a null Logger also throws
    /// ArgumentNullException.
    /// </summary>
    public static implicit operator FastLog(Logger logger) => Wrap(logger);

    /// <summary>
    /// When the argument is omitted, CallerMemberName fills memberName with the calling member. The
    /// returned site writes through this instance with that name appended to the path.
    /// </summary>
    public FastLogSite Here([CallerMemberName] string memberName = "") => new(this, memberName);

    public void Trace(string message, params object?[] args) => Write(LogLevel.Trace, null, message, args, null);
    public void Debug(string message, params object?[] args) => Write(LogLevel.Debug, null, message, args, null);
    public void Info(string message, params object?[] args) => Write(LogLevel.Info, null, message, args, null);
    public void Warn(string message, params object?[] args) => Write(LogLevel.Warn, null, message, args, null);
    public void Error(string message, params object?[] args) => Write(LogLevel.Error, null, message, args, null);
    public void Fatal(string message, params object?[] args) => Write(LogLevel.Fatal, null, message, args, null);

    public void Trace(Exception exception, string message, params object?[] args) => Write(LogLevel.Trace, exception, message, args, null);
    public void Debug(Exception exception, string message, params object?[] args) => Write(LogLevel.Debug, exception, message, args, null);
    public void Info(Exception exception, string message, params object?[] args) => Write(LogLevel.Info, exception, message, args, null);
    public void Warn(Exception exception, string message, params object?[] args) => Write(LogLevel.Warn, exception, message, args, null);
    public void Error(Exception exception, string message, params object?[] args) => Write(LogLevel.Error, exception, message, args, null);
    public void Fatal(Exception exception, string message, params object?[] args) => Write(LogLevel.Fatal, exception, message, args, null);

    /// <summary>
    /// These overloads log the exception's message, or an empty message when the exception is null,
    /// and pass no template arguments.
    /// </summary>
    public void Trace(Exception exception) => Write(LogLevel.Trace, exception, exception?.Message ?? string.Empty, null, null);
    public void Debug(Exception exception) => Write(LogLevel.Debug, exception, exception?.Message ?? string.Empty, null, null);
    public void Info(Exception exception) => Write(LogLevel.Info, exception, exception?.Message ?? string.Empty, null, null);
    public void Warn(Exception exception) => Write(LogLevel.Warn, exception, exception?.Message ?? string.Empty, null, null);
    public void Error(Exception exception) => Write(LogLevel.Error, exception, exception?.Message ?? string.Empty, null, null);
    public void Fatal(Exception exception) => Write(LogLevel.Fatal, exception, exception?.Message ?? string.Empty, null, null);

    internal void Write(LogLevel level, Exception? exception, string message, object?[]? args, string? memberName)
    {
        // Checking the level first means a disabled level allocates no LogEventInfo and no
        // property.
        if (!_logger.IsEnabled(level))
        {
            return;
        }

        // A null message becomes empty, and the arguments are attached only when there is at least
        // one, so otherwise Parameters stays unset.
        var info = new LogEventInfo(level, _logger.Name, message ?? string.Empty)
        {
            Exception = exception
        };

        if (args is { Length: > 0 })
        {
            info.Parameters = args;
        }

        // The path is computed on every write, and without a member name it is just the prefix.
        info.Properties["DeviceLogPath"] = ComposePath(memberName);
        _logger.Log(info);
    }

    private string ComposePath(string? memberName)
    {
        // A member name that is only whitespace counts as absent. Other names are trimmed, so a
        // call made from Send via Here() gives "A.B.Outer.Inner.Send".
        if (string.IsNullOrWhiteSpace(memberName))
        {
            return _pathPrefix;
        }

        return $"{_pathPrefix}.{memberName.Trim()}";
    }

    private static string ResolveLoggerName(Type type)
    {
        var name = type.FullName;
        // FullName is null for some types, such as generic type parameters, so the short name is
        // used for them.
        if (string.IsNullOrWhiteSpace(name))
        {
            name = type.Name;
        }

        return name.Replace('+', '.');
    }

    /// <summary>
    /// This readonly struct holds only the owner and a member name. Its methods mirror FastLog's,
    /// except that they pass that name to Write.
    /// </summary>
    public readonly struct FastLogSite
    {
        private readonly FastLog _owner;
        private readonly string? _memberName;

        internal FastLogSite(FastLog owner, string? memberName)
        {
            _owner = owner;
            _memberName = memberName;
        }

        public void Trace(string message, params object?[] args) => _owner.Write(LogLevel.Trace, null, message, args, _memberName);
        public void Debug(string message, params object?[] args) => _owner.Write(LogLevel.Debug, null, message, args, _memberName);
        public void Info(string message, params object?[] args) => _owner.Write(LogLevel.Info, null, message, args, _memberName);
        public void Warn(string message, params object?[] args) => _owner.Write(LogLevel.Warn, null, message, args, _memberName);
        public void Error(string message, params object?[] args) => _owner.Write(LogLevel.Error, null, message, args, _memberName);
        public void Fatal(string message, params object?[] args) => _owner.Write(LogLevel.Fatal, null, message, args, _memberName);

        public void Trace(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Trace, exception, message, args, _memberName);
        public void Debug(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Debug, exception, message, args, _memberName);
        public void Info(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Info, exception, message, args, _memberName);
        public void Warn(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Warn, exception, message, args, _memberName);
        public void Error(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Error, exception, message, args, _memberName);
        public void Fatal(Exception exception, string message, params object?[] args) => _owner.Write(LogLevel.Fatal, exception, message, args, _memberName);

        public void Trace(Exception exception) => _owner.Write(LogLevel.Trace, exception, exception?.Message ?? string.Empty, null, _memberName);
        public void Debug(Exception exception) => _owner.Write(LogLevel.Debug, exception, exception?.Message ?? string.Empty, null, _memberName);
        public void Info(Exception exception) => _owner.Write(LogLevel.Info, exception, exception?.Message ?? string.Empty, null, _memberName);
        public void Warn(Exception exception) => _owner.Write(LogLevel.Warn, exception, exception?.Message ?? string.Empty, null, _memberName);
        public void Error(Exception exception) => _owner.Write(LogLevel.Error, exception, exception?.Message ?? string.Empty, null, _memberName);
        public void Fatal(Exception exception) => _owner.Write(LogLevel.Fatal, exception, exception?.Message ?? string.Empty, null, _memberName);
    }
}
