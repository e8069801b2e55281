/*
 * Resolves the update feed URL the application should poll from four inputs: a user-chosen
 * profile, an optional custom URL, an environment override, and a lane marker read from an
 * sq.version file near the executable. On construction it fills the configuration keys from stored
 * values, falling back to the registry store and then to a legacy global URL. Lookups apply this
 * precedence: environment variable, then the packaged lane, then the stored profile. Each
 * resolution writes its URL back to configuration under the resolved-URL key. Profile names and
 * lane inference come from UpdateLane.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Extensions.Hosting;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Update;

/// <summary>
/// The cached packaged lane is its only mutable field. Reads go through the configuration store,
/// and the registry store is written on selection and read only as a construction-time fallback.
/// </summary>
public sealed class UpdateFeedSettingsService : IUpdateFeedSettings
{
    private const string RegistryPath = "Software\\Torterex\\Propojka";
    private const string RegistryProfileName = "UpdateFeedProfile";
    private const string RegistryCustomUrlName = "UpdateFeedCustomUrl";
    private const string AppConfigProfileKey = "Local:Update:FeedProfile";
    private const string AppConfigCustomUrlKey = "Local:Update:CustomFeedUrl";
    private const string AppConfigResolvedUrlKey = "Local:Update:ResolvedFeedUrl";
    private const string GlobalSettingsUpdateUrlKey = "GlobalSettings:UpdateUrl";
    private const string UpdateProxyRootPath = "/api/propojka/update";
    /// <summary>
    /// Handed to UpdateLane.InferLaneFromUrl, which reads a URL with this host and an empty or "/"
    /// path as the dev lane.
    /// </summary>
    private const string LegacyDevFeedHost = "203.0.113.10";

    private static readonly string DefaultDevFeedUrl = "https://dev-api.example/api/propojka/update/dev/";
    private static readonly string DefaultDbgFeedUrl = "https://dev-api.example/api/propojka/update/dbg/";
    private static readonly string DefaultPreprodFeedUrl = "https://prod-api.example/api/propojka/update/preprod/";
    private static readonly string DefaultProdFeedUrl = "https://prod-api.example/api/propojka/update/prod/";

    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    /// <summary>
    /// Listed in a fixed order: Dev, Dbg, Preprod, Prod, Custom. GetOptions returns this same
    /// shared list.
    /// </summary>
    private static readonly IReadOnlyList<UpdateFeedOption> Options =
    [
        new(UpdateLane.Dev, Properties.Resources.UPDATE_FEED_PROFILE_DEV),
        new(UpdateLane.Dbg, Properties.Resources.UPDATE_FEED_PROFILE_DBG),
        new(UpdateLane.Preprod, Properties.Resources.UPDATE_FEED_PROFILE_PREPROD),
        new(UpdateLane.Prod, Properties.Resources.UPDATE_FEED_PROFILE_PROD),
        new(UpdateLane.Custom, Properties.Resources.UPDATE_FEED_PROFILE_CUSTOM)
    ];

    private readonly IAppConfig _appConfig;
    private readonly IRegistryStore _registryStore;
    // Resolved once per process by reading sq.version from the bundle directory.
    // Empty string = not present or not a versioned lane; null = not yet resolved.
    private string? _forcedArtifactLane;

    /// <summary>
    /// Loading here means the configuration keys are populated and normalized before any caller
    /// reads a profile.
    /// </summary>
    public UpdateFeedSettingsService(IAppConfig appConfig, IRegistryStore registryStore)
    {
        _appConfig = appConfig;
        _registryStore = registryStore;
        LoadPersistedSelection();
    }

    public IReadOnlyList<UpdateFeedOption> GetOptions()
        => Options;

    public string GetSelectedProfile()
    {
        // Lane baked in at package time via sq.version always wins over user selection.
        var forced = ResolveForcedArtifactLane();
        // Only prod or preprod can arrive here, because the sq.version reader ignores other lanes.
        if (!string.IsNullOrWhiteSpace(forced))
            return forced;

        // Missing or unrecognized values normalize to dev, and so does "apicore".
        return NormalizeProfile(_appConfig.Get<string>(AppConfigProfileKey));
    }

    public string? GetCustomFeedUrl()
    {
        var stored = _appConfig.Get<string>(AppConfigCustomUrlKey);
        return string.IsNullOrWhiteSpace(stored) ? null : stored.Trim();
    }

    public string GetEffectiveFeedUrl()
    {
        // The variable must parse as an absolute http or https URL; otherwise it is ignored and
        // resolution falls through.
        if (TryNormalizeUrl(Environment.GetEnvironmentVariable("TORTEREX_UPDATE_FEED_URL"), out var envOverride))
        {
            _appConfig.Set(AppConfigResolvedUrlKey, envOverride);
            return envOverride;
        }

        // If the binary was packaged from a versioned update lane (sq.version marker),
        // always pin to that lane's feed URL — ignore the user-selected profile entirely.
        var forcedLane = ResolveForcedArtifactLane();
        if (!string.IsNullOrWhiteSpace(forcedLane))
        {
            // Passing null stops a stored custom URL from affecting the pinned result.
            var forcedUrl = ResolveByProfile(forcedLane, customFeedUrl: null);
            _appConfig.Set(AppConfigResolvedUrlKey, forcedUrl);
            return forcedUrl;
        }

        var profile = GetSelectedProfile();
        // A custom profile with a missing or invalid stored URL resolves to the dev lane URL.
        var resolvedUrl = ResolveByProfile(profile, GetCustomFeedUrl());
        _appConfig.Set(AppConfigResolvedUrlKey, resolvedUrl);
        return resolvedUrl;
    }

    /// <summary>
    /// Returns false only when the profile is custom and its URL fails to normalize, and then
    /// nothing is written. Unrecognized profile text is stored as dev.
    /// </summary>
    public bool TrySetSelection(string? profile, string? customFeedUrl, out string? error)
    {
        error = null;
        var normalizedProfile = NormalizeProfile(profile);
        string? normalizedCustom = null;

        if (normalizedProfile == UpdateLane.Custom)
        {
            if (!TryNormalizeUrl(customFeedUrl, out normalizedCustom))
            {
                error = Properties.Resources.UPDATE_FEED_INVALID;
                return false;
            }
        }
        else if (!string.IsNullOrWhiteSpace(customFeedUrl) && TryNormalizeUrl(customFeedUrl, out var optionalCustom))
        {
            // A valid URL given with a non-custom profile is stored even though resolution ignores
            // it for that profile.
            normalizedCustom = optionalCustom;
        }
        else
        {
            // An empty or invalid URL with a non-custom profile keeps the previously stored custom
            // URL instead of clearing it.
            normalizedCustom = GetCustomFeedUrl();
        }

        _appConfig.Set(AppConfigProfileKey, normalizedProfile);
        _appConfig.Set(AppConfigCustomUrlKey, normalizedCustom);
        var resolvedUrl = ResolveByProfile(normalizedProfile, normalizedCustom);
        _appConfig.Set(AppConfigResolvedUrlKey, resolvedUrl);

        // A registry failure is only logged; the configuration values already written stand and
        // the method still returns true.
        try
        {
            _registryStore.Set(RegistryPath, RegistryProfileName, normalizedProfile);
            _registryStore.Set(RegistryPath, RegistryCustomUrlName, normalizedCustom ?? string.Empty);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Failed to persist update feed selection to registry store.");
        }

        Log.Info("Update feed selection changed. profile={Profile} resolvedUrl={FeedUrl}",
            normalizedProfile, resolvedUrl);
        return true;
    }

    /// <summary>
    /// Non-blank configuration values win. Otherwise, when the registry holds neither value and the
    /// legacy global URL is valid, the profile is inferred from that URL. Failing both, registry
    /// values are used, and empty ones give dev.
    /// </summary>
    private void LoadPersistedSelection()
    {
        var persistedProfile = _appConfig.Get<string>(AppConfigProfileKey);
        var persistedCustomUrl = _appConfig.Get<string>(AppConfigCustomUrlKey);
        if (!string.IsNullOrWhiteSpace(persistedProfile) || !string.IsNullOrWhiteSpace(persistedCustomUrl))
        {
            var normalizedProfile = NormalizeProfile(persistedProfile);
            string? normalizedCustom = null;
            if (TryNormalizeUrl(persistedCustomUrl, out var customNormalized))
                normalizedCustom = customNormalized;

            (normalizedProfile, normalizedCustom) = NormalizeLegacySelection(normalizedProfile, normalizedCustom);

            _appConfig.Set(AppConfigProfileKey, normalizedProfile);
            _appConfig.Set(AppConfigCustomUrlKey, normalizedCustom);
            // Unlike the registry branches, this goes through GetEffectiveFeedUrl, so the
            // environment override and the packaged lane also apply.
            _appConfig.Set(AppConfigResolvedUrlKey, GetEffectiveFeedUrl());
            return;
        }

        var regProfile = _registryStore.Get(RegistryPath, RegistryProfileName);
        var regCustom = _registryStore.Get(RegistryPath, RegistryCustomUrlName);
        var legacyUrl = _appConfig.Get<string>(GlobalSettingsUpdateUrlKey);

        if (string.IsNullOrWhiteSpace(regProfile) &&
            string.IsNullOrWhiteSpace(regCustom) &&
            TryNormalizeUrl(legacyUrl, out var legacyNormalized))
        {
            // A legacy URL containing "/prod/" infers prod: only the profile is kept and the
            // custom URL is cleared. A URL with no recognizable lane becomes a custom profile
            // holding that URL.
            var inferredProfile = InferProfileFromUrl(legacyNormalized);
            _appConfig.Set(AppConfigProfileKey, inferredProfile ?? UpdateLane.Custom);
            _appConfig.Set(AppConfigCustomUrlKey, inferredProfile == null ? legacyNormalized : null);
            _appConfig.Set(AppConfigResolvedUrlKey, inferredProfile == null ? legacyNormalized : ResolveByProfile(inferredProfile, null));
            return;
        }

        var normalized = NormalizeProfile(regProfile);
        string? normalizedCustomUrl = null;
        if (TryNormalizeUrl(regCustom, out var customUrl))
            normalizedCustomUrl = customUrl;

        (normalized, normalizedCustomUrl) = NormalizeLegacySelection(normalized, normalizedCustomUrl);

        _appConfig.Set(AppConfigProfileKey, normalized);
        _appConfig.Set(AppConfigCustomUrlKey, normalizedCustomUrl);
        _appConfig.Set(AppConfigResolvedUrlKey, ResolveByProfile(normalized, normalizedCustomUrl));
    }

    /// <summary>
    /// Dev and dbg use the dev base, and preprod and prod use the production base. Unknown
    /// profiles, and custom without a valid URL, fall to the dev lane.
    /// </summary>
    private string ResolveByProfile(string profile, string? customFeedUrl)
    {
        var macSuffix = ResolveMacArchitectureSuffix();
        return profile switch
        {
            UpdateLane.Dev => BuildLaneUrl(DefaultFeedBaseUrl, UpdateLane.Dev, macSuffix),
            UpdateLane.Dbg => BuildLaneUrl(DefaultFeedBaseUrl, UpdateLane.Dbg, macSuffix),
            UpdateLane.Preprod => BuildLaneUrl(DefaultProductionFeedBaseUrl, UpdateLane.Preprod, macSuffix),
            UpdateLane.Prod => BuildLaneUrl(DefaultProductionFeedBaseUrl, UpdateLane.Prod, macSuffix),
            UpdateLane.Custom when TryNormalizeUrl(customFeedUrl, out var custom) => custom,
            _ => BuildLaneUrl(DefaultFeedBaseUrl, UpdateLane.Dev, macSuffix)
        };
    }

    private const string DefaultFeedBaseUrl = "https://dev-api.example/api/propojka/update";
    private const string DefaultProductionFeedBaseUrl = "https://prod-api.example/api/propojka/update";

    private static string BuildLaneUrl(string baseUrl, string lane, string macSuffix)
    {
        var suffix = string.IsNullOrWhiteSpace(macSuffix) ? string.Empty : macSuffix;
        // Lane prod on an Arm64 Mac gives the base plus "/prod-osx-arm64/", and elsewhere the base
        // plus "/prod/". The trailing slash matches TryNormalizeUrl's output.
        return $"{baseUrl}/{lane}{suffix}/";
    }

    private static string ResolveMacArchitectureSuffix()
    {
        if (!OperatingSystem.IsMacOS())
            return string.Empty;

        return RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X86 or Architecture.X64 => "-osx-x64",
            Architecture.Arm or Architecture.Arm64 => "-osx-arm64",
            _ => string.Empty
        };
    }

    private static string NormalizeProfile(string? value)
        => UpdateLane.NormalizeProfile(value, UpdateLane.Dev);

    private string? ResolveForcedArtifactLane()
    {
        // Once the search has found nothing, the cached empty string itself is returned on later
        // calls, which is why callers test with IsNullOrWhiteSpace.
        if (_forcedArtifactLane != null) return _forcedArtifactLane;
        _forcedArtifactLane = TryResolveForcedLaneFromSqVersion() ?? string.Empty;
        return string.IsNullOrWhiteSpace(_forcedArtifactLane) ? null : _forcedArtifactLane;
    }

    /// <summary>
    /// Returns the first candidate that yields prod or preprod. Files with another lane, no
    /// metadata element, or unreadable XML are skipped.
    /// </summary>
    private static string? TryResolveForcedLaneFromSqVersion()
    {
        // Resolve relative to the running binary, also covering the bundle's resource folder.
        foreach (var candidate in EnumerateSqVersionCandidates())
        {
            if (!File.Exists(candidate)) continue;
            try
            {
                var root = XDocument.Load(candidate).Root;
                var metadata = root?.Descendants().FirstOrDefault(x =>
                    string.Equals(x.Name.LocalName, "metadata", StringComparison.OrdinalIgnoreCase));
                if (metadata == null) continue;

                // channel is the primary signal.
                var channel = UpdateLane.NormalizeLane(
                    metadata.Elements().FirstOrDefault(x =>
                        string.Equals(x.Name.LocalName, "channel", StringComparison.OrdinalIgnoreCase))?.Value?.Trim());
                // Dev and dbg channels do not pin; they fall through to the version check.
                if (channel is UpdateLane.Prod or UpdateLane.Preprod)
                    return channel;

                // version is the fallback signal for Velopack full .nupkg artifacts.
                var version = metadata.Elements().FirstOrDefault(x =>
                    string.Equals(x.Name.LocalName, "version", StringComparison.OrdinalIgnoreCase))?.Value?.Trim();
                // A version without a hyphen is never parsed, so a plain release number alone does
                // not pin prod. By contrast, "2.0.0-preprod.5" gives preprod.
                if (!string.IsNullOrWhiteSpace(version) && version.Contains('-', StringComparison.Ordinal))
                {
                    var lane = UpdateLane.ParseLaneFromVersion(version);
                    if (lane is UpdateLane.Prod or UpdateLane.Preprod)
                        return lane;
                }
            }
            catch { }
        }

        return null;
    }

    /// <summary>
    /// Yields up to four paths: the executable's directory, its parent, the parent's Resources
    /// folder and the grandparent's Resources folder. It stops early when a directory name is
    /// unavailable.
    /// </summary>
    private static IEnumerable<string> EnumerateSqVersionCandidates()
    {
        var processPath = Environment.ProcessPath;
        if (string.IsNullOrWhiteSpace(processPath)) yield break;

        var executableDir = Path.GetDirectoryName(processPath);
        if (string.IsNullOrWhiteSpace(executableDir)) yield break;

        yield return Path.Combine(executableDir, "sq.version");

        var parentDir = Path.GetDirectoryName(executableDir);
        if (string.IsNullOrWhiteSpace(parentDir)) yield break;

        yield return Path.Combine(parentDir, "sq.version");
        yield return Path.Combine(parentDir, "Resources", "sq.version");

        var bundleDir = Path.GetDirectoryName(parentDir);
        if (!string.IsNullOrWhiteSpace(bundleDir))
            yield return Path.Combine(bundleDir, "Resources", "sq.version");
    }

    private static string? InferProfileFromUrl(string normalizedUrl)
    {
        if (IsUpdateProxyRootUrl(normalizedUrl)) return UpdateLane.Dev;
        // The first path segment is matched by prefix before the substring checks run, so a
        // leading segment such as "prod2" reads as prod.
        return UpdateLane.InferLaneFromUrl(normalizedUrl, LegacyDevFeedHost);
    }

    private static bool IsUpdateProxyRootUrl(string normalizedUrl)
    {
        if (!Uri.TryCreate(normalizedUrl, UriKind.Absolute, out var uri)) return false;
        return string.Equals(uri.AbsolutePath.TrimEnd('/'), UpdateProxyRootPath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only a custom profile with a valid URL is rewritten. If the URL implies a lane, the result
    /// is that lane with no custom URL; otherwise custom keeps the normalized URL.
    /// </summary>
    private static (string Profile, string? CustomUrl) NormalizeLegacySelection(string profile, string? customUrl)
    {
        if (!string.Equals(profile, UpdateLane.Custom, StringComparison.Ordinal))
            return (profile, customUrl);

        if (!TryNormalizeUrl(customUrl, out var normalizedUrl))
            return (profile, customUrl);

        var mapped = InferProfileFromUrl(normalizedUrl);
        if (string.IsNullOrWhiteSpace(mapped) || string.Equals(mapped, UpdateLane.Custom, StringComparison.Ordinal))
            return (profile, normalizedUrl);

        return (mapped, null);
    }

    /// <summary>
    /// Accepts only absolute http or https input after trimming, and appends a slash when missing,
    /// so a path ending "/feed" becomes "/feed/". On failure the output is empty.
    /// </summary>
    private static bool TryNormalizeUrl(string? candidate, out string normalized)
    {
        normalized = string.Empty;
        if (string.IsNullOrWhiteSpace(candidate))
            return false;

        if (!Uri.TryCreate(candidate.Trim(), UriKind.Absolute, out var uri))
            return false;

        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return false;

        var str = uri.ToString();
        normalized = str.EndsWith('/') ? str : str + "/";
        return true;
    }
}
