/*
 * Builds a point-in-time configuration snapshot DTO from app diagnostics, local and device
 * settings, session state, update-feed settings and the flat config store. Collect calls one
 * builder per section, and each builder reads its sources directly. Signing values come from
 * ordered key lists, where the first key holding a usable value wins. Secrets are masked, reduced
 * to presence flags or replaced with "[REDACTED]". The raw config dictionary is walked recursively
 * so that nested keys get the same redaction and pairing-summary rules as top-level ones.
 */
using API_Shared.DTO.Propojka;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Diagnostics;
using System.Net.NetworkInformation;

namespace QuataVik.Services.Configuration;

internal sealed class CurrentConfigurationSnapshotService
{
    /// <summary>
    /// Matched as case-insensitive substrings of a config key, so any key containing one of these
    /// anywhere, such as "AuthTokenTimeout", has its whole value redacted.
    /// </summary>
    private static readonly string[] SensitiveKeyFragments =
    [
        "apikey",
        "bearer",
        "password",
        "private",
        "refresh",
        "token"
    ];

    /// <summary>
    /// In this and the following key arrays, order is priority: GetFirstString, GetFirstInt and
    /// GetFirstDateTimeUtc return the value of the earliest key that yields something usable, so
    /// the unprefixed key beats its "Local:" variant here.
    /// </summary>
    private static readonly string[] SigningThumbprintKeys =
    [
        "Signing:ParamThumbprint",
        "Local:Signing:ParamThumbprint",
        "Local:Signing:Thumbprint",
        "Signing:Thumbprint"
    ];

    private static readonly string[] SigningValidUntilKeys =
    [
        "Signing:ValidUntil",
        "Local:Signing:ValidUntil",
        "Signing:CertificateValidUntilUtc",
        "Local:Signing:CertificateValidUntilUtc"
    ];

    private static readonly string[] SigningProfileKeys =
    [
        "Signing:ProfileName",
        "Local:Signing:ProfileName"
    ];

    private static readonly string[] SigningTypeKeys =
    [
        "Signing:SignType",
        "Local:Signing:SignType",
        "Signing:SignatureType",
        "Local:Signing:SignatureType"
    ];

    private static readonly string[] SigningStoreLocationKeys =
    [
        "Signing:ParamLocation",
        "Local:Signing:ParamLocation",
        "Signing:StoreLocation",
        "Local:Signing:StoreLocation"
    ];

    private static readonly string[] SigningPositionKeys =
    [
        "Signing:Position",
        "Local:Signing:Position"
    ];
    private readonly IAppConfig _appConfig;
    private readonly IAppSettings _appSettings;
    private readonly IAppDiagnostics _appDiagnostics;
    private readonly ISessionStateService _sessionStateService;
    private readonly IUpdateFeedSettings _updateFeedSettings;

    public CurrentConfigurationSnapshotService(
        IAppConfig appConfig,
        IAppSettings appSettings,
        IAppDiagnostics appDiagnostics,
        ISessionStateService sessionStateService,
        IUpdateFeedSettings updateFeedSettings)
    {
        _appConfig = appConfig;
        _appSettings = appSettings;
        _appDiagnostics = appDiagnostics;
        _sessionStateService = sessionStateService;
        _updateFeedSettings = updateFeedSettings;
    }

    /// <summary>
    /// Diagnostics are collected once and shared by the version lookup and the device section, so
    /// both reflect the same reading. CollectedAtUtc is stamped when the DTO is built, not when
    /// each source was read.
    /// </summary>
    public GetCurrentConfigurationSnapshotDto Collect()
    {
        var diagnostics = _appDiagnostics.Collect();
        var localSettings = _appSettings.GetLocal();
        var deviceSettings = _appSettings.GetDevice();

        return new GetCurrentConfigurationSnapshotDto
        {
            CollectedAtUtc = DateTime.UtcNow,
            AppVersion = ResolveAppVersion(diagnostics),
            Device = BuildDevice(deviceSettings, diagnostics),
            Session = BuildSession(),
            Update = BuildUpdate(localSettings),
            Signing = BuildSigning(),
            Health = BuildHealth(),
            ExternalDataProfiles = BuildExternalDataProfiles(),
            ConfigSnapshot = SanitizeConfigSnapshot(_appConfig.SerializeToJsonDictionary())
        };
    }

