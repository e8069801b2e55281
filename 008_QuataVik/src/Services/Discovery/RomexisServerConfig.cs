/*
 * Parses Java-style properties text into a case-insensitive key/value map, then reads the
 * SERVER_DB_URL entry as a JDBC SQL Server URL to find the host, instance, port and database. Text
 * flows from SplitNaturals to LogicalLines, which joins continued lines. It then goes to
 * TrySplitEntry and TryFindSeparator, which cut key from value, and Unescape decodes each part.
 * The URL is cut apart in a fixed order: properties after ';', then a path after '/', then an
 * instance after a backslash, then a port after ':'. Typed properties read from the stored map on
 * demand.
 */
using System.Globalization;
using System.Text;

namespace QuataVik.Services.Discovery;

internal sealed class RomexisServerConfig
{
    public const string ConfigFolderName = "sconfig";
    public const string ConfigFileName = "romexis_server.properties";
    public const string ServerDbKey = "SERVER_DB";
    public const string ServerDbUrlKey = "SERVER_DB_URL";
    public const string ServerDbUidKey = "SERVER_DB_UID";
    public const string ServerDbPwdKey = "SERVER_DB_PWD";
    public const int JtdsServerDb = 3;
    public const int SqlServerServerDb = 5;

    /// <summary>
    /// Used only to trim trailing blanks off values.
    /// </summary>
    private static readonly char[] Whitespace = [' ', '\t', '\f'];

    private RomexisServerConfig(
        IReadOnlyDictionary<string, string> values,
        RomexisDatabaseServer? server)
    {
        Values = values;
        Server = server;
    }

    public IReadOnlyDictionary<string, string> Values { get; }
    public RomexisDatabaseServer? Server { get; }

    /// <summary>
    /// Null when the key is missing or not an integer; the Integer style allows surrounding blanks,
    /// so " 5 " reads as 5.
    /// </summary>
    public int? ServerDb =>
        int.TryParse(
            Read(ServerDbKey),
            NumberStyles.Integer,
            CultureInfo.InvariantCulture,
            out var value)
            ? value
            : null;

    public string? Url => Read(ServerDbUrlKey);
    public string? UserName => Read(ServerDbUidKey);
    public string? Password => Read(ServerDbPwdKey);

    /// <summary>
    /// True only when SERVER_DB parses to 3 or 5.
    /// </summary>
    public bool IsSupportedServerDb =>
        ServerDb is JtdsServerDb or SqlServerServerDb;

    /// <summary>
    /// The lookup ignores case, because ParseProperties builds the map with an OrdinalIgnoreCase
    /// comparer.
    /// </summary>
    public string? Read(string key) =>
        Values.TryGetValue(key, out var value) ? value : null;

    /// <summary>
    /// Returns false for blank text, for text with no entries, or if parsing throws. A URL that
    /// fails to parse still yields a config, with Server left null.
    /// </summary>
    public static bool TryParse(string? text, out RomexisServerConfig? config)
    {
        config = null;
        if (string.IsNullOrWhiteSpace(text)) return false;
        try
        {
            var values = ParseProperties(text);
            if (values.Count == 0) return false;
            values.TryGetValue(ServerDbUrlKey, out var url);
            TryParseUrl(url, out var server);
            config = new RomexisServerConfig(values, server);
            return true;
        }
        catch
        {
            config = null;
            return false;
        }
    }

