/*
 * Rebuilds the NLog logging rules from a global minimum level plus a JSON object of override
 * levels, replacing every rule the configuration held. Each override key becomes rules in one of
 * three ways: through a DeviceLogDomainCatalog domain, as a "path:" glob checked against each
 * event's path, or as a wildcard logger pattern. Override rules are sorted most specific first,
 * and a non-final catch-all rule for the global level goes after them. Bad levels or bad JSON are
 * reported through the optional warn callback and replaced by defaults rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Filters;
using NLog.Targets;
using LogLevel = NLog.LogLevel;

namespace QuataVik.Services.Logging;

internal static class DeviceLogLevelConfigurator
{
    private const string DefaultLogLevel = "Error";
    private const string DefaultOverridesJson = "{}";
    /// <summary>
    /// Reserved null target for Off levels. It is excluded from the write targets so that a
    /// repeated Apply does not treat it as a sink.
    /// </summary>
    private const string OffSinkTargetName = "__DeviceLogOffSink";
    private const string PathOverridePrefix = "path:";
    /// <summary>
    /// Holds the logger-name fallback once it is computed, so later path rules evaluating the same
    /// event reuse it.
    /// </summary>
    private const string CachedLogPathPropertyName = "__DeviceLogPathCache";

    /// <summary>
    /// Set on an event to give "path:" overrides an explicit path; a non-blank value wins over the
    /// logger name.
    /// </summary>
    internal const string LogPathPropertyName = "DeviceLogPath";

    /// <summary>
    /// Afterwards, ReconfigExistingLoggers makes loggers already handed out re-evaluate the new
    /// rules; the overload below does not do this.
    /// </summary>
    internal static void Apply(string globalLogLevelRaw, string overridesJsonRaw, Action<string>? warn = null)
    {
        var configuration = LogManager.Configuration;
        if (configuration is null)
        {
            warn?.Invoke("NLog configuration is not loaded; skipping device log-level overrides.");
            return;
        }

        Apply(configuration, globalLogLevelRaw, overridesJsonRaw, warn);
        LogManager.ReconfigExistingLoggers();
    }

    internal static void Apply(
        NLog.Config.LoggingConfiguration configuration,
        string globalLogLevelRaw,
        string overridesJsonRaw,
        Action<string>? warn = null)
    {
        // Taken before any override is built, so the null target added during this call is not in
        // the list. The name filter drops one left over from an earlier call.
        var writeTargets = configuration.AllTargets
            .Where(target => !string.Equals(target.Name, OffSinkTargetName, StringComparison.Ordinal))
            .ToList();
        // The clear below has not run yet, so the existing rules stay in place.
        if (writeTargets.Count == 0)
        {
            warn?.Invoke("NLog has no write targets. Device log-level overrides were not applied.");
            return;
        }

        var globalLevel = ParseLogLevel(globalLogLevelRaw, "global LogLevel", warn);
        var overrides = ParseOverrides(overridesJsonRaw, warn);

        configuration.LoggingRules.Clear();

        // This is a stable sort: overrides of equal specificity keep the order in which they were
        // read.
        foreach (var overrideRule in BuildOverrideRules(overrides, writeTargets, configuration, warn)
                     .OrderByDescending(rule => GetPatternSpecificity(rule.Pattern))
                     .ToList())
        {
            configuration.LoggingRules.Add(overrideRule.LoggingRule);
        }

        // The global rule comes last, so it stops nothing and matches only its own levels, which
        // keeps lower levels disabled for loggers no override names.
        configuration.LoggingRules.Add(CreateRule("*", globalLevel, writeTargets, configuration, final: false));
    }

    /// <summary>
    /// Blank input becomes "{}", and a JSON null becomes an empty dictionary. Malformed JSON is
    /// caught and warned about, so one bad edit disables all overrides instead of throwing.
    /// </summary>
    private static IReadOnlyDictionary<string, string> ParseOverrides(string overridesJsonRaw, Action<string>? warn)
    {
        var raw = string.IsNullOrWhiteSpace(overridesJsonRaw) ? DefaultOverridesJson : overridesJsonRaw;
        try
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(raw) ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception ex)
        {
            warn?.Invoke("LogLevelOverridesJson is not valid JSON. Falling back to empty overrides. " + ex.Message);
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Keys are tried in this order: catalog domain, then the "path:" prefix, then any key
    /// containing a wildcard; anything else is warned about and skipped. {"S3.Aws":"Debug"} gives
    /// one final rule for "QuataVik.Services.Storage.Providers.AwsS3.*", while {"S3":"Info"} gives
    /// nine.
    /// </summary>
    private static IReadOnlyList<ResolvedOverrideRule> BuildOverrideRules(
        IReadOnlyDictionary<string, string> overrides,
        IReadOnlyList<Target> writeTargets,
        NLog.Config.LoggingConfiguration configuration,
        Action<string>? warn)
    {
        var rules = new List<ResolvedOverrideRule>();
        foreach (var (rawKey, rawLevel) in overrides)
        {
            if (string.IsNullOrWhiteSpace(rawKey))
            {
                continue;
            }

            var key = rawKey.Trim();
            // The level is parsed before the key is classified, so a bad level is warned about
            // even for a key that is later ignored.
            var level = ParseLogLevel(rawLevel, $"override '{key}'", warn);
            if (DeviceLogDomainCatalog.TryResolvePatterns(key, out var domainPatterns))
            {
                foreach (var pattern in domainPatterns)
                {
                    rules.Add(new ResolvedOverrideRule(
                        pattern,
                        CreateRule(pattern, level, writeTargets, configuration, final: true)));
                }

                continue;
            }

            // A "path:" key yields only a path rule; its logger pattern stays "*" and the glob is
            // checked for each event instead.
            if (TryParsePathOverridePattern(key, out var pathPattern))
            {
                if (string.IsNullOrWhiteSpace(pathPattern))
                {
                    warn?.Invoke($"Ignoring override '{key}': path override pattern is empty.");
                    continue;
                }

                rules.Add(new ResolvedOverrideRule(pathPattern, CreatePathRule(pathPattern, level, writeTargets, configuration)));
                continue;
            }

            // A bare wildcard key acts both ways: "QuataVik.Views.*" gives a final logger-name
            // rule and also a path rule with the same glob.
            if (ContainsWildcard(key))
            {
                rules.Add(new ResolvedOverrideRule(
                    key,
                    CreateRule(key, level, writeTargets, configuration, final: true)));
                rules.Add(new ResolvedOverrideRule(key, CreatePathRule(key, level, writeTargets, configuration)));
                continue;
            }

            warn?.Invoke($"Ignoring unknown log override key '{key}'. Use a known domain key, wildcard override, or path:<glob> override.");
        }

        return rules;
    }

    private static LoggingRule CreateRule(
        string pattern,
        LogLevel minLevel,
        IReadOnlyList<Target> writeTargets,
        NLog.Config.LoggingConfiguration configuration,
        bool final)
    {
        var rule = new LoggingRule
        {
            LoggerNamePattern = pattern,
            Final = final
        };

        // Off routes every level to the null target instead of the write targets. As a final rule
        // it silences the matching loggers and stops later rules.
        if (minLevel == LogLevel.Off)
        {
            var nullTarget = EnsureOffSinkTarget(configuration);
            rule.Targets.Add(nullTarget);
            rule.EnableLoggingForLevels(LogLevel.Trace, LogLevel.Fatal);
            return rule;
        }

        foreach (var target in writeTargets)
        {
            rule.Targets.Add(target);
        }

        if (final)
        {
            // Every level matches, so Final stops later rules. Levels below minLevel are dropped
            // here, so the global rule cannot write events from matching loggers.
            rule.EnableLoggingForLevels(LogLevel.Trace, LogLevel.Fatal);
            // With minLevel Debug under a global Error rule, a Trace event from a matching logger
            // ends here, while Debug and Warn events are written once, by this rule.
            rule.Filters.Add(new WhenMethodFilter(logEvent =>
                logEvent.Level < minLevel ? FilterResult.IgnoreFinal : FilterResult.Log));
            return rule;
        }

        // Levels below minLevel do not match this rule, and later rules, including the global
        // one, can still write them.
        rule.EnableLoggingForLevels(minLevel, LogLevel.Fatal);
        return rule;
    }

    /// <summary>
    /// Uses "*" as the logger pattern, so the filter decides by path. A glob match returns
    /// LogFinal, or IgnoreFinal for Off, and ends rule processing; a non-match returns Neutral and
    /// ends nothing. Events below minLevel never reach the filter and fall through to later rules.
    /// </summary>
    private static LoggingRule CreatePathRule(
        string pathPattern,
        LogLevel minLevel,
        IReadOnlyList<Target> writeTargets,
        NLog.Config.LoggingConfiguration configuration)
    {
        var rule = CreateRule("*", minLevel, writeTargets, configuration, final: false);
        var matcher = BuildGlobRegex(pathPattern);
        var matchResult = minLevel == LogLevel.Off ? FilterResult.IgnoreFinal : FilterResult.LogFinal;

        rule.Filters.Add(new WhenMethodFilter(logEvent =>
        {
            var path = ResolveLogPath(logEvent);
            if (!matcher.IsMatch(path))
            {
                return FilterResult.Neutral;
            }

            return matchResult;
        }));

        return rule;
    }

    /// <summary>
    /// The result is anchored and case-insensitive: "*" becomes ".*", "?" becomes ".", and every
    /// other character is escaped. So "QuataVik.Views.*" becomes "^QuataVik\.Views\..*$" and must
    /// match the whole path.
    /// </summary>
    private static Regex BuildGlobRegex(string pattern)
    {
        var builder = new StringBuilder(pattern.Length * 2 + 2);
        builder.Append('^');
        foreach (var ch in pattern)
        {
            switch (ch)
            {
                case '*':
                    builder.Append(".*");
                    break;
                case '?':
                    builder.Append('.');
                    break;
                default:
                    builder.Append(Regex.Escape(ch.ToString()));
                    break;
            }
        }

        builder.Append('$');
        return new Regex(
            builder.ToString(),
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// The prefix check ignores case, so "PATH: Foo*" yields "Foo*". A bare "path:" yields an empty
    /// pattern and returns true, and the caller then warns about it.
    /// </summary>
    private static bool TryParsePathOverridePattern(string key, out string pathPattern)
    {
        if (!key.StartsWith(PathOverridePrefix, StringComparison.OrdinalIgnoreCase))
        {
            pathPattern = string.Empty;
            return false;
        }

        pathPattern = key[PathOverridePrefix.Length..].Trim();
        return true;
    }

    /// <summary>
    /// The path comes from the explicit DeviceLogPath property, then the cached value, then the
    /// logger name, with a null name treated as empty.
    /// </summary>
    private static string ResolveLogPath(LogEventInfo logEvent)
    {
        if (TryGetEventPropertyString(logEvent, LogPathPropertyName, out var explicitPath))
        {
            return explicitPath;
        }

        if (TryGetEventPropertyString(logEvent, CachedLogPathPropertyName, out var cachedPath))
        {
            return cachedPath;
        }

        var fallbackPath = logEvent.LoggerName ?? string.Empty;
        // Stored on the event itself, so the value stays with the event for later rules and for
        // its targets.
        logEvent.Properties[CachedLogPathPropertyName] = fallbackPath;
        return fallbackPath;
    }

    /// <summary>
    /// Only non-blank strings count, and they are returned trimmed; a value of any other type is
    /// treated as absent.
    /// </summary>
    private static bool TryGetEventPropertyString(LogEventInfo logEvent, string key, out string value)
    {
        if (logEvent.Properties.TryGetValue(key, out var raw) &&
            raw is string text &&
            !string.IsNullOrWhiteSpace(text))
        {
            value = text.Trim();
            return true;
        }

        value = string.Empty;
        return false;
    }

    private static NullTarget EnsureOffSinkTarget(NLog.Config.LoggingConfiguration configuration)
    {
        if (configuration.FindTargetByName(OffSinkTargetName) is NullTarget existing)
        {
            return existing;
        }

        var nullTarget = new NullTarget(OffSinkTargetName);
        configuration.AddTarget(nullTarget);
        return nullTarget;
    }

    /// <summary>
    /// Blank input falls back to "Error". A name that FromString rejects makes it throw; the
    /// exception is caught and warned about, and the result is also Error.
    /// </summary>
    private static LogLevel ParseLogLevel(string? raw, string context, Action<string>? warn)
    {
        var normalized = string.IsNullOrWhiteSpace(raw) ? DefaultLogLevel : raw.Trim();
        try
        {
            return LogLevel.FromString(normalized);
        }
        catch
        {
            warn?.Invoke($"Invalid log level '{normalized}' for {context}. Falling back to '{DefaultLogLevel}'.");
            return LogLevel.Error;
        }
    }

    /// <summary>
    /// Length dominates and each wildcard costs one point. "QuataVik.App" scores 110, "MinIOS3.*"
    /// scores 89 and "*" scores 9, so "Foo.B" (50) sorts before "Foo.*" (49).
    /// </summary>
    private static int GetPatternSpecificity(string pattern)
    {
        var wildcards = pattern.Count(c => c == '*' || c == '?');
        return pattern.Length * 10 - wildcards;
    }

    private static bool ContainsWildcard(string pattern) => pattern.Contains('*') || pattern.Contains('?');

    /// <summary>
    /// Pattern is the sort key. For path rules it is the glob, not the rule's own "*" logger
    /// pattern.
    /// </summary>
    private sealed record ResolvedOverrideRule(string Pattern, LoggingRule LoggingRule);
}
