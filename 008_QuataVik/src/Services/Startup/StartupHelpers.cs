/*
 * Parses and normalizes command-line arguments and torterex protocol URIs for startup.
 * IsTorterexUri recognizes the scheme, and IsInitOnlyUri and HasRunnableCommand classify what
 * follows it. NormalizeRunnableCommandUri rewrites a URI to a canonical "torterex:" prefix, with
 * one "%20" separating the command name from a payload that has no whitespace.
 * NormalizeWindowsStartupArguments turns a bare executable path, or a recognized daemon restart
 * argument set, into that path plus the init URI. Scheme prefix checks ignore case; the restart
 * argument patterns mix case-insensitive and exact matching.
 */
using System;
using System.Text;

namespace QuataVik.Services.Startup;

public static class StartupHelpers
{
  private const string TorterexUriPrefix = "torterex:";
  private const string TorterexUriPrefixWithSlashes = "torterex://";
  private const string TorterexInitUri = "torterex:init";
  private const string AutoAckCheckResultArgument = "--ui-auto-ack-check-result";
  private const string AutomationSessionIdPrefix = "--automation-session-id=";

  /// <summary>
  /// Matches on the untrimmed argument and ignores case, so "TORTEREX:x" is accepted while "
  /// torterex:x" with a leading space is rejected.
  /// </summary>
  public static bool IsTorterexUri(string arg)
  {
    return !string.IsNullOrWhiteSpace(arg) && (arg.StartsWith(TorterexUriPrefixWithSlashes, StringComparison.OrdinalIgnoreCase)
                                               || arg.StartsWith(TorterexUriPrefix, StringComparison.OrdinalIgnoreCase));
  }

  public static bool IsInitOnlyUri(string arg)
  {
    if (!IsTorterexUri(arg))
      return false;

    var trimmed = arg.Trim();
    if (!trimmed.StartsWith(TorterexUriPrefix, StringComparison.OrdinalIgnoreCase))
      return false;

    var idx = trimmed.IndexOf(':');
    if (idx < 0)
      return false;

    var suffix = trimmed[(idx + 1)..].Trim();
    if (suffix.Length == 0)
      return true;

    var normalizedSuffix = suffix.Trim('/');
    return normalizedSuffix.Length == 0;
  }

  public static string NormalizeRunnableCommandUri(string? arg)
  {
    if (string.IsNullOrWhiteSpace(arg))
      return string.Empty;

    var trimmed = NormalizeWhitespace(arg.Trim());
    if (IsInitOnlyUri(trimmed))
      return TorterexInitUri;

    if (!IsTorterexUri(trimmed))
      return trimmed;

    return NormalizeCommandPayloadSeparator(CanonicalizeTorterexPrefix(trimmed));
  }

  /// <summary>
  /// A lone executable path, or one of the recognised restart argument sets, is rewritten to the
  /// path plus "torterex:" followed by the init URI. Anything else is returned unchanged.
  /// </summary>
  internal static string[] NormalizeWindowsStartupArguments(string[] args)
  {
    // The second element comes from NormalizeRunnableCommandUri("torterex:"), which sees an
    // init-only URI and returns "torterex:init". So { "app.exe" } becomes { "app.exe",
    // "torterex:init" }.
    if (args.Length == 1 && IsLegacyWindowsExecutablePath(args[0]))
      return new[] { args[0], NormalizeRunnableCommandUri(TorterexUriPrefix) };

    if (!IsWindowsDaemonRestartChildArguments(args) && !IsWindowsUpdaterRestartDaemonArguments(args))
      return args;

    return new[] { args[0], NormalizeRunnableCommandUri(TorterexUriPrefix) };
  }

  /// <summary>
  /// An init-only URI counts as runnable. Otherwise the text after the colon and slashes must start
  /// with a letter or digit, so "torterex:%20x" is not runnable.
  /// </summary>
  public static bool HasRunnableCommand(string? arg)
  {
    // A null or blank argument fails both scheme checks and returns false.
    if (IsInitOnlyUri(arg!))
      return true;

    if (!IsTorterexUri(arg!))
      return false;

    var trimmed = arg!.Trim();
    var idx = trimmed.IndexOf(':');
    if (idx < 0 || idx + 1 >= trimmed.Length)
      return false;

    var suffix = trimmed[(idx + 1)..].TrimStart('/');
    if (suffix.Length == 0)
      return false;

    return char.IsLetterOrDigit(suffix[0]);
  }