    /// <summary>
    /// Drops comment and blank lines; a key with no separator is stored with an empty value.
    /// </summary>
    public static IReadOnlyDictionary<string, string> ParseProperties(string? text)
    {
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var logical in LogicalLines(text))
        {
            if (!TrySplitEntry(logical, out var key, out var value))
                continue;
            // A repeated key, in any letter case, overwrites the earlier value, so the last one
            // wins.
            if (key.Length > 0) values[key] = value;
        }
        return values;
    }

    /// <summary>
    /// A physical line ending in an odd number of backslashes continues onto the next. For example,
    /// "a=1\" followed by "  2" becomes "a=12". With "a=1\\", the even count is kept as an escaped
    /// backslash and the line ends there.
    /// </summary>
    private static IEnumerable<string> LogicalLines(string? text)
    {
        var line = new StringBuilder();
        var started = false;
        foreach (var raw in SplitNaturals(text))
        {
            // Continuation lines lose only leading spaces and tabs, while fresh lines lose all
            // leading whitespace.
            var value = started ? raw.TrimStart([' ', '\t']) : raw.TrimStart();
            if (CountTrailingBackslashes(value) % 2 == 1)
            {
                line.Append(value, 0, value.Length - 1);
                started = true;
                continue;
            }

            line.Append(value);
            var completed = line.ToString();
            line.Clear();
            started = false;
            if (completed.TrimStart().Length > 0)
                yield return completed;
        }
        // Emits pending content when the text ends inside a continuation, so that content is not
        // lost.
        if (started || line.Length > 0) yield return line.ToString();
    }

    /// <summary>
    /// Treats "\r\n", a lone "\r" and a lone "\n" each as one break. A final break yields no
    /// trailing empty piece, but "a\n\n" yields "a" and "".
    /// </summary>
    private static IEnumerable<string> SplitNaturals(string? text)
    {
        var start = 0;
        for (var index = 0; index < text!.Length; index++)
        {
            var character = text[index];
            if (character is not ('\n' or '\r')) continue;
            yield return text[start..index];
            // Skips the '\n' of a "\r\n" pair so it does not produce an extra empty line.
            if (character == '\r' &&
                index + 1 < text.Length &&
                text[index + 1] == '\n')
            {
                index++;
            }
            start = index + 1;
        }
        if (start < text.Length) yield return text[start..];
    }

    /// <summary>
    /// Counts backslashes backwards from the end; the loop stops at the string's start, so "\\\\"
    /// gives 4.
    /// </summary>
    private static int CountTrailingBackslashes(string value)
    {
        var count = 0;
        while (count < value.Length &&
               value[^(count + 1)] == '\\')
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Returns false for comments and for lines whose key unescapes to empty.
    /// </summary>
    private static bool TrySplitEntry(
        string logical,
        out string key,
        out string value)
    {
        key = string.Empty;
        value = string.Empty;
        var line = logical.TrimStart();
        // Lines whose first non-blank character is '!' or '#' are comments.
        if (line.Length == 0 || line[0] is '!' or '#') return false;
        if (!TryFindSeparator(line, out var keyEnd, out var valueStart))
        {
            // A line with no separator is a bare key such as "flag", which gets an empty value.
            key = Unescape(line.Trim());
            return key.Length > 0;
        }
        key = Unescape(line[..keyEnd].Trim());
        // Only trailing blanks are trimmed here; leading blanks were already skipped by
        // TryFindSeparator.
        value = Unescape(line[valueStart..].TrimEnd(Whitespace));
        return key.Length > 0;
    }

    /// <summary>
    /// The key ends at the first unescaped ':', '=' or blank. A blank followed by ':' or '=' makes
    /// the whole run one separator. For "key = v", keyEnd is 3 and valueStart is 6; for "key v",
    /// they are 3 and 4.
    /// </summary>
    private static bool TryFindSeparator(
        string line,
        out int keyEnd,
        out int valueStart)
    {
        keyEnd = line.Length;
        valueStart = line.Length;
        for (var index = 0; index < line.Length; index++)
        {
            // Skipping the escaped character lets "a\:b=c" use '=' as its separator, so the key
            // unescapes to "a:b".
            if (line[index] == '\\')
            {
                index++;
                continue;
            }
            if (line[index] is ':' or '=')
            {
                keyEnd = index;
                valueStart = SkipWhitespace(line, index + 1);
                return true;
            }
            if (line[index] is not (' ' or '\t' or '\f')) continue;

            var value = SkipWhitespace(line, index);
            if (value < line.Length && line[value] is ':' or '=')
            {
                keyEnd = index;
                valueStart = SkipWhitespace(line, value + 1);
                return true;
            }
            // Here the whitespace alone separates key from value.
            keyEnd = index;
            valueStart = value;
            return true;
        }
        return false;
    }

    private static int SkipWhitespace(string line, int from)
    {
        var value = from;
        while (value < line.Length &&
               line[value] is ' ' or '\t' or '\f')
        {
            value++;
        }
        return value;
    }

    private static string Unescape(string value)
    {
        if (value.IndexOf('\\', StringComparison.Ordinal) < 0) return value;
        var result = new StringBuilder(value.Length);
        for (var index = 0; index < value.Length; index++)
        {
            // A lone backslash at the very end is kept literally.
            if (value[index] != '\\' || index + 1 >= value.Length)
            {
                result.Append(value[index]);
                continue;
            }
            index++;
            switch (value[index])
            {
                case 'n': result.Append('\n'); break;
                case 't': result.Append('\t'); break;
                case 'r': result.Append('\r'); break;
                case 'f': result.Append('\f'); break;
                case 'b': result.Append('\b'); break;
                // Needs four characters after 'u' that parse as hex; otherwise the case falls to
                // default and appends a plain 'u'.
                case 'u' when index + 4 < value.Length &&
                              int.TryParse(
                                  value[(index + 1)..(index + 5)],
                                  NumberStyles.HexNumber,
                                  CultureInfo.InvariantCulture,
                                  out var code):
                    result.Append((char)code);
                    index += 4;
                    break;
                default: result.Append(value[index]); break;
            }
        }
        return result.ToString();
    }

    public static bool TryParseUrl(
        string? url,
        out RomexisDatabaseServer? server)
    {
        server = null;
        if (string.IsNullOrWhiteSpace(url)) return false;
        var trimmed = url.Trim();
        if (!trimmed.StartsWith("jdbc:", StringComparison.OrdinalIgnoreCase))
            return false;
        var rest = trimmed["jdbc:".Length..];
        // IndexOf finds the first "://", so "jtds:sqlserver" stays whole as the scheme.
        var schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd <= 0 ||
            !IsSupportedScheme(rest[..schemeEnd]))
        {
            return false;
        }
        var authority = rest[(schemeEnd + 3)..];
        // Everything after the first ';' is treated as name=value pairs, and is removed before the
        // path and port are looked for.
        var propertyStart = authority.IndexOf(';');
        var properties = propertyStart >= 0
            ? authority[(propertyStart + 1)..]
            : string.Empty;
        if (propertyStart >= 0) authority = authority[..propertyStart];
        string? databaseFromPath = null;
        var pathStart = authority.IndexOf('/');
        if (pathStart >= 0)
        {
            databaseFromPath = NullIfBlank(authority[(pathStart + 1)..]);
            authority = authority[..pathStart];
        }
        string? instance = null;
        int? port = null;
        // An instance may carry its own port, as in "INST:1433"; TrimPort splits that off and
        // updates instance.
        var instanceStart = authority.IndexOf('\\');
        if (instanceStart >= 0)
        {
            instance = NullIfBlank(authority[(instanceStart + 1)..]);
            authority = authority[..instanceStart];
            port = ParsePort(TrimPort(ref instance));
        }
        var portStart = authority.IndexOf(':');
        var host = portStart >= 0 ? authority[..portStart] : authority;
        if (portStart >= 0)
            port = ParsePort(authority[(portStart + 1)..]) ?? port;
        host = NullIfBlank(host);
        if (host is null) return false;
        // A database named in the properties overrides one given in the URL path.
        var database =
            ReadProperty(
                properties,
                "databaseName",
                "dbName",
                "database") ??
            databaseFromPath;
        // An instanceName property likewise overrides the instance taken from the authority.
        instance = ReadProperty(properties, "instanceName", "instance") ?? instance;
        server = new RomexisDatabaseServer(
            host,
            NullIfBlank(instance),
            port,
            database);
        return true;
    }

    /// <summary>
    /// Returns the text after the first ':' and shortens instance to the part before it; with no
    /// ':', returns empty and leaves instance as it was.
    /// </summary>
    private static string TrimPort(ref string? instance)
    {
        var value = instance ?? string.Empty;
        var index = value.IndexOf(':');
        if (index < 0) return string.Empty;
        var port = value[(index + 1)..];
        instance = value[..index];
        return port;
    }

    private static bool IsSupportedScheme(string scheme) =>
        string.Equals(scheme, "sqlserver", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(scheme, "jtds:sqlserver", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The outer loop runs over the pairs, so the earliest pair matching any listed name with a
    /// non-blank value wins. The order of the names does not set priority.
    /// </summary>
    private static string? ReadProperty(
        string properties,
        params string[] names)
    {
        foreach (var item in properties.Split(
                     ';',
                     StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = item.IndexOf('=');
            if (separator <= 0) continue;
            var key = item[..separator].Trim();
            foreach (var name in names)
            {
                if (!string.Equals(
                        key,
                        name,
                        StringComparison.OrdinalIgnoreCase))
                    continue;
                var value = NullIfBlank(item[(separator + 1)..]);
                if (value is not null) return value;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives null unless the value is an integer from 1 to 65535.
    /// </summary>
    private static int? ParsePort(string? value) =>
        int.TryParse(
            value?.Trim(),
            NumberStyles.Integer,
            CultureInfo.InvariantCulture,
            out var port) && port is > 0 and <= 65535
            ? port
            : null;

    private static string? NullIfBlank(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