    /// <summary>
    /// Both DeviceName and MachineName come from Environment.MachineName, so the two fields always
    /// match. A DeviceId that is not a valid GUID becomes null rather than failing the snapshot.
    /// </summary>
    private GetCurrentConfigurationDeviceDto BuildDevice(DeviceSettings deviceSettings, AppDiagnostics.Info diagnostics)
    {
        return new GetCurrentConfigurationDeviceDto
        {
            IdDevice = TryParseGuid(deviceSettings.DeviceId),
            DeviceName = NullIfWhiteSpace(Environment.MachineName),
            PublicCertMask = MaskValue(deviceSettings.PublicCert),
            MachineName = NullIfWhiteSpace(Environment.MachineName),
            OsVersion = NullIfWhiteSpace(diagnostics.OsDescription),
            IpAddress = NullIfWhiteSpace(diagnostics.LocalIPv4),
            MacAddress = NullIfWhiteSpace(GetPrimaryMacAddress())
        };
    }

    private GetCurrentConfigurationSessionDto BuildSession()
    {
        // Computed first so the two expiry checks below run only when an expiry exists; the &&
        // short-circuits and leaves both flags false with no call into the session service.
        var hasBearerExpiry = _sessionStateService.BearerExpiresAtUtc.HasValue;

        return new GetCurrentConfigurationSessionDto
        {
            IdUser = _sessionStateService.UserId == Guid.Empty ? null : _sessionStateService.UserId,
            ApiCoreUrl = NullIfWhiteSpace(_sessionStateService.ApiCoreUrl),
            IsAuthenticated = _sessionStateService.IsAuthenticated,
            BearerExpiresAtUtc = _sessionStateService.BearerExpiresAtUtc?.UtcDateTime,
            IsBearerNearExpiry = hasBearerExpiry && _sessionStateService.IsBearerNearExpiry(TimeSpan.FromMinutes(5)),
            IsBearerExpired = hasBearerExpiry && _sessionStateService.IsBearerExpired()
        };
    }

    private GetCurrentConfigurationUpdateDto BuildUpdate(LocalSettings localSettings)
    {
        var selectedProfile = _updateFeedSettings.GetSelectedProfile();
        var customFeedUrl = _updateFeedSettings.GetCustomFeedUrl();
        var resolvedFeedUrl = _updateFeedSettings.GetEffectiveFeedUrl();

        // Nullable reads let an absent config key appear as null instead of false, which keeps
        // "not set" distinct from "disabled".
        return new GetCurrentConfigurationUpdateDto
        {
            UpdateEnabledGlobal = _appConfig.Get<bool?>("GlobalSettings:UpdateEnabled"),
            UpdateEnabledDevice = _appConfig.Get<bool?>("DeviceSettings:UpdateEnabled"),
            IsServiceEnabled = _appConfig.Get<bool?>("DeviceSettings:IsServiceEnabled"),
            IsSyncActive = _appConfig.Get<bool?>("DeviceSettings:IsSyncActive"),
            SkipUpdate = localSettings.SkipUpdate,
            UpdateIntervalMinutes = localSettings.UpdateIntervalMinutes,
            MaxFileMetadataJsonBytes = GetMetadataLimitForSnapshot(),
            UpdateUrl = NullIfWhiteSpace(_appConfig.Get<string>("GlobalSettings:UpdateUrl")),
            FeedProfile = NullIfWhiteSpace(selectedProfile),
            CustomFeedUrl = NullIfWhiteSpace(customFeedUrl),
            ResolvedFeedUrl = NullIfWhiteSpace(resolvedFeedUrl)
        };
    }

    private GetCurrentConfigurationSigningDto BuildSigning()
    {
        // The thumbprint is passed through MaskValue, so only its edges leave the process. The two
        // boolean flags use non-nullable Get<bool> and therefore cannot report "not set".
        return new GetCurrentConfigurationSigningDto
        {
            CertificateThumbprintMask = MaskValue(GetFirstString(SigningThumbprintKeys)),
            CertificateValidUntilUtc = GetFirstDateTimeUtc(SigningValidUntilKeys),
            ProfileName = GetFirstString(SigningProfileKeys),
            SignatureType = GetFirstString(SigningTypeKeys),
            StoreLocation = GetFirstString(SigningStoreLocationKeys),
            Position = GetFirstInt(SigningPositionKeys),
            AutoSelectCertificate = _appConfig.Get<bool>("Local:Automation:AutoSelectCertificate"),
            CertInfoNativeModal = _appConfig.Get<bool>("Local:Ui:CertInfoNativeModal")
        };
    }