  private static string CanonicalizeTorterexPrefix(string value)
  {
    var index = value.IndexOf(':');
    if (index < 0)
      return value;

    var suffix = value[(index + 1)..].TrimStart('/');
    return TorterexUriPrefix + suffix;
  }

  /// <summary>
  /// Decides by file extension only, ignoring case; the file does not have to exist.
  /// </summary>
  private static bool IsLegacyWindowsExecutablePath(string value)
  {
    return value.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
           || value.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
  }

  /// <summary>
  /// Accepts exactly 5 or 6 arguments in fixed positions: a path, --daemon,
  /// --orchestration-command=await-restart, a non-blank --orchestration-pipe value and a positive
  /// --orchestration-parent-pid. A sixth argument may only be the auto-ack flag set to true or
  /// false. Keys and the await-restart value ignore case, while the auto-ack argument must match
  /// exactly.
  /// </summary>
  private static bool IsWindowsDaemonRestartChildArguments(string[] args)
  {
    if ((args.Length != 5 && args.Length != 6) || !IsLegacyWindowsExecutablePath(args[0]))
      return false;

    if (!string.Equals(args[1], "--daemon", StringComparison.OrdinalIgnoreCase)
        || !HasInlineArgumentValue(args[2], "--orchestration-command", "await-restart")
        || !TryGetInlineArgumentValue(args[3], "--orchestration-pipe", out var pipeName)
        || string.IsNullOrWhiteSpace(pipeName)
        || !TryGetInlineArgumentValue(args[4], "--orchestration-parent-pid", out var parentPidRaw))
      return false;

    // A non-numeric pid, "0" or "-5" rejects the whole argument set.
    if (!int.TryParse(parentPidRaw, out var parentPid) || parentPid <= 0)
      return false;

    return args.Length == 5 || IsAutoAckCheckResultArgument(args[5]);
  }

  /// <summary>
  /// Optional flags after --daemon are consumed in a fixed order, each at most once, and the set
  /// matches only if every argument is consumed. Example: path, --daemon, --automation=quit,
  /// --automation-session-id=abc matches. Putting --automation-delay-ms=1200 before
  /// --automation=quit leaves quit unconsumed, and the set fails.
  /// </summary>
  private static bool IsWindowsUpdaterRestartDaemonArguments(string[] args)
  {
    if (args.Length < 2 || args.Length > 6 || !IsLegacyWindowsExecutablePath(args[0])
        || !string.Equals(args[1], "--daemon", StringComparison.Ordinal))
      return false;

    var index = 2;
    if (index < args.Length && string.Equals(args[index], "--automation=quit", StringComparison.Ordinal))
      index++;

    if (index < args.Length && string.Equals(args[index], "--automation-delay-ms=1200", StringComparison.Ordinal))
      index++;

    if (index < args.Length && string.Equals(args[index], "--automation-timeout-seconds=60", StringComparison.Ordinal))
      index++;

    if (index < args.Length && args[index].StartsWith(AutomationSessionIdPrefix, StringComparison.Ordinal))
    {
      // An empty session id leaves the argument unconsumed, so the whole set is rejected.
      if (!string.IsNullOrWhiteSpace(args[index][AutomationSessionIdPrefix.Length..]))
        index++;
    }

    return index == args.Length;
  }

  private static bool HasInlineArgumentValue(string argument, string key, string expectedValue)
  {
    return TryGetInlineArgumentValue(argument, key, out var value)
           && string.Equals(value, expectedValue, StringComparison.OrdinalIgnoreCase);
  }

  private static bool IsAutoAckCheckResultArgument(string argument)
  {
    return string.Equals(argument, AutoAckCheckResultArgument + "=true", StringComparison.Ordinal)
           || string.Equals(argument, AutoAckCheckResultArgument + "=false", StringComparison.Ordinal);
  }

