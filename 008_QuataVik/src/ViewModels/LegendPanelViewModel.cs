using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using ReactiveUI;
using QuataVik.Properties;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Update;

namespace QuataVik.ViewModels;

public class LegendPanelViewModel : ViewModelBase
{
    private const string CompactStatsOverrideUntilUtcKey = "Local:Ui:ForceCompactFooterStatsUntilUtc";
    private readonly IAppConfig _appConfig;
    private readonly IAppDiagnostics _appDiagnostics;
    private readonly IUpdateFeedSettings _updateFeedSettings;
    private readonly IAppSettings _appSettings;
    private readonly TimeProvider _timeProvider;
    private string? velopackVersion;
    private string? versionWithChannel;
    private FooterCheckStatus _publicCertStatus;
    private FooterCheckStatus _apiCoreStatus;
    private FooterCheckStatus _registryStatus;
    private FooterCheckStatus _deviceSettingsStatus;
    private FooterCheckStatus _profilesStatus;
    private FooterCheckStatus _initStatus;
    private bool _showDaemonCompactStats;

    public string CopyrightWithVersionNumber => $"© Northwind Labs {_timeProvider.GetLocalNow().Year} - {GetVersionWithChannel()}";
    private string _device = "-";
    public string Device => _device;
    public FooterCheckStatus PublicCertStatus => _publicCertStatus;
    public FooterCheckStatus ApiCoreStatus => _apiCoreStatus;
    public FooterCheckStatus RegistryStatus => _registryStatus;
    public FooterCheckStatus DeviceSettingsStatus => _deviceSettingsStatus;
    public FooterCheckStatus ProfilesStatus => _profilesStatus;
    public FooterCheckStatus InitStatus => _initStatus;
    public bool ShowDaemonCompactStats => _showDaemonCompactStats;
    private bool _showHealthIcons = true;
    public bool ShowHealthIcons => _showHealthIcons;
    private string _daemonCompactStatsText = "Q:0/S:0/F:0/0.0 MB/s";
    public string DaemonCompactStatsText => _daemonCompactStatsText;
    public string CertWithoutPrivateKey => !string.IsNullOrWhiteSpace(Resources.CERTIFICATE_WITHOUT_PRIVATE_KEY) ? Resources.CERTIFICATE_WITHOUT_PRIVATE_KEY : "Certificate without private key";
    public string ExpiredCert => !string.IsNullOrWhiteSpace( Resources.CERTIFICATE_EXPIRED) 
        ? Resources.CERTIFICATE_EXPIRED 
        : "Certificate expired";

    public LegendPanelViewModel(
        IAppConfig appConfig,
        IAppDiagnostics appDiagnostics,
        IUpdateFeedSettings updateFeedSettings,
        IAppSettings appSettings,
        TimeProvider timeProvider)
    {
        _appConfig = appConfig;
        _appDiagnostics = appDiagnostics;
        _updateFeedSettings = updateFeedSettings;
        _appSettings = appSettings;
        _timeProvider = timeProvider;
        RefreshSnapshot(notify: false);
    }
    private bool IsDaemonMode => _appSettings.GetLocal().RunAsDaemon;

    public void RefreshSnapshot() => RefreshSnapshot(notify: true);