    private GetCurrentConfigurationHealthDto BuildHealth()
    {
        return new GetCurrentConfigurationHealthDto
        {
            Registry = GetHealthString("Health:Registry"),
            PublicCert = GetHealthString("Health:PublicCert"),
            DeviceSettings = GetHealthString("Health:DeviceSettings"),
            ApiCore = GetHealthString("Health:ApiCore"),
            Profiles = GetHealthString("Health:Profiles"),
            Init = GetHealthString("Health:Init"),
            Startup = GetHealthString("Health:Startup"),
            StartupRecovery = GetHealthString("Health:StartupRecovery"),
            InitAttempts = _appConfig.Get<int?>("Health:InitAttempts"),
            StartupRecoveryAttemptCount = _appConfig.Get<int?>("Health:StartupRecoveryAttemptCount"),
            StartupRecoveryNextDelaySeconds = _appConfig.Get<int?>("Health:StartupRecoveryNextDelaySeconds"),
            StartupRecoveryLastError = NullIfWhiteSpace(_appConfig.Get<string>("Health:StartupRecoveryLastError")),
            LifecycleConfig = new GetCurrentConfigurationLifecycleConfigDto
            {
                StartupTimeoutSeconds = _appConfig.Get<int?>("Local:Lifecycle:StartupTimeoutSeconds"),
                ShutdownDrainSeconds = _appConfig.Get<int?>("Local:Lifecycle:ShutdownDrainSeconds"),
                RecoveryIntervalSeconds = _appConfig.Get<int?>("Local:Lifecycle:RecoveryIntervalSeconds"),
                RecoveryMaxBackoffSeconds = _appConfig.Get<int?>("Local:Lifecycle:RecoveryMaxBackoffSeconds"),
                IntentOverloadWarnEvery = _appConfig.Get<int?>("Local:Lifecycle:IntentOverloadWarnEvery"),
                ShutdownMode = NullIfWhiteSpace(_appConfig.Get<string>("Local:Lifecycle:ShutdownMode")),
                InjectStartupDelayOnceMs = _appConfig.Get<int?>("Local:Lifecycle:InjectStartupDelayOnceMs"),
                InjectStartupFailOnce = _appConfig.Get<bool?>("Local:Lifecycle:InjectStartupFailOnce")
            },
            Lifecycle = new GetCurrentConfigurationLifecycleHealthDto
            {
                IntentCoalescedTotal = _appConfig.Get<int?>("Health:Lifecycle:IntentCoalescedTotal"),
                IntentCoalescedProtocol = _appConfig.Get<int?>("Health:Lifecycle:IntentCoalescedProtocol"),
                IntentCoalescedTray = _appConfig.Get<int?>("Health:Lifecycle:IntentCoalescedTray"),
                IntentDroppedTotal = _appConfig.Get<int?>("Health:Lifecycle:IntentDroppedTotal"),
                IntentDroppedProtocol = _appConfig.Get<int?>("Health:Lifecycle:IntentDroppedProtocol"),
                IntentDroppedTray = _appConfig.Get<int?>("Health:Lifecycle:IntentDroppedTray"),
                ProtocolDedupSkippedTotal = _appConfig.Get<int?>("Health:Lifecycle:ProtocolDedupSkippedTotal")
            }
        };
    }

    private List<GetCurrentConfigurationExternalDataProfileDto> BuildExternalDataProfiles()
    {
        // The argument 1000 is passed straight to the settings service. Path and BucketPath are
        // always null, and the access and secret keys appear only as presence flags, so no
        // location or credential value enters this list.
        return _appSettings.GetExternalDataProfiles(1000)
            .Select(profile => new GetCurrentConfigurationExternalDataProfileDto
            {
                Index = profile.Index,
                IdExternalDataProfile = profile.IdExternalDataProfile == Guid.Empty ? null : profile.IdExternalDataProfile,
                Bucket = NullIfWhiteSpace(profile.Bucket),
                Path = null,
                BucketPath = null,
                DeviceType = NullIfWhiteSpace(profile.DeviceType),
                SyncRole = NullIfWhiteSpace(profile.SyncRole),
                SourceRights = NullIfWhiteSpace(profile.SourceRights),
                TargetRights = NullIfWhiteSpace(profile.TargetRights),
                FileMask = NullIfWhiteSpace(profile.FileMask),
                FileExclude = NullIfWhiteSpace(profile.FileExclude),
                FolderRegexMask = NullIfWhiteSpace(profile.FolderRegexMask),
                FolderRegexExclude = NullIfWhiteSpace(profile.FolderRegexExclude),
                FileRegexMask = NullIfWhiteSpace(profile.FileRegexMask),
                FileRegexExclude = NullIfWhiteSpace(profile.FileRegexExclude),
                DateCreatedMin = profile.DateCreatedMin,
                DateCreatedMax = profile.DateCreatedMax,
                MaxFileSizeBytes = profile.MaxFileSizeBytes,
                HasAccessKey = !string.IsNullOrWhiteSpace(profile.AccessKey),
                HasSecretKey = !string.IsNullOrWhiteSpace(profile.SecretKey),
                Pairing = profile.Pairing == null ? null : BuildPairingSummary(profile.Pairing)
            })
            .ToList();
    }