  /// <summary>
  /// The key match ignores case and the value may be empty, so "--orchestration-pipe=" succeeds
  /// with an empty value; callers check for blank values themselves.
  /// </summary>
  private static bool TryGetInlineArgumentValue(string argument, string key, out string value)
  {
    var prefix = key + "=";
    if (!argument.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
    {
      value = string.Empty;
      return false;
    }

    value = argument[prefix.Length..];
    return true;
  }

  /// <summary>
  /// Splits the suffix at whichever comes first, "%20" or a whitespace character, keeps the trimmed
  /// command name, and strips every whitespace character from the rest. A suffix with no separator,
  /// or with an empty command name such as "torterex: x", is returned unchanged. An empty payload
  /// drops the separator, so "torterex:Cmd%20" becomes "torterex:Cmd".
  /// </summary>
  private static string NormalizeCommandPayloadSeparator(string value)
  {
    if (!value.StartsWith(TorterexUriPrefix, StringComparison.OrdinalIgnoreCase))
      return value;

    var suffix = value[TorterexUriPrefix.Length..];
    if (suffix.Length == 0)
      return value;

    var encodedSeparatorIndex = suffix.IndexOf("%20", StringComparison.OrdinalIgnoreCase);
    var whitespaceSeparatorIndex = FindFirstWhitespaceIndex(suffix);
    if (encodedSeparatorIndex < 0 && whitespaceSeparatorIndex < 0)
      return value;
    var separatorIndex = SelectFirstSeparator(encodedSeparatorIndex, whitespaceSeparatorIndex);
    var commandName = suffix.Substring(0, separatorIndex).Trim();
    if (commandName.Length == 0)
      return value;

    var payload = ReadPayloadAfterSeparator(suffix, separatorIndex, encodedSeparatorIndex == separatorIndex);
    payload = RemoveAllWhitespace(payload);
    if (payload.Length != 0)
      return TorterexUriPrefix + commandName + "%20" + payload;

    return TorterexUriPrefix + commandName;
  }

  private static int FindFirstWhitespaceIndex(string input)
  {
    for (var i = 0; i < input.Length; i++)
    {
      if (char.IsWhiteSpace(input[i]))
        return i;
    }

    return -1;
  }

  /// <summary>
  /// Returns the smaller index, treating -1 as absent; the caller has already checked that at least
  /// one of them is non-negative.
  /// </summary>
  private static int SelectFirstSeparator(int encodedSeparatorIndex, int whitespaceSeparatorIndex)
  {
    if (encodedSeparatorIndex < 0)
      return whitespaceSeparatorIndex;

    if (whitespaceSeparatorIndex < 0)
      return encodedSeparatorIndex;

    return Math.Min(encodedSeparatorIndex, whitespaceSeparatorIndex);
  }

  /// <summary>
  /// Skips three characters for "%20" or one for a whitespace character, then any further
  /// whitespace. For example, suffix "Cmd%20  x" with separator 3 starts reading at index 8 and
  /// returns "x".
  /// </summary>
  private static string ReadPayloadAfterSeparator(string suffix, int separatorIndex, bool isEscapedSeparator)
  {
    var payloadStart = separatorIndex + (isEscapedSeparator ? 3 : 1);
    while (payloadStart < suffix.Length && char.IsWhiteSpace(suffix[payloadStart]))
      payloadStart++;

    return payloadStart < suffix.Length
      ? suffix[payloadStart..]
      : string.Empty;
  }

  /// <summary>
  /// Maps each whitespace character, such as a tab or line break, to one space without collapsing
  /// runs, so the length is unchanged. Input with no whitespace is returned as the same instance.
  /// </summary>
  private static string NormalizeWhitespace(string input)
  {
    var hasWhitespace = false;
    for (var i = 0; i < input.Length; i++)
    {
      if (char.IsWhiteSpace(input[i]))
      {
        hasWhitespace = true;
        break;
      }
    }

    if (!hasWhitespace)
      return input;

    var builder = new StringBuilder(input.Length);
    foreach (var c in input)
      builder.Append(char.IsWhiteSpace(c) ? ' ' : c);

    return builder.ToString();
  }

  /// <summary>
  /// Applied only to the payload, after the separator and command name have been split off.
  /// </summary>
  private static string RemoveAllWhitespace(string input)
  {
    if (input.Length == 0)
      return input;

    var builder = new StringBuilder(input.Length);
    foreach (var ch in input)
    {
      if (!char.IsWhiteSpace(ch))
        builder.Append(ch);
    }

    return builder.ToString();
  }
}