    private void RefreshSnapshot(bool notify)
    {
        var device = _appConfig.Get<string>("Device:Id") ?? "-";
        var publicCert = FooterCheckStatus.FromAppConfig(_appConfig, "Health:PublicCert", "HEALTH_PUBLICCERT_OK", "HEALTH_PUBLICCERT_FAIL", "HEALTH_PUBLICCERT_EMPTY");
        var apiCore = FooterCheckStatus.FromAppConfig(_appConfig, "Health:ApiCore", "HEALTH_APICORE_OK", "HEALTH_APICORE_FAIL", "HEALTH_APICORE_EMPTY");
        var registry = FooterCheckStatus.FromAppConfig(_appConfig, "Health:Registry", "HEALTH_REGISTRY_OK", "HEALTH_REGISTRY_FAIL", "HEALTH_REGISTRY_EMPTY");
        var deviceSettings = FooterCheckStatus.FromAppConfig(_appConfig, "Health:DeviceSettings", "HEALTH_DEVICESETTINGS_OK", "HEALTH_DEVICESETTINGS_FAIL", "HEALTH_DEVICESETTINGS_EMPTY");
        var profiles = FooterCheckStatus.FromAppConfig(_appConfig, "Health:Profiles", "HEALTH_PROFILES_OK", "HEALTH_PROFILES_FAIL", "HEALTH_PROFILES_EMPTY");
        var init = FooterCheckStatus.FromInitAttempts(_appConfig, "Health:InitAttempts", "HEALTH_INIT_OK", "HEALTH_INIT_FAIL", "HEALTH_INIT_EMPTY");

        var allHealthChecksOk = IsCompactStatsOverrideActive() || (IsDaemonMode &&
            IsSuccess(publicCert)
            && IsSuccess(apiCore) && IsSuccess(registry) && IsSuccess(deviceSettings)
            && IsSuccess(profiles) && IsSuccess(init));

        var showHealthIcons = !allHealthChecksOk;

        var daemonStats =
            $"Q:{GetNoFilesToSync()}/S:{GetSyncedFiles()}/F:{GetFailedFiles()}/{GetCurrentSpeedMbPerSecond().ToString("F1", CultureInfo.InvariantCulture)} MB/s";

        SetIfChanged(ref _device, device, nameof(Device), notify);
        SetIfChanged(ref _publicCertStatus, publicCert, nameof(PublicCertStatus), notify);
        SetIfChanged(ref _apiCoreStatus, apiCore, nameof(ApiCoreStatus), notify);
        SetIfChanged(ref _registryStatus, registry, nameof(RegistryStatus), notify);
        SetIfChanged(ref _deviceSettingsStatus, deviceSettings, nameof(DeviceSettingsStatus), notify);
        SetIfChanged(ref _profilesStatus, profiles, nameof(ProfilesStatus), notify);
        SetIfChanged(ref _initStatus, init, nameof(InitStatus), notify);
        SetIfChanged(ref _showDaemonCompactStats, allHealthChecksOk, nameof(ShowDaemonCompactStats), notify);
        SetIfChanged(ref _showHealthIcons, showHealthIcons, nameof(ShowHealthIcons), notify);
        SetIfChanged(ref _daemonCompactStatsText, daemonStats, nameof(DaemonCompactStatsText), notify);
    }

    private void SetIfChanged<T>(ref T field, T value, string propertyName, bool notify)
    {
        if (Equals(field, value))
        {
            return;
        }

        field = value;
        if (notify)
        {
            this.RaisePropertyChanged(propertyName);
        }
    }

    private static bool IsSuccess(FooterCheckStatus status)
        => string.Equals(status.IconText, "\uF00C", StringComparison.Ordinal);

    private int GetNoFilesToSync()
        => Math.Max(0, _appConfig.Get<int?>("DaemonStats:NoFilesToSync") ?? 0);

    private long GetSyncedFiles()
        => Math.Max(0L, _appConfig.Get<long?>("DaemonStats:SyncedFiles") ?? 0L);

    private long GetFailedFiles()
        => Math.Max(0L, _appConfig.Get<long?>("DaemonStats:FailedFiles") ?? 0L);

    private double GetCurrentSpeedMbPerSecond()
    {
        var bytesPerSecond = Math.Max(0d, _appConfig.Get<double?>("DaemonStats:CurrentSpeedBytesPerSecond") ?? 0d);
        return bytesPerSecond / 1024d / 1024d;
    }

    private bool IsCompactStatsOverrideActive()
    {
        var raw = _appConfig.Get<string>(CompactStatsOverrideUntilUtcKey);
        if (string.IsNullOrWhiteSpace(raw))
        {
            return false;
        }

        if (!DateTimeOffset.TryParse(
                raw,
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out var until))
        {
            return false;
        }

        return until > DateTimeOffset.UtcNow;
    }

    private string GetVersionWithChannel()
    {
        if (!string.IsNullOrWhiteSpace(versionWithChannel))
        {
            return versionWithChannel!;
        }

        var version = GetVelopackVersion() ?? "DBG VER";
        var channel = ResolveFooterChannel();
        var versionLabel = GetFooterVersionLabel(version);
        versionWithChannel = $"{versionLabel} ({channel})";
        return versionWithChannel!;
    }

    private static string GetFooterVersionLabel(string? version)
    {
        if (string.IsNullOrWhiteSpace(version))
        {
            return "DBG VER";
        }

        var noBuildMetadata = version.Split('+', 2)[0];
        var firstHyphen = noBuildMetadata.IndexOf('-', StringComparison.Ordinal);
        if (firstHyphen < 0 || firstHyphen == noBuildMetadata.Length - 1)
        {
            return version;
        }

        var prerelease = noBuildMetadata[(firstHyphen + 1)..];
        var lane = UpdateLane.ParseLaneFromVersion(version);
        if (string.IsNullOrWhiteSpace(lane))
        {
            return version;
        }

        var suffix = prerelease[lane.Length..].TrimStart('.', '-');
        if (!string.IsNullOrWhiteSpace(suffix))
        {
            return suffix;
        }

        return version;
    }

    private string? GetVelopackVersion()
    {
        if (velopackVersion is not null)
        {
            return velopackVersion;
        }

        var fromDiagnostics = _appDiagnostics.Collect().VelopackVersion;
        velopackVersion = fromDiagnostics;
        return fromDiagnostics ?? "DBG VER";
    }

