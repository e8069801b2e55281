using System.Globalization;

namespace QuataVik.Infrastructure.Runtime;

/// <summary>Reads named options ("--name value" or "--name=value") from the command line.</summary>
public static class CliArgumentReader
{
    /// <summary>The value of the option, or null when it is missing or has no value.</summary>
    public static string? GetStringArgument(IReadOnlyList<string>? args, string name)
    {
        if (args is null)
        {
            return null;
        }

        for (var i = 0; i < args.Count; i++)
        {
            var arg = args[i];
            if (string.IsNullOrEmpty(arg))
            {
                continue;
            }

            if (string.Equals(arg, name, StringComparison.OrdinalIgnoreCase))
            {
                return i + 1 < args.Count ? args[i + 1] : null;
            }

            if (arg.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
            {
                return arg.Substring(name.Length + 1);
            }
        }

        return null;
    }

    /// <summary>The option as a whole number kept within min..max; the default when missing or not a number.</summary>
    public static int GetIntArgument(IReadOnlyList<string>? args, string name, int defaultValue, int min, int max)
    {
        var text = GetStringArgument(args, name);
        if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
        {
            return defaultValue;
        }

        return Math.Clamp(value, min, max);
    }
}