    private static GetCurrentConfigurationExternalDataProfilePairingDto BuildPairingSummary(ExternalDataPairingSettings pairing)
    {
        // For version 2 the targets come from the allowlist as Kind or Kind:TypeCode, and a null
        // allowlist yields an empty array. Every other version lists each rule's TargetField. For
        // example, allowlist entries (A, null), (B, x) and (A, null) give ["A", "B:x"] after the
        // distinct-and-sort step below.
        var targets = pairing.Version == 2
            ? pairing.TargetAllowlist?.Select(target => target.TypeCode is null
                ? target.Kind
                : $"{target.Kind}:{target.TypeCode}")
                ?.ToArray() ?? Array.Empty<string>()
            : pairing.Rules.Select(rule => rule.TargetField).ToArray();

        return new GetCurrentConfigurationExternalDataProfilePairingDto
        {
            Version = pairing.Version,
            RuleCount = pairing.Rules.Count,
            Targets = targets.Distinct(StringComparer.Ordinal).OrderBy(target => target, StringComparer.Ordinal).ToList()
        };
    }

    /// <summary>
    /// The top level is handled the same way as SanitizeDictionary. The result dictionary is
    /// case-insensitive, so source keys that differ only in case collapse into one entry, and the
    /// later one wins.
    /// </summary>
    private Dictionary<string, object?> SanitizeConfigSnapshot(IDictionary<string, object?> source)
    {
        var sanitized = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var (key, value) in source)
        {
            // LegacyPairing entries are dropped entirely rather than redacted.
            if (key.Equals("LegacyPairing", StringComparison.OrdinalIgnoreCase))
                continue;

            sanitized[key] = SanitizeNode(key, value);
        }