    private string ResolveFooterChannel()
    {
        if (IsDebugBuild())
        {
            return "dbg";
        }

        var lane = UpdateLane.ParseLaneFromVersion(GetVelopackVersion());
        if (!string.IsNullOrWhiteSpace(lane))
        {
            return lane;
        }

        var selectedProfile = (_updateFeedSettings.GetSelectedProfile() ?? string.Empty).Trim().ToLowerInvariant();
        if (selectedProfile is "dev" or "dbg" or "prod" or "preprod")
        {
            return selectedProfile;
        }

        var effectiveUrl = _updateFeedSettings.GetEffectiveFeedUrl();
        var inferred = InferChannelFromUrl(effectiveUrl);
        if (!string.IsNullOrWhiteSpace(inferred))
        {
            return inferred;
        }

        return UpdateLane.ParseLaneFromVersion(GetVelopackVersion()) ?? "prod";
    }

    private static bool IsDebugBuild()
    {
#if DEBUG
        return true;
#else
        return false;
#endif
    }

    private static string? InferChannelFromUrl(string? url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return null;
        }

        var lower = url.ToLowerInvariant();
        if (lower.Contains("/preprod-osx-", StringComparison.Ordinal))
        {
            return "preprod";
        }
        if (lower.Contains("/prod-osx-", StringComparison.Ordinal))
        {
            return "prod";
        }
        if (lower.Contains("/dbg-osx-", StringComparison.Ordinal))
        {
            return "dbg";
        }
        if (lower.Contains("/dev-osx-", StringComparison.Ordinal))
        {
            return "dev";
        }
        if (lower.Contains("/preprod/", StringComparison.Ordinal))
        {
            return "preprod";
        }
        if (lower.Contains("/prod/", StringComparison.Ordinal))
        {
            return "prod";
        }
        if (lower.Contains("/dbg/", StringComparison.Ordinal))
        {
            return "dbg";
        }
        if (lower.Contains("/dev/", StringComparison.Ordinal))
        {
            return "dev";
        }

        return null;
    }

    public sealed record FooterCheckStatus(string Tooltip, string IconText, string ForegroundHex, string BackgroundHex)
    {
        public static FooterCheckStatus FromAppConfig(IAppConfig appConfig, string key, string okTooltipKey, string failTooltipKey, string emptyTooltipKey)
        {
            var raw = (appConfig.Get<string>(key) ?? "Empty").Trim();
            var okTooltip = Resources.ResourceManager.GetString(okTooltipKey) ?? okTooltipKey;
            var failTooltip = Resources.ResourceManager.GetString(failTooltipKey) ?? failTooltipKey;
            var emptyTooltip = Resources.ResourceManager.GetString(emptyTooltipKey) ?? emptyTooltipKey;

            if (raw.Equals("Ok", StringComparison.OrdinalIgnoreCase))
            {
                return new FooterCheckStatus(okTooltip, "\uF00C", "#CC9AF0B5", "#1F38C172");
            }

            if (raw.Equals("Fail", StringComparison.OrdinalIgnoreCase))
            {
                return new FooterCheckStatus(failTooltip, "\uF00D", "#CCFFA3A3", "#1FE05353");
            }

            return new FooterCheckStatus(emptyTooltip, "\uF12A", "#CCFFE59A", "#20F2C94C");
        }

        public static FooterCheckStatus FromInitAttempts(IAppConfig appConfig, string attemptsKey, string okTooltipKey, string failTooltipKey, string emptyTooltipKey)
        {
            var attempts = appConfig.Get<int?>(attemptsKey) ?? 0;
            var rawState = appConfig.Get<string>("Health:Init")?.Trim();
            if (string.IsNullOrWhiteSpace(rawState))
            {
                rawState = attempts > 0 ? "Fail" : "Empty";
            }

            var okTooltip = Resources.ResourceManager.GetString(okTooltipKey) ?? okTooltipKey;
            var failTooltip = Resources.ResourceManager.GetString(failTooltipKey) ?? failTooltipKey;
            var emptyTooltip = Resources.ResourceManager.GetString(emptyTooltipKey) ?? emptyTooltipKey;

            if (rawState.Equals("Ok", StringComparison.OrdinalIgnoreCase))
            {
                return new FooterCheckStatus(okTooltip, "\uF00C", "#CC9AF0B5", "#1F38C172");
            }

            if (attempts > 0)
            {
                return new FooterCheckStatus($"{failTooltip} ({attempts}x)", "\uF071", "#CCFFA3A3", "#1FE05353");
            }

            return new FooterCheckStatus(emptyTooltip, "\uF12A", "#CCFFE59A", "#20F2C94C");
        }
    }
}
