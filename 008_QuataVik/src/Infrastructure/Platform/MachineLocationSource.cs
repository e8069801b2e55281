/*
 * Answers machine-location queries: registry values, environment variables, folder placeholders,
 * directory listings and size-bounded text-file reads. Blank input, missing targets and caught
 * exceptions come back as null, an empty list or false, so callers see an absent result rather
 * than an error. The platform is checked on each call with OperatingSystem, and the Windows-only
 * registry code is reached only after that check. Non-Windows folder paths are built from
 * HomeFolder through Combine.
 */
using System.Runtime.Versioning;
using System.Text;
using Microsoft.Win32;
using QuataVik.Services.Abstractions;

namespace QuataVik.Infrastructure.Platform;

/// <summary>
/// Implementacion por plataforma del puerto de ubicaciones de maquina. Windows
/// usa el registro y las carpetas especiales del sistema; macOS y Linux usan las
/// carpetas equivalentes de usuario y maquina (XDG_CONFIG_HOME, XDG_DATA_HOME).
/// </summary>
internal sealed class MachineLocationSource : IMachineLocationSource
{
    /// <summary>
    /// Text reads stop after 262144 bytes; a longer file yields only its first 256 KiB decoded as
    /// UTF-8.
    /// </summary>
    private const int MaxTextFileBytes = 256 * 1024;

    private static readonly Dictionary<string, string> WindowsPlaceholders =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Any system that is neither Windows nor macOS is reported as "linux".
    /// </summary>
    public string PlatformKey => OperatingSystem.IsWindows()
        ? "windows"
        : OperatingSystem.IsMacOS()
            ? "macos"
            : "linux";

