/*
 * Stores string settings by a registry-style path and value name. On Windows they go under
 * HKEY_CURRENT_USER; on macOS and Linux they go in one flat JSON dictionary file in the settings
 * root. Get and Set both use ComposeKey to merge the path and name into one key, and
 * GetMacPrefsPath to find the file, which copies an older file from the user's Library/Preferences
 * when the new one is absent. Failures are swallowed: reads return null and writes are dropped.
 * Any other platform reads null and writes nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using Newtonsoft.Json;
using QuataVik.Infrastructure.Runtime;

namespace QuataVik.Infrastructure.Windows
{
    /// <summary>
    /// Registry emulation layer - maps registry operations to platform-specific storage:
    /// - Windows: Actual Windows Registry (HKEY_CURRENT_USER)
    /// - macOS and Linux: JSON file in the application settings folder
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Used only to build the preferences file name, which the current location and the legacy
        /// location share.
        /// </summary>
        private const string MacDomain = "dev.torterex.xdentpropojka.agent";
        private const string MacPrefsFileName = MacDomain + ".prefs.json";

        /// <summary>
        /// Gets a string value from registry/preferences.
        /// </summary>
        public static string Get(string subKeyPath, string valueName)
        {
            if (OperatingSystem.IsWindows())
            {
                try
                {
                    using var key = Registry.CurrentUser.OpenSubKey(subKeyPath, false);
                    // A missing subkey or value gives null. A non-string value such as a DWORD
                    // comes back through ToString, so 5 is returned as "5".
                    return key?.GetValue(valueName)?.ToString();
                }
                catch
                {
                    return null;
                }
            }
            else if (OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                try
                {
                    string prefsPath = GetMacPrefsPath();
                    var dict = LoadMacPrefs(prefsPath);
                    string composedKey = ComposeKey(subKeyPath, valueName);
                    // Every call reads the file afresh, so a value written by Set is seen at once,
                    // with no cache in between.
                    return dict.TryGetValue(composedKey, out var val) ? val : null;
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets a string value in registry/preferences.
        /// </summary>
        public static void Set(string subKeyPath, string valueName, string value)
        {
            if (OperatingSystem.IsWindows())
            {
                try
                {
                    // CreateSubKey opens the key if it exists and creates any missing part of the
                    // path.
                    using var key = Registry.CurrentUser.CreateSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key?.SetValue(valueName, value, RegistryValueKind.String);
                }
                catch
                {
                    // Silent failure on write (sandboxed environment, etc.)
                }
            }
            else if (OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                try
                {
                    string prefsPath = GetMacPrefsPath();
                    // The whole dictionary is loaded, one key is changed and the whole file is
                    // rewritten, so other keys are kept. A null value is stored as an empty
                    // string, so a later Get returns "" rather than null.
                    var dict = LoadMacPrefs(prefsPath);
                    string composedKey = ComposeKey(subKeyPath, valueName);
                    dict[composedKey] = value ?? string.Empty;
                    SaveMacPrefs(prefsPath, dict);
                }
                catch
                {
                    // Silent failure on write
                }
            }
        }

        /// <summary>
        /// Composes a flat key from registry-style path and value name.
        /// Example: ("Software\\Torterex\\Propojka", "StorageMode") => "Software/Torterex/Propojka:StorageMode"
        /// </summary>
        private static string ComposeKey(string subKeyPath, string valueName)
        {
            subKeyPath = subKeyPath ?? string.Empty;
            valueName = valueName ?? string.Empty;
            // Use forward slashes as path separator instead of registry backslashes for consistency on macOS
            string normalized = subKeyPath.Replace('\\', '/').Trim('/');
            // For example, a path of "\\" trims to empty, so the key is just the value name; a
            // null path gives the same result.
            return string.IsNullOrEmpty(normalized) ? valueName : $"{normalized}:{valueName}";
        }

        private static string GetMacPrefsPath()
        {
            string prefsRoot = AppPathResolver.GetSettingsRoot();
            // Creating the root first lets both the migration copy and later writes succeed on a
            // first run.
            Directory.CreateDirectory(prefsRoot);
            string path = Path.Combine(prefsRoot, MacPrefsFileName);

            if (!File.Exists(path))
            {
                string legacyPath = GetLegacyMacPrefsPath();
                if (!string.IsNullOrWhiteSpace(legacyPath) && File.Exists(legacyPath))
                {
                    try
                    {
                        // overwrite: false keeps a file that appeared in the meantime from being
                        // replaced. The legacy file itself is left in place.
                        File.Copy(legacyPath, path, overwrite: false);
                    }
                    catch
                    {
                        // Silent failure if migration fails.
                    }
                }
            }

            return path;
        }

        private static string GetLegacyMacPrefsPath()
        {
            // This is the home folder, so the path under it is
            // Library/Preferences.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // Without a home folder there is no legacy location to copy from, and the caller skips
            // migration.
            if (string.IsNullOrWhiteSpace(home))
            {
                return null;
            }

            string prefsDir = Path.Combine(home, "Library", "Preferences");
            return Path.Combine(prefsDir, MacPrefsFileName);
        }

        private static Dictionary<string, string> LoadMacPrefs(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                string json = File.ReadAllText(path);
                // A file holding JSON null yields a fresh empty dictionary. An unreadable or
                // malformed file also loads as empty, so a later Set rewrites the file with only
                // the key it sets.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) 
                    ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            catch
            {
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        private static void SaveMacPrefs(string path, Dictionary<string, string> dict)
        {
            try
            {
                string json = JsonConvert.SerializeObject(dict, Formatting.Indented);
                // Written as an indented, flat JSON object mapping each composed key to its string
                // value.
                File.WriteAllText(path, json);
            }
            catch
            {
                // Silent failure on write
            }
        }
    }
}
