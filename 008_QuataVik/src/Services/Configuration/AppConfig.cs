/*
 * Keeps process-wide configuration in one static, case-insensitive map of colon-separated keys to
 * objects. The map is filled from server DTOs and read back by typed lookup. SetGlobalSettings,
 * SetDeviceSettings and SetExternalDataProfiles flatten settings into keys such as
 * "ExternalDataProfiles:0:Path" through Set, where a null value deletes the key rather than
 * storing null. Get converts stored values to the requested type through JSON, and
 * SerializeToJsonDictionary rebuilds a nested view with Internal: keys hidden and credential-like
 * values masked. Profile updates rewrite indices from zero and then delete keys of higher indices
 * left from a longer earlier list.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Infrastructure.Storage;
using QuataVik.Services.Api;
using QuataVik.Services.Configuration;

namespace QuataVik.Services.Configuration;

/// <summary>
/// Provides an in-memory, JSON-serializable dictionary of application configuration settings.
/// Replaces System.Configuration.ConfigurationManager for a cross-platform Propojka build.
/// </summary>
[Obsolete("Use injected IAppConfig/AppConfigService instead of static AppConfig.")]
public static class AppConfig
{
    private const string MetadataLimitPresentKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Present";
    private const string MetadataLimitRawKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Raw";
    /// <summary>
    /// Shared by every caller in the process; OrdinalIgnoreCase makes "globalsettings:updateurl"
    /// and "GlobalSettings:UpdateUrl" the same entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, object?> _data = new(StringComparer.OrdinalIgnoreCase);

    public static void Set(string key, object? value)
    {
        // Null means removal, so the map never holds null values and Get treats a missing key and
        // a cleared one alike.
        if (value is null)
        {
            _data.TryRemove(key, out _);
            return;
        }
        _data[key] = value;
    }

    public static T? Get<T>(string key)
    {
        if (!_data.TryGetValue(key, out var value) || value is null) return default;
        // An exact type match is returned as is; a bool stored by SetGlobalSettings comes back
        // from Get<bool> without conversion.
        if (value is T typed) return typed;
        try
        {
            // A string that is not already T is read as JSON text: stored "42" gives 42 from
            // Get<int>, while text that is not valid JSON for T ends in the catch.
            var raw = value as string;
            if (raw != null)
            {
                // Try deserializing JSON strings back to the requested type.
                return JsonConvert.DeserializeObject<T>(raw);
            }

            // Other values go through a JSON round trip, so a stored long 5 serializes to 5 and
            // deserializes as an int; any conversion error returns default.
            var json = JsonConvert.SerializeObject(value);
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch { return default; }
    }

    public static IDictionary<string, object?> SerializeToJsonDictionary()
    {
        var root = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var kv in _data)
        {
            // Internal: keys hold bookkeeping such as the raw metadata limit and are left out of
            // the output.
            if (kv.Key.StartsWith("Internal:", StringComparison.OrdinalIgnoreCase)) continue;

            // This is a case-insensitive substring test on the whole key, so
            // "ExternalDataProfiles:0:AccessKey" and "...:SecretKey" are both masked, as is any
            // other key containing these letters.
            if (kv.Key.Contains("secret", StringComparison.OrdinalIgnoreCase) || 
                kv.Key.Contains("key", StringComparison.OrdinalIgnoreCase) ||
                kv.Key.Contains("cert", StringComparison.OrdinalIgnoreCase))
            {
                // Only the length of the value's text remains; an access key of 20 characters
                // becomes "***** (20)".
                Insert(root, kv.Key.Split(':'), 0, $"***** ({kv.Value?.ToString()?.Length})");
            }
            else
            {
                Insert(root, kv.Key.Split(':'), 0, kv.Value);
            }
        }
        return root;
    }

    public static void SetGlobalSettings(PropojkaGlobalSettingsDto settings)
    {
        Set("GlobalSettings:UpdateEnabled", settings.UpdateEnabled);
        Set("GlobalSettings:UpdateUrl", settings.UpdateUrl ?? string.Empty);
        // The presence flag is recorded even when the value itself is rejected, so the two
        // internal keys tell a missing limit from an invalid one.
        Set(MetadataLimitPresentKey, settings.HasMaxFileMetadataJsonBytes);

        if (!settings.HasMaxFileMetadataJsonBytes)
        {
            // Passing null removes both keys, so no earlier limit survives when the server omits
            // it.
            Set(MetadataLimitRawKey, null);
            Set("GlobalSettings:MaxFileMetadataJsonBytes", null);
            return;
        }

        // Raw JSON text is kept under the internal key; a missing value becomes the text "null",
        // which fails parsing below.
        var rawValue = settings.MaxFileMetadataJsonBytes?.ToString(Formatting.None) ?? "null";
        Set(MetadataLimitRawKey, rawValue);
        // Raw text 4096 stores 4096; 512, 200000 or a quoted "4096" fail the parse or range check
        // and remove the public key instead.
        Set("GlobalSettings:MaxFileMetadataJsonBytes", TryParseMaxFileMetadataJsonBytes(rawValue, out var maxBytes) ? maxBytes : null);
    }

    public static void SetDeviceSettings(PropojkaDeviceSettingsDto settings)
    {
        // Blank log levels fall back to "Error"; others are trimmed, so " Debug " is stored as
        // "Debug".
        Set("DeviceSettings:LogLevel", string.IsNullOrWhiteSpace(settings.LogLevel) ? "Error" : settings.LogLevel.Trim());
        Set("DeviceSettings:LogLevelOverridesJson",
            string.IsNullOrWhiteSpace(settings.LogLevelOverridesJson) ? "{}" : settings.LogLevelOverridesJson);

        // Done before the Settings block so the key holds the resolver path even when Settings is
        // null.
        if (AppPathResolver.IsAppDataEnforced())
        {
            // Never trust server path overrides for VaTech when the AppData location is enforced.
            Set("Local:VaTechBridgeWorkDir", AppPathResolver.GetVaTechBridgeWorkDir());
        }

        if (settings.Settings != null)
        {
            Set("DeviceSettings:UpdateEnabled", settings.Settings.UpdateEnabled);
            Set("DeviceSettings:IsServiceEnabled", settings.Settings.IsServiceEnabled);
            Set("DeviceSettings:IsSyncActive", settings.Settings.IsSyncActive);
            Set("DeviceSettings:UploadSpeedOverrideDay", settings.Settings.UploadSpeedOverrideDay);
            Set("DeviceSettings:UploadSpeedOverrideNight", settings.Settings.UploadSpeedOverrideNight);
            // A blank exe path leaves any earlier Local:VaTechBridgeExePath in place rather than
            // clearing it.
            if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeExePath))
            {
                Set("Local:VaTechBridgeExePath", settings.Settings.VaTechBridgeExePath);
            }
            if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeWorkDir))
            {
                // A non-blank server work dir is still replaced by the resolver path under
                // enforcement, so this write agrees with the earlier one.
                var workDir = AppPathResolver.IsAppDataEnforced()
                    ? AppPathResolver.GetVaTechBridgeWorkDir()
                    : settings.Settings.VaTechBridgeWorkDir;
                Set("Local:VaTechBridgeWorkDir", workDir);
            }
        }
    }

    public static void SetExternalDataProfiles(IEnumerable<ExternalDataProfile> profiles, X509Certificate2 cert, string publicCert)
    {
        // Serialize first to ensure we don't leave the dictionary in a partial state if serialization fails
        var serializedProfiles = JsonConvert.SerializeObject(profiles);

        // Counts written profiles so indices run 0, 1, 2 in enumeration order and the final count
        // marks where stale keys begin.
        var profileCount = 0;
        foreach (var profile in profiles)
        {
            var index = profileCount++;
            var prefix = $"ExternalDataProfiles:{index}";

            Set($"{prefix}:Bucket", profile.Bucket ?? string.Empty);
            Set($"{prefix}:BucketPath", profile.BucketPath ?? string.Empty);
            if (profile.IdExternalDataProfile.HasValue)
            {
                Set($"{prefix}:IdExternalDataProfile", profile.IdExternalDataProfile.Value);
            }
            Set($"{prefix}:Path", profile.Path ?? string.Empty);
            Set($"{prefix}:DeviceType", profile.DeviceType ?? string.Empty);
            Set($"{prefix}:SyncRole", profile.SyncRole ?? string.Empty);
            Set($"{prefix}:SourceRights", profile.SourceRights ?? string.Empty);
            Set($"{prefix}:TargetRights", profile.TargetRights ?? string.Empty);
            // Credentials are decrypted with the supplied certificate; a missing value is passed
            // as empty text and a null result is stored as empty.
            Set($"{prefix}:AccessKey", ClientCertificateManager.DecryptString(cert, profile.AccessKey ?? string.Empty) ?? string.Empty);
            Set($"{prefix}:SecretKey", ClientCertificateManager.DecryptString(cert, profile.SecretKey ?? string.Empty) ?? string.Empty);
            Set($"{prefix}:FileMask", profile.FileMask ?? string.Empty);
            Set($"{prefix}:FileExclude", profile.FileExclude ?? string.Empty);
            Set($"{prefix}:FolderRegexMask", profile.FolderRegexMask ?? string.Empty);
            Set($"{prefix}:FolderRegexExclude", profile.FolderRegexExclude ?? string.Empty);
            Set($"{prefix}:FileRegexMask", profile.FileRegexMask ?? string.Empty);
            Set($"{prefix}:FileRegexExclude", profile.FileRegexExclude ?? string.Empty);
            Set($"{prefix}:DateCreatedMin", profile.DateCreatedMin);
            Set($"{prefix}:DateCreatedMax", profile.DateCreatedMax);
            Set($"{prefix}:MaxFileSizeBytes", profile.MaxFileSizeBytes);
            Set($"{prefix}:Pairing", profile.Pairing);
            Set($"{prefix}:LegacyPairing", profile.LegacyPairing);
        }

        // With three profiles stored before and two now, every key under "ExternalDataProfiles:2:"
        // is removed.
        ClearStaleExternalDataProfileKeys(profileCount);
    }

    private static void ClearStaleExternalDataProfileKeys(int profileCount)
    {
        // Matching keys are copied to an array before removal so deletion runs over a fixed set.
        foreach (var key in _data.Keys.Where(key =>
                     TryGetExternalDataProfileIndex(key, out var profileIndex) && profileIndex >= profileCount)
                 .ToArray())
        {
            _data.TryRemove(key, out _);
        }
    }

    private static bool TryGetExternalDataProfileIndex(string key, out int index)
    {
        index = -1;
        if (!key.StartsWith("ExternalDataProfiles:", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // For "ExternalDataProfiles:12:Path" the suffix is "12:Path" and the text before the first
        // colon, "12", becomes the index; a non-numeric segment returns false and the key is kept.
        var suffix = key["ExternalDataProfiles:".Length..];
        if (suffix.Length == 0)
        {
            return false;
        }

        var separator = suffix.IndexOf(':');
        return int.TryParse(separator >= 0 ? suffix.Substring(0, separator) : suffix, out index);
    }

    private static bool TryParseMaxFileMetadataJsonBytes(string? rawValue, out int maxBytes)
    {
        maxBytes = 0;
        // Only an optional leading sign and digits are accepted under the invariant culture, and
        // the value must lie within 1024 to 131072 inclusive; "-5" parses but fails the range.
        if (!int.TryParse(rawValue, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out var value) ||
            value < 1024 ||
            value > 131072)
        {
            return false;
        }

        maxBytes = value;
        return true;
    }

    /// <summary>
    /// Walks one key segment per call, creating case-insensitive child maps on the way; "A:B:C"
    /// becomes root["A"]["B"]["C"] = value.
    /// </summary>
    private static void Insert(IDictionary<string, object?> node, string[] parts, int index, object? value)
    {
        var key = parts[index];
        if (index == parts.Length - 1)
        {
            node[key] = value;
        }
        else
        {
            // A leaf already at an intermediate segment is replaced by a new map, and a later leaf
            // write replaces a map, so when both "A" and "A:B" exist the result depends on
            // enumeration order.
            if (!node.TryGetValue(key, out var child) || child is not IDictionary<string, object?> childMap)
            {
                childMap = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                node[key] = childMap;
            }
            Insert(childMap, parts, index + 1, value);
        }
    }
}
