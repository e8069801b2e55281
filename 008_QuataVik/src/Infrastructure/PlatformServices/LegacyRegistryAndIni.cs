using QuataVik.Infrastructure.Windows;
using QuataVik.Services.Abstractions;

namespace QuataVik.Infrastructure.PlatformServices;

/// <summary>The legacy reads of the registry, with the default for a missing value.</summary>
internal sealed class LegacyRegistryReader : ILegacyRegistryReader
{
    public string ReadValue(string path, string valueName, string defaultValue)
    {
        var value = RegistryHelper.Get(path, valueName);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}

/// <summary>Reads and writes "key=value" lines of a [section] in an INI file.</summary>
internal sealed class LegacyIniFileInterop : ILegacyIniFileInterop
{
    public void Write(string filePath, string section, string key, string value)
    {
        var lines = File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : new List<string>();
        var sectionIndex = lines.FindIndex(line => IsSection(line, section));
        if (sectionIndex < 0)
        {
            lines.Add($"[{section}]");
            lines.Add($"{key}={value}");
        }
        else
        {
            var end = lines.FindIndex(sectionIndex + 1, line => line.TrimStart().StartsWith('['));
            end = end < 0 ? lines.Count : end;
            var keyIndex = lines.FindIndex(sectionIndex + 1, end - sectionIndex - 1, line => KeyOf(line) == key);
            if (keyIndex >= 0)
            {
                lines[keyIndex] = $"{key}={value}";
            }
            else
            {
                lines.Insert(end, $"{key}={value}");
            }
        }

        File.WriteAllLines(filePath, lines);
    }

    public string Read(string filePath, string section, string key)
    {
        if (!File.Exists(filePath))
        {
            return string.Empty;
        }

        var inSection = false;
        foreach (var line in File.ReadLines(filePath))
        {
            if (line.TrimStart().StartsWith('['))
            {
                inSection = IsSection(line, section);
                continue;
            }

            if (inSection && KeyOf(line) == key)
            {
                return line[(line.IndexOf('=') + 1)..].Trim();
            }
        }

        return string.Empty;
    }

    private static bool IsSection(string line, string section)
        => string.Equals(line.Trim(), $"[{section}]", StringComparison.OrdinalIgnoreCase);

    private static string? KeyOf(string line)
    {
        var index = line.IndexOf('=');
        return index <= 0 ? null : line[..index].Trim();
    }
}