        return sanitized;
    }

    /// <summary>
    /// The checks run in a fixed order: pairing summary first, then path-like keys, then sensitive
    /// fragments, and only then recursion. A key that matches an earlier rule is never inspected
    /// deeper. The parent's key is passed down to list items, so every element of a list stored
    /// under a sensitive key is redacted too.
    /// </summary>
    private static object? SanitizeNode(string key, object? value)
    {
        // The Pairing shortcut applies only when the value really is pairing settings; any other
        // value under a "Pairing" key continues through the remaining rules.
        if (key.Equals("Pairing", StringComparison.OrdinalIgnoreCase) &&
            value is ExternalDataPairingSettings pairing)
        {
            var summary = BuildPairingSummary(pairing);
            return new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase)
            {
                ["Version"] = summary.Version,
                ["RuleCount"] = summary.RuleCount,
                ["Targets"] = summary.Targets
            };
        }

        // Path-like keys keep null as null, so the snapshot still shows that no path was set.
        // Sensitive keys below return the marker even for null values.
        if (key.Contains("path", StringComparison.OrdinalIgnoreCase))
            return value is null ? null : "[REDACTED]";

        if (IsSensitiveKey(key))
            return "[REDACTED]";

        // A string is an IEnumerable of char, not of object?, so it falls through to the last arm
        // unchanged. A List<string> matches the list arm through covariance, and each element is
        // checked again against the parent key.
        return value switch
        {
            IDictionary<string, object?> children => SanitizeDictionary(children),
            System.Collections.IDictionary legacyChildren => SanitizeDictionary(ToObjectDictionary(legacyChildren)),
            System.Collections.Generic.IEnumerable<object?> items => items.Select(item => SanitizeNode(key, item)).ToList(),
            _ => value
        };
    }

    /// <summary>
    /// Only InvalidOperationException from the global-settings lookup is mapped to null, so the
    /// snapshot can still be built when global settings are unavailable. Any other exception
    /// propagates out of Collect.
    /// </summary>
    private int? GetMetadataLimitForSnapshot()
    {
        try
        {
            return _appSettings.GetGlobalSettings().MaxFileMetadataJsonBytes;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Same filtering as SanitizeConfigSnapshot, applied at every nested level through
    /// SanitizeNode.
    /// </summary>
    private static Dictionary<string, object?> SanitizeDictionary(IDictionary<string, object?> source)
    {
        var sanitized = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var (key, value) in source)
        {
            if (key.Equals("LegacyPairing", StringComparison.OrdinalIgnoreCase))
                continue;

            sanitized[key] = SanitizeNode(key, value);
        }

        return sanitized;
    }

    private static Dictionary<string, object?> ToObjectDictionary(System.Collections.IDictionary source)
    {
        var result = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (System.Collections.DictionaryEntry entry in source)
        {
            // Entries whose key is not a string are silently dropped, because the sanitizer
            // matches rules only against string keys.
            if (entry.Key is string key)
                result[key] = entry.Value;
        }

        return result;
    }

    private static bool IsSensitiveKey(string key)
    {
        return SensitiveKeyFragments.Any(fragment => key.Contains(fragment, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Whitespace-only values count as missing, so a blank higher-priority key falls through to the
    /// next one. The returned value is trimmed.
    /// </summary>
    private string? GetFirstString(IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            var value = NullIfWhiteSpace(_appConfig.Get<string>(key));
            if (value != null)
                return value;
        }

        return null;
    }

    /// <summary>
    /// Stops at the first key that yields a non-null integer, and returns null when none does.
    /// </summary>
    private int? GetFirstInt(IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            var value = _appConfig.Get<int?>(key);
            if (value != null)
                return value;
        }

        return null;
    }

    /// <summary>
    /// Each key is tried first as a typed DateTime and then as a string parsed with the current
    /// culture. A null or unparsable string makes TryParse return false, and the loop moves on to
    /// the next key. Unspecified kinds are taken as already being UTC, while Local values are
    /// converted. For example, "2030-01-01 08:00" with no zone is returned as 08:00 UTC.
    /// </summary>
    private DateTime? GetFirstDateTimeUtc(IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            var dateTimeValue = _appConfig.Get<DateTime?>(key);
            if (dateTimeValue != null)
            {
                return dateTimeValue.Value.Kind == DateTimeKind.Unspecified
                    ? DateTime.SpecifyKind(dateTimeValue.Value, DateTimeKind.Utc)
                    : dateTimeValue.Value.ToUniversalTime();
            }

            var stringValue = _appConfig.Get<string>(key);
            if (DateTime.TryParse(stringValue, out var parsed))
            {
                return parsed.Kind == DateTimeKind.Unspecified
                    ? DateTime.SpecifyKind(parsed, DateTimeKind.Utc)
                    : parsed.ToUniversalTime();
            }
        }

        return null;
    }

    private string? GetHealthString(string key) => NullIfWhiteSpace(_appConfig.Get<string>(key));

    private static Guid? TryParseGuid(string? value) => Guid.TryParse(value, out var guid) ? guid : null;

    /// <summary>
    /// Returns the first of five version fields that is not blank, in the order shown, trimmed. It
    /// returns null only when all five are blank.
    /// </summary>
    private static string? ResolveAppVersion(AppDiagnostics.Info diagnostics)
    {
        return NullIfWhiteSpace(diagnostics.VelopackVersion)
               ?? NullIfWhiteSpace(diagnostics.ProductVersion)
               ?? NullIfWhiteSpace(diagnostics.FileVersion)
               ?? NullIfWhiteSpace(diagnostics.AssemblyVersion)
               ?? NullIfWhiteSpace(diagnostics.InformationalVersion);
    }

    /// <summary>
    /// Used throughout so that empty or whitespace strings are reported as null and padded values
    /// are trimmed.
    /// </summary>
    private static string? NullIfWhiteSpace(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }

    /// <summary>
    /// Values of ten characters or fewer are fully replaced. Longer ones keep the first six and
    /// last four characters: for example, "ABCDEF1234567890" (16 characters) becomes
    /// "ABCDEF...7890".
    /// </summary>
    private static string? MaskValue(string? value)
    {
        var normalized = NullIfWhiteSpace(value);
        if (normalized == null)
            return null;

        return normalized.Length <= 10
            ? "[REDACTED]"
            : normalized[..6] + "..." + normalized[^4..];
    }

    /// <summary>
    /// Takes the first interface, in the order the OS enumerates them, that is up, is neither
    /// loopback nor tunnel, and has a non-empty physical address. PhysicalAddress.ToString gives
    /// hex digits with no separators. Any failure in enumeration is swallowed and reported as null,
    /// so a network query error does not stop the snapshot.
    /// </summary>
    private static string? GetPrimaryMacAddress()
    {
        try
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up
                                           && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                           && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(networkInterface => networkInterface.GetPhysicalAddress()?.ToString())
                .FirstOrDefault(address => !string.IsNullOrWhiteSpace(address));
        }
        catch
        {
            return null;
        }
    }
}
