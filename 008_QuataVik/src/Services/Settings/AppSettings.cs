/*
 * Reads typed values from the injected IAppConfig by colon-separated key paths and builds settings
 * records for local options, the device identity, numbered external data profiles and one global
 * metadata size limit. Profiles are produced lazily by index, and each profile filter comes from
 * its own flat key first, falling back to the first usable entry in that profile's SyncRules list.
 * The global limit is gated by a presence flag: when absent, the default is used; when present,
 * the raw text must parse and fall within range or the call throws. The setters write straight
 * back through IAppConfig, and ValidateOrThrow checks the combined result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Settings;

internal sealed class AppSettings : IAppSettings
{
    /// <summary>
    /// The metadata limit is read through two keys, a flag saying the setting exists and its
    /// unparsed text, so that a malformed value can be rejected instead of turned into a default.
    /// </summary>
    private const string MetadataLimitPresentKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Present";
    private const string MetadataLimitRawKey = "Internal:GlobalSettings:MaxFileMetadataJsonBytes:Raw";
    /// <summary>
    /// The default equals the upper bound, 131,072 bytes (128 × 1,024), so an absent setting
    /// behaves like the largest allowed value.
    /// </summary>
    private const int DefaultMaxFileMetadataJsonBytes = 131_072;
    private const int MinMaxFileMetadataJsonBytes = 1_024;
    private const int MaxMaxFileMetadataJsonBytes = 131_072;

    private readonly IAppConfig _appConfig;

    public AppSettings(IAppConfig appConfig)
    {
        _appConfig = appConfig;
    }

    public LocalSettings GetLocal()
    {
        // A zero or negative interval is replaced by 60 minutes before the record is built.
        var interval = _appConfig.Get<int>("Local:Update:IntervalMinutes");
        if (interval <= 0)
            interval = 60;

        // The arguments are positional, so their order must match the LocalSettings constructor.
        return new LocalSettings(
            _appConfig.Get<bool>("Local:UseLocalApicore"),
            _appConfig.Get<bool>("Local:UseLocalTorterexJsAuth"),
            _appConfig.Get<bool>("Local:PerfLogTiming"),
            _appConfig.Get<bool>("Local:SkipUpdate"),
            _appConfig.Get<string>("Local:OverrideArguments"),
            interval,
            _appConfig.Get<bool>("Local:RunAsDaemon")
        );
    }

    public DeviceSettings GetDevice()
    {
        // Device:Id is preferred, and Local:DeviceId is read only when it yields null; SetDeviceId
        // writes both keys so that they agree.
        return new DeviceSettings(
            _appConfig.Get<string>("Device:Id") ?? _appConfig.Get<string>("Local:DeviceId"),
            _appConfig.Get<string>("Device:publicCert")
        );
    }

    /// <summary>
    /// This is an iterator, so nothing is read until enumeration starts, and each enumeration reads
    /// the configuration again; maxProfiles caps how many indexes are probed.
    /// </summary>
    public IEnumerable<ExternalDataProfileSettings> GetExternalDataProfiles(int maxProfiles = 1000)
    {
        for (var index = 0; index < maxProfiles; index++)
        {
            var prefix = $"ExternalDataProfiles:{index}";

            var path = _appConfig.Get<string>($"{prefix}:Path");
            var role = _appConfig.Get<string>($"{prefix}:SyncRole");
            var bucket = _appConfig.Get<string>($"{prefix}:Bucket");
            // Enumeration stops at the first index where Path, SyncRole and Bucket are all null,
            // so a gap ends the list. For example, entries at 0 and 2 with none at 1 yield only
            // index 0. Blank but non-null values do not stop it.
            if (path is null && role is null && bucket is null)
                yield break;

            var syncRulesKey = $"{prefix}:SyncRules";
            // The SyncRules list supplies values only where the flat keys below are null.
            var legacyRules = _appConfig.Get<List<Dictionary<string, JToken>>>(syncRulesKey);

            // The flat key wins whenever it is non-null. If it is null and SyncRules is [{},
            // {"FileRegexMask":"a"}], the first rule lacks the key, so "a" comes from the second
            // rule.
            var folderMask = _appConfig.Get<string>($"{prefix}:FolderRegexMask") ?? ReadLegacyStringFromSyncRules(legacyRules, "FolderRegexMask");
            var folderExclude = _appConfig.Get<string>($"{prefix}:FolderRegexExclude") ?? ReadLegacyStringFromSyncRules(legacyRules, "FolderRegexExclude");
            var fileMask = _appConfig.Get<string>($"{prefix}:FileRegexMask") ?? ReadLegacyStringFromSyncRules(legacyRules, "FileRegexMask");
            var fileExclude = _appConfig.Get<string>($"{prefix}:FileRegexExclude") ?? ReadLegacyStringFromSyncRules(legacyRules, "FileRegexExclude");

            // Nullable reads keep an absent value as null, so the ?? fallback to SyncRules can
            // apply.
            var dateCreatedMin = _appConfig.Get<DateTimeOffset?>($"{prefix}:DateCreatedMin") ?? ReadLegacyDateFromSyncRules(legacyRules, "DateCreatedMin");
            var dateCreatedMax = _appConfig.Get<DateTimeOffset?>($"{prefix}:DateCreatedMax") ?? ReadLegacyDateFromSyncRules(legacyRules, "DateCreatedMax");
            var maxFileSizeBytes = _appConfig.Get<long?>($"{prefix}:MaxFileSizeBytes") ?? ReadLegacyInt64FromSyncRules(legacyRules, "MaxFileSizeBytes");

            var externalDataProfileId = _appConfig.Get<Guid>($"{prefix}:IdExternalDataProfile");
            var sourceRights = _appConfig.Get<string>($"{prefix}:SourceRights");
            var targetRights = _appConfig.Get<string>($"{prefix}:TargetRights");
            var bucketPath = _appConfig.Get<string>($"{prefix}:BucketPath");
            var deviceType = _appConfig.Get<string>($"{prefix}:DeviceType");
            var accessKey = _appConfig.Get<string>($"{prefix}:AccessKey");
            var secretKey = _appConfig.Get<string>($"{prefix}:SecretKey");
            var plainFileMask = _appConfig.Get<string>($"{prefix}:FileMask");
            var plainFileExclude = _appConfig.Get<string>($"{prefix}:FileExclude");
            var pairing = _appConfig.Get<ExternalDataPairingSettings>($"{prefix}:Pairing");
            var legacyPairing = _appConfig.Get<ExternalDataLegacyPairingSettings>($"{prefix}:LegacyPairing");

            yield return new ExternalDataProfileSettings(
                index,
                externalDataProfileId,
                path,
                role,
                sourceRights,
                targetRights,
                bucket,
                bucketPath,
                deviceType,
                accessKey,
                secretKey,
                plainFileMask,
                plainFileExclude,
                folderMask,
                folderExclude,
                fileMask,
                fileExclude,
                dateCreatedMin,
                dateCreatedMax,
                maxFileSizeBytes,
                pairing,
                legacyPairing
            );
        }
    }

    public GlobalSettings GetGlobalSettings()
    {
        // Missing global settings must preserve current behavior.
        var present = _appConfig.Get<bool?>(MetadataLimitPresentKey) == true;
        // Any value other than true, including null, counts as absent and returns the default.
        if (!present)
            return new GlobalSettings(DefaultMaxFileMetadataJsonBytes);

        var raw = _appConfig.Get<string>(MetadataLimitRawKey);
        // Only a leading sign is allowed, so surrounding spaces or group separators fail. For
        // example, "2048" is accepted, while "512", "200000" and "-5" all throw.
        if (raw is null
            || !int.TryParse(raw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var value)
            || value < MinMaxFileMetadataJsonBytes
            || value > MaxMaxFileMetadataJsonBytes)
        {
            throw new InvalidOperationException(
                "Invalid GlobalSettings:MaxFileMetadataJsonBytes; expected an integer from " +
                $"{MinMaxFileMetadataJsonBytes} through {MaxMaxFileMetadataJsonBytes}.");
        }

        return new GlobalSettings(value);
    }

    /// <summary>
    /// A whitespace-only or empty result becomes null, so a blank legacy entry reads the same as a
    /// missing one.
    /// </summary>
    private static string? ReadLegacyStringFromSyncRules(IReadOnlyList<Dictionary<string, JToken>>? syncRules, string key)
    {
        var token = FindFirstLegacyRuleToken(syncRules, key);
        if (token is null)
            return null;

        // String tokens are taken as-is; any other token type is converted through its ToString
        // text.
        var str = token.Type == JTokenType.String ? token.Value<string>() : token.ToString();
        return string.IsNullOrWhiteSpace(str) ? null : str;
    }

    private static DateTimeOffset? ReadLegacyDateFromSyncRules(IReadOnlyList<Dictionary<string, JToken>>? syncRules, string key)
    {
        var token = FindFirstLegacyRuleToken(syncRules, key);
        if (token is null)
            return null;

        // The JSON reader may already have turned a date string into a DateTime or DateTimeOffset,
        // so those values are used directly instead of being re-parsed.
        if (token is JValue jvalue)
        {
            if (jvalue.Value is DateTimeOffset dto)
                return dto;
            // An unspecified kind is treated as UTC (offset zero), while Local or Utc kinds keep
            // the offset DateTimeOffset assigns them.
            if (jvalue.Value is DateTime dt)
                return dt.Kind == DateTimeKind.Unspecified ? new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Utc)) : new DateTimeOffset(dt);
        }

        // Any other token is parsed as invariant-culture text; unparseable text yields null rather
        // than an exception.
        var text = token.Type == JTokenType.String ? token.Value<string>() : token.ToString();

        return DateTimeOffset.TryParse(
            text,
            CultureInfo.InvariantCulture,
            DateTimeStyles.RoundtripKind,
            out var parsed
        ) ? parsed : null;
    }

    private static long? ReadLegacyInt64FromSyncRules(IReadOnlyList<Dictionary<string, JToken>>? syncRules, string key)
    {
        var token = FindFirstLegacyRuleToken(syncRules, key);
        if (token is null)
            return null;

        if (token.Type == JTokenType.Integer)
            return token.Value<long>();
        // A fractional value is truncated toward zero through decimal, so 12.9 becomes 12.
        if (token.Type == JTokenType.Float)
            return (long)token.Value<decimal>();

        var text = token.Type == JTokenType.String ? token.Value<string>() : token.ToString();
        // NumberStyles.Integer allows surrounding whitespace and a sign; anything else, such as
        // "1e3", yields null.
        return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : null;
    }

    /// <summary>
    /// Rules are searched in list order; an entry whose value is JSON null or undefined is skipped,
    /// so a later rule can still supply the key. A null list yields null.
    /// </summary>
    private static JToken? FindFirstLegacyRuleToken(IReadOnlyList<Dictionary<string, JToken>>? syncRules, string key)
    {
        if (syncRules is null)
            return null;

        foreach (var rule in syncRules)
        {
            if (rule.TryGetValue(key, out var token))
            {
                if (token.Type != JTokenType.Null && token.Type != JTokenType.Undefined)
                    return token;
            }
        }

        return null;
    }

    public void SetRunAsDaemon(bool runAsDaemon)
    {
        _appConfig.Set("Local:RunAsDaemon", runAsDaemon);
    }

    public void SetDeviceId(Guid deviceId)
    {
        // The GUID is written in its default hyphenated form under both device-id keys read by
        // GetDevice.
        var idString = deviceId.ToString();
        _appConfig.Set("Device:Id", idString);
        _appConfig.Set("Local:DeviceId", idString);
    }

    public void SetPublicCert(string publicCert)
    {
        _appConfig.Set("Device:publicCert", publicCert);
    }

    public void ValidateOrThrow()
    {
        // Strict validation: fail fast if required keys are missing.

        var local = GetLocal();
        if (local.UpdateIntervalMinutes <= 0)
            throw new InvalidOperationException("Invalid Local:Update:IntervalMinutes. It must be greater than zero.");

        // Enumerating the profiles here applies the same gap rule as GetExternalDataProfiles, so
        // profiles after a gap are not checked.
        foreach (var profile in GetExternalDataProfiles(maxProfiles: 1000))
        {
            var hasBucket = !string.IsNullOrWhiteSpace(profile.Bucket);
            var hasPath = !string.IsNullOrWhiteSpace(profile.Path);

            // The role match is a case-insensitive substring test, so "source" or "SOURCE_TARGET"
            // both qualify; such a profile needs a non-blank Path and Bucket, and the first
            // failing index throws. Other roles are not checked.
            if (profile.SyncRole?.Contains("SOURCE", StringComparison.OrdinalIgnoreCase) == true)
            {
                if (!hasBucket || !hasPath)
                    throw new InvalidOperationException($"ExternalDataProfiles:{profile.Index} is SOURCE but missing Path or Bucket.");
            }
        }
    }
}
