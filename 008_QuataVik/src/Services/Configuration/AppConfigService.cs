/*
 * Holds configuration in an instance-owned, case-insensitive map of colon-separated keys, filled
 * from server DTOs and read back through the IAppConfig members. Set deletes a key when given
 * null, Get converts stored values to the requested type through JSON, and
 * SerializeToJsonDictionary rebuilds a nested view with Internal: keys hidden and credential-like
 * values masked. SetDeviceSettings also normalizes the storage provider name and writes it to the
 * registry store when one was passed to the constructor. SetExternalDataProfiles writes each
 * profile under its zero-based index, then deletes keys of indices beyond the new count.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Infrastructure.Storage;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Api;

namespace QuataVik.Services.Configuration;

/// <summary>
/// Provides an injectable, JSON-serializable configuration store for the migration.
/// </summary>
public sealed class AppConfigService : IAppConfig
{
    private const string MetadataLimitPresentKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Present";
    private const string MetadataLimitRawKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Raw";
    /// <summary>
    /// Inclusive bounds for the metadata JSON byte limit; values outside them are not published
    /// under the public key.
    /// </summary>
    private const int MinMaxFileMetadataJsonBytes = 1024;
    private const int MaxMaxFileMetadataJsonBytes = 131072;
    /// <summary>
    /// Optional; without it the normalized provider is kept only in memory.
    /// </summary>
    private readonly IRegistryStore? _registryStore;
    /// <summary>
    /// Owned by this instance, so separate AppConfigService instances hold separate settings.
    /// </summary>
    private readonly ConcurrentDictionary<string, object?> _data = new(StringComparer.OrdinalIgnoreCase);

    public AppConfigService(IRegistryStore? registryStore = null)
    {
        _registryStore = registryStore;
    }

    /// <summary>
    /// Null removes the key, so stored values are never null.
    /// </summary>
    public void Set(string key, object? value)
    {
        if (value is null)
        {
            _data.TryRemove(key, out _);
            return;
        }

        _data[key] = value;
    }

    public T? Get<T>(string key)
    {
        if (!_data.TryGetValue(key, out var value) || value is null)
        {
            return default;
        }

        // A value already of type T, such as a bool set by SetGlobalSettings, is returned without
        // conversion.
        if (value is T typed)
        {
            return typed;
        }

        try
        {
            // Strings are treated as JSON text for T: "131072" yields 131072 from Get<int>; text
            // that does not parse ends in the catch and default.
            var raw = value as string;
            if (raw != null)
            {
                return JsonConvert.DeserializeObject<T>(raw);
            }

            // Non-string values are converted by serializing and deserializing, for example a long
            // 7 read as int 7.
            var json = JsonConvert.SerializeObject(value);
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch
        {
            return default;
        }
    }

    public IDictionary<string, object?> SerializeToJsonDictionary()
    {
        var root = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var kv in _data)
        {
            if (kv.Key.StartsWith("Internal:", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Case-insensitive substring test over the whole key:
            // "ExternalDataProfiles:1:AccessKey", "...:SecretKey" and any key containing "cert"
            // are masked.
            if (kv.Key.Contains("secret", StringComparison.OrdinalIgnoreCase) ||
                kv.Key.Contains("key", StringComparison.OrdinalIgnoreCase) ||
                kv.Key.Contains("cert", StringComparison.OrdinalIgnoreCase))
            {
                // Keeps only the length of the value's text, so a 40-character secret prints as
                // "***** (40)".
                Insert(root, kv.Key.Split(':'), 0, $"***** ({kv.Value?.ToString()?.Length})");
            }
            else
            {
                Insert(root, kv.Key.Split(':'), 0, kv.Value);
            }
        }

        return root;
    }

    public void SetGlobalSettings(PropojkaGlobalSettingsDto settings)
    {
        Set("GlobalSettings:UpdateEnabled", settings.UpdateEnabled);
        Set("GlobalSettings:UpdateUrl", settings.UpdateUrl ?? string.Empty);
        // Stored even when the limit is later rejected, so presence and validity can be told
        // apart.
        Set(MetadataLimitPresentKey, settings.HasMaxFileMetadataJsonBytes);

        if (!settings.HasMaxFileMetadataJsonBytes)
        {
            Set(MetadataLimitRawKey, null);
            Set("GlobalSettings:MaxFileMetadataJsonBytes", null);
            return;
        }

        // The raw JSON text goes to the internal key; an absent value is stored as "null", which
        // fails parsing.
        var rawValue = settings.MaxFileMetadataJsonBytes?.ToString(Formatting.None) ?? "null";
        Set(MetadataLimitRawKey, rawValue);
        // A parsed 65536 is stored; 100, 500000 or non-numeric text pass null and so remove the
        // public key.
        Set("GlobalSettings:MaxFileMetadataJsonBytes",
            TryParseMaxFileMetadataJsonBytes(rawValue, out var maxBytes) ? maxBytes : null);
    }

    public void SetDeviceSettings(PropojkaDeviceSettingsDto settings)
    {
        Set("DeviceSettings:IdDevice", settings.IdDevice);
        Set("DeviceSettings:IdUser", settings.IdUser);
        Set("DeviceSettings:IdCompany", settings.IdCompany);
        // Blank levels default to "Error" and others are trimmed; blank override JSON becomes an
        // empty object.
        Set("DeviceSettings:LogLevel", string.IsNullOrWhiteSpace(settings.LogLevel) ? "Error" : settings.LogLevel.Trim());
        Set("DeviceSettings:LogLevelOverridesJson",
            string.IsNullOrWhiteSpace(settings.LogLevelOverridesJson) ? "{}" : settings.LogLevelOverridesJson);
        // The company id is written under two keys, so ApiCore:TenantId and
        // DeviceSettings:IdCompany always match after this call.
        Set("ApiCore:TenantId", settings.IdCompany);

        // Written before the Settings block so enforcement holds even when Settings is null.
        if (AppPathResolver.IsAppDataEnforced())
        {
            Set("Local:VaTechBridgeWorkDir", AppPathResolver.GetVaTechBridgeWorkDir());
        }

        if (settings.Settings != null)
        {
            Set("DeviceSettings:UpdateEnabled", settings.Settings.UpdateEnabled);
            Set("DeviceSettings:IsServiceEnabled", settings.Settings.IsServiceEnabled);
            Set("DeviceSettings:IsSyncActive", settings.Settings.IsSyncActive);
            Set("DeviceSettings:UploadSpeedOverrideDay", settings.Settings.UploadSpeedOverrideDay);
            Set("DeviceSettings:UploadSpeedOverrideNight", settings.Settings.UploadSpeedOverrideNight);
            // The trimmed provider text is kept as sent, even if unrecognized; a null provider
            // removes this key.
            Set("DeviceSettings:S3ProviderRaw", settings.Settings.Provider?.Trim());
            // Unrecognized names return null, leaving Local:S3Provider and the registry value
            // unchanged.
            var persistedProvider = NormalizeProviderToPersistedValue(settings.Settings.Provider);
            if (persistedProvider != null)
            {
                Set("Local:S3Provider", persistedProvider);
                _registryStore?.Set("Software\\Torterex\\Propojka", "S3Provider", persistedProvider);
            }
            if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeExePath))
            {
                Set("Local:VaTechBridgeExePath", settings.Settings.VaTechBridgeExePath);
            }

            // Under enforcement a server work dir is replaced by the resolver path, matching the
            // earlier write; a blank one leaves the stored dir as is.
            if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeWorkDir))
            {
                var workDir = AppPathResolver.IsAppDataEnforced()
                    ? AppPathResolver.GetVaTechBridgeWorkDir()
                    : settings.Settings.VaTechBridgeWorkDir;
                Set("Local:VaTechBridgeWorkDir", workDir);
            }
        }
    }

    public void SetExternalDataProfiles(
        IEnumerable<ExternalDataProfile> profiles,
        X509Certificate2 cert,
        string publicCert)
    {
        // Indices follow enumeration order from zero; the final count bounds which keys survive
        // cleanup.
        var profileCount = 0;
        foreach (var profile in profiles)
        {
            var index = profileCount++;
            var prefix = $"ExternalDataProfiles:{index}";

            Set($"{prefix}:Bucket", profile.Bucket ?? string.Empty);
            Set($"{prefix}:BucketPath", profile.BucketPath ?? string.Empty);
            // A missing id removes any id previously stored at this index.
            if (profile.IdExternalDataProfile.HasValue)
            {
                Set($"{prefix}:IdExternalDataProfile", profile.IdExternalDataProfile.Value);
            }
            else
            {
                Set($"{prefix}:IdExternalDataProfile", null);
            }

            Set($"{prefix}:Path", profile.Path ?? string.Empty);
            Set($"{prefix}:DeviceType", profile.DeviceType ?? string.Empty);
            Set($"{prefix}:SyncRole", profile.SyncRole ?? string.Empty);
            Set($"{prefix}:SourceRights", profile.SourceRights ?? string.Empty);
            Set($"{prefix}:TargetRights", profile.TargetRights ?? string.Empty);
            // Decrypts credentials with the given certificate; missing input is passed as empty
            // text and a null result is stored as empty.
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

        // If five profiles were stored before and three now, keys under indices 3 and 4 are
        // deleted.
        ClearStaleExternalDataProfileKeys(profileCount);
    }

    private void ClearStaleExternalDataProfileKeys(int profileCount)
    {
        // Matching keys are snapshotted with ToArray so removals do not change the set being
        // walked.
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

        // For "ExternalDataProfiles:3:Bucket" the text up to the first colon, "3", is the index; a
        // key ending at the prefix or with a non-numeric segment is not treated as a profile key.
        var suffix = key["ExternalDataProfiles:".Length..];
        if (suffix.Length == 0)
        {
            return false;
        }

        var separator = suffix.IndexOf(':');
        return int.TryParse(separator >= 0 ? suffix.Substring(0, separator) : suffix, out index);
    }

    private static string? NormalizeProviderToPersistedValue(string? rawProvider)
    {
        // Case and surrounding spaces are ignored: " SeaweedFS " maps to "aws" and "MinIO-Legacy"
        // to "minio"; null or any other name gives null.
        return rawProvider?.Trim().ToLowerInvariant() switch
        {
            "seaweedfs" or "seaweed" or "aws" or "aws-s3" or "awss3" => "aws",
            "legacy" or "minio" or "miniolegacy" or "minio-legacy" or "s3" => "minio",
            _ => null
        };
    }

    private static bool TryParseMaxFileMetadataJsonBytes(string? rawValue, out int maxBytes)
    {
        maxBytes = 0;
        // Accepts only an optional leading sign and digits in the invariant culture; "-2048"
        // parses but fails the lower bound.
        if (!int.TryParse(rawValue, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out var value) ||
            value < MinMaxFileMetadataJsonBytes ||
            value > MaxMaxFileMetadataJsonBytes)
        {
            return false;
        }

        maxBytes = value;
        return true;
    }

    /// <summary>
    /// Recursively walks key segments, making case-insensitive child maps as needed, so
    /// "DeviceSettings:LogLevel" ends as root["DeviceSettings"]["LogLevel"].
    /// </summary>
    private static void Insert(IDictionary<string, object?> node, string[] parts, int index, object? value)
    {
        var key = parts[index];
        if (index == parts.Length - 1)
        {
            node[key] = value;
            return;
        }

        // A non-map value at an intermediate segment is overwritten by a new map; because map
        // enumeration order is not fixed, a key that is both leaf and parent ends up as whichever
        // was written last.
        if (!node.TryGetValue(key, out var child) || child is not IDictionary<string, object?> childMap)
        {
            childMap = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            node[key] = childMap;
        }

        Insert(childMap, parts, index + 1, value);
    }
}