    public string? ReadRegistryValue(string keyPath, string? valueName)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(keyPath))
        {
            // No hay registro fuera de Windows: la lectura simplemente no resuelve.
            return null;
        }

        // The IsWindows guard above is what lets this SupportedOSPlatform("windows") method be
        // called without a platform warning.
        return ReadWindowsRegistryValue(keyPath, valueName);
    }

    [SupportedOSPlatform("windows")]
    private static string? ReadWindowsRegistryValue(string keyPath, string? valueName)
    {
        // Any exception, such as denied access, becomes null, the same result as a missing key or
        // value.
        try
        {
            // A root token other than the six listed below, for example "HKU", gives a null root
            // and so a null result.
            var (root, subKey) = SplitRegistryPath(keyPath);
            if (root is null)
            {
                return null;
            }

            using RegistryKey? key = root.OpenSubKey(subKey);
            if (key is null)
            {
                return null;
            }

            // A blank valueName reads the key's unnamed default value; non-string data is turned
            // into text with ToString, so a DWORD of 1 returns "1".
            return string.IsNullOrWhiteSpace(valueName)
                ? key.GetValue(null)?.ToString()
                : key.GetValue(valueName)?.ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Separa la raiz (<c>HKLM</c>, <c>HKEY_LOCAL_MACHINE</c>, <c>HKCU</c>, <c>HKCR</c>) de la subclave.</summary>
    [SupportedOSPlatform("windows")]
    private static (RegistryKey? Root, string SubKey) SplitRegistryPath(string keyPath)
    {
        // Example: "HKLM\SOFTWARE\Foo" splits into "HKLM" and "SOFTWARE\Foo"; a path with no
        // backslash becomes the root token with an empty subkey.
        int separator = keyPath.IndexOf('\\');
        string rootToken = separator < 0 ? keyPath : keyPath[..separator];
        string subKey = separator < 0 ? string.Empty : keyPath[(separator + 1)..];

        // ToUpperInvariant makes root matching case-insensitive, so "hklm" works too.
        RegistryKey? root = rootToken.ToUpperInvariant() switch
        {
            "HKLM" or "HKEY_LOCAL_MACHINE" => Registry.LocalMachine,
            "HKCU" or "HKEY_CURRENT_USER" => Registry.CurrentUser,
            "HKCR" or "HKEY_CLASSES_ROOT" => Registry.ClassesRoot,
            _ => null
        };

        return (root, subKey);
    }

    public string? ReadEnvironment(string name)
    {
        return string.IsNullOrWhiteSpace(name) ? null : Environment.GetEnvironmentVariable(name);
    }

    /// <summary>
    /// Resuelve un placeholder. En Windows se delega en las carpetas especiales
    /// del sistema; en macOS/Linux en las carpetas equivalentes de usuario y
    /// maquina.
    /// </summary>
    public string? ResolveFolder(string placeholder)
    {
        if (string.IsNullOrWhiteSpace(placeholder))
        {
            return null;
        }

        string? home = HomeFolder();
        // Matching is case-insensitive, so "{AppData}" works. On Linux {APPDATA} uses
        // XDG_CONFIG_HOME when it is set, else home/.config; {DRIVE_C} and unknown placeholders
        // resolve to null.
        string? resolved = placeholder.ToUpperInvariant() switch
        {
            "{HOME}" => home,
            "{APPDATA}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                : OperatingSystem.IsMacOS()
                    ? Combine(home, "Library", "Application Support")
                    : Combine(ReadEnvironment("XDG_CONFIG_HOME") ?? Combine(home, ".config")),
            "{LOCALAPPDATA}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                : OperatingSystem.IsMacOS()
                    ? Combine(home, "Library", "Application Support")
                    : Combine(home, ".local", "share"),
            "{PROGRAMDATA}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                : OperatingSystem.IsMacOS()
                    ? "/Library/Application Support"
                    : ReadEnvironment("XDG_DATA_HOME") ?? Combine(home, ".local", "share"),
            "{PROGRAMFILES}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                : OperatingSystem.IsMacOS()
                    ? "/Applications"
                    : Combine(home, ".local", "bin"),
            "{PROGRAMFILESX86}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                : OperatingSystem.IsMacOS()
                    ? "/Applications"
                    : Combine(home, ".local", "bin"),
            "{PUBLICDOCUMENTS}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)
                : OperatingSystem.IsMacOS()
                    ? Combine(home, "Public")
                    : Combine(home, "Documents"),
            "{DOCUMENTS}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                : Combine(home, "Documents"),
            "{APPLICATIONS}" => OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                : "/Applications",
            "{DRIVE_C}" => OperatingSystem.IsWindows()
                ? "C:\\"
                : null,
            _ => null
        };

        // GetFolderPath returns an empty string for an unavailable folder; this turns that, and
        // any blank result, into null.
        return string.IsNullOrWhiteSpace(resolved) ? null : resolved;
    }

    public bool DirectoryExists(string path)
    {
        try
        {
            return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
        }
        catch (Exception)
        {
            return false;
        }
    }

    public IReadOnlyList<string> ListDirectories(string path)
    {
        return List(path, directories: true);
    }

    public IReadOnlyList<string> ListFiles(string path)
    {
        return List(path, directories: false);
    }

    public string? ReadTextFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        try
        {
            // FileShare.ReadWrite | FileShare.Delete lets the file be read while another process
            // holds it open for writing or deletion.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            byte[] buffer = new byte[MaxTextFileBytes];
            int read = 0;
            // Read may return fewer bytes than asked, so the loop keeps filling the buffer until
            // end of file or until the cap is reached.
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    break;
                }

                read += n;
            }

            // An empty file gives an empty string, kept distinct from the null returned for a
            // blank path or a failed open.
            return read == 0 ? string.Empty : Encoding.UTF8.GetString(buffer, 0, read);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Lista acotada a 4096 entradas, ordenadas de forma ordinal. La cota evita
    /// leer un directorio entero (con miles de entradas estilo System32) si la
    /// ruta apunta a lo que no toca.
    /// </summary>
    private static IReadOnlyList<string> List(string path, bool directories)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return [];
        }

        try
        {
            const int cap = 4096;
            // Take runs before Order, so in a directory with more than 4096 entries the result is
            // the first 4096 in enumeration order, then sorted, not the first 4096 alphabetically.
            // Entries come back as full paths.
            var entries = directories
                ? Directory.EnumerateDirectories(path).Take(cap)
                : Directory.EnumerateFiles(path).Take(cap);

            return entries.Order(StringComparer.Ordinal).ToArray();
        }
        catch (Exception)
        {
            // A missing directory or denied access gives an empty list, the same as an empty
            // directory.
            return [];
        }
    }

    /// <summary>Carpeta personal del usuario: $HOME si esta definida, si no el perfil de usuario.</summary>
    private static string? HomeFolder()
    {
        // HOME is checked first on every platform; when it is unset or blank the user-profile
        // special folder is used instead.
        string? home = Environment.GetEnvironmentVariable("HOME");
        if (!string.IsNullOrWhiteSpace(home))
        {
            return home;
        }

        string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return string.IsNullOrWhiteSpace(profile) ? null : profile;
    }

    private static string? Combine(params string?[] parts)
    {
        // Null and blank parts are dropped before joining, so Combine(null, ".config") returns
        // ".config", and all-blank input gives null.
        string[] filtered = parts.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part!).ToArray();
        return filtered.Length == 0 ? null : Path.Combine(filtered);
    }
}
