namespace QuataVik.Services.Settings;

using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;

/// <summary>
/// Picks the first SOURCE profile that has a bucket and both keys, then pairs it with the host for
/// the requested provider.
/// </summary>
internal sealed class S3ConnectionProfileResolver : IS3ConnectionProfileResolver
{
    private const string MissingConfigurationError = "S3 connection is not configured. Run torterex:s3setup and refresh configuration.";

    private readonly IAppSettings _appSettings;
    private readonly IS3StorageProviderSelectionResolver? _storageProviderSelectionResolver;
    private readonly IAppConfig? _appConfig;
    private readonly IRegistryStore? _registryStore;

    public S3ConnectionProfileResolver(
        IAppSettings appSettings,
        IS3StorageProviderSelectionResolver? storageProviderSelectionResolver = null,
        IAppConfig? appConfig = null,
        IRegistryStore? registryStore = null)
    {
        _appSettings = appSettings;
        _storageProviderSelectionResolver = storageProviderSelectionResolver;
        _appConfig = appConfig;
        _registryStore = registryStore;
    }

    public bool TryResolve(out S3ConnectionProfile? profile, out string? error)
    {
        // Without a selection resolver, the catalog's default kind is used.
        var requested = _storageProviderSelectionResolver?.ResolveDataProviderKind() ?? S3StorageProviderSelectionCatalog.DefaultKind;

        // Profiles without a bucket or credentials are skipped, not reported. Resolution fails
        // only when no profile qualifies.
        var profileSettings = _appSettings
            .GetExternalDataProfiles(maxProfiles: 1000)
            .FirstOrDefault(p =>
                p.SyncRole?.Contains("SOURCE", StringComparison.OrdinalIgnoreCase) == true &&
                !string.IsNullOrWhiteSpace(p.Bucket) &&
                !string.IsNullOrWhiteSpace(p.AccessKey) &&
                !string.IsNullOrWhiteSpace(p.SecretKey));

        if (profileSettings is null)
        {
            profile = null;
            error = MissingConfigurationError;
            return false;
        }

        var accessKey = profileSettings.AccessKey?.Trim() ?? string.Empty;
        var secretKey = profileSettings.SecretKey?.Trim() ?? string.Empty;

        // Without an IAppConfig no host lookup happens, so resolution always ends with the host
        // error.
        var endpoint = _appConfig is null
            ? null
            : S3EndpointResolver.Resolve(_appConfig, requested, _registryStore);
        if (string.IsNullOrWhiteSpace(endpoint))
        {
            profile = null;
            error = "The S3 host was not provided by ApiCore for this deployment. Connect to ApiCore so the device profile brings its S3 endpoint, or run the S3 setup wizard to fetch and cache it.";
            return false;
        }

        profile = new S3ConnectionProfile(
            endpoint,
            profileSettings.Bucket.Trim().ToLowerInvariant(),
            NormalizePrefix(profileSettings.BucketPath),
            accessKey,
            secretKey);
        error = null;
        return true;
    }

    /// <summary>
    /// Blank input, or input made only of slashes, gives null. For example, "/data/in/" becomes
    /// "data/in" and "/" becomes null.
    /// </summary>
    private static string? NormalizePrefix(string? bucketPath)
    {
        if (string.IsNullOrWhiteSpace(bucketPath))
            return null;

        var prefix = bucketPath.Trim().Trim('/');
        return prefix.Length == 0 ? null : prefix;
    }
}

/// <summary>
/// Resolution of the per-provider S3 host, keyed by the selected provider rather than by one
/// global host.
/// <para>
/// When no mapping is known for the resolved provider the caller gets null.
/// </para>
/// </summary>
internal static class S3EndpointResolver
{
    internal const string AwsEndpointKey = "Local:S3Endpoint";
    internal const string LegacyEndpointKey = "Local:S3EndpointLegacy";

    // Registry value names, one per provider. A host mapping is stored under the name for the
    // provider it belongs to and is read back only for that provider.
    internal const string RegistryAwsValueName = "S3Endpoint";
    internal const string RegistryLegacyValueName = "S3EndpointLegacy";

    internal const string MissingEndpointMessage =
        "The S3 host was not provided by ApiCore for this deployment. Connect to ApiCore so the device profile brings its S3 endpoint, or run the S3 setup wizard to fetch and cache it.";

    /// <summary>
    /// Returns the cached or persisted host for the given provider, or null when none is known.
    /// The two providers resolve independently, so resolving one never reads the other's host.
    /// </summary>
    internal static string? Resolve(IAppConfig appConfig, StorageProviderKind kind, IRegistryStore? registryStore = null)
    {
        // Every kind other than AwsS3 uses the legacy config key and registry value.
        var isAws = kind == StorageProviderKind.AwsS3;
        var configKey = isAws ? AwsEndpointKey : LegacyEndpointKey;
        var registryValueName = isAws ? RegistryAwsValueName : RegistryLegacyValueName;

        // The in-memory config value wins over the registry. The registry is read only when config
        // holds no non-blank host.
        var configured = appConfig.Get<string>(configKey)?.Trim();
        if (!string.IsNullOrWhiteSpace(configured))
            return configured;

        var persisted = registryStore?.Get(S3StorageProviderSelectionCatalog.RegistryPath, registryValueName)?.Trim();
        if (!string.IsNullOrWhiteSpace(persisted))
            return persisted;

        return null;
    }

    /// <summary>
    /// Caches a host mapping, keyed by provider. Only a non-blank host is stored, so a host that
    /// was already known is never blanked.
    /// </summary>
    internal static void Cache(IAppConfig appConfig, string? awsEndpoint, string? legacyEndpoint)
    {
        // A blank argument leaves the stored host untouched. Passing null for one provider updates
        // only the other.
        if (!string.IsNullOrWhiteSpace(awsEndpoint))
            appConfig.Set(AwsEndpointKey, awsEndpoint.Trim());
        if (!string.IsNullOrWhiteSpace(legacyEndpoint))
            appConfig.Set(LegacyEndpointKey, legacyEndpoint.Trim());
    }

    /// <summary>
    /// Persists a host mapping to the registry so it survives a restart.
    /// </summary>
    internal static void Persist(IRegistryStore? registryStore, string? awsEndpoint, string? legacyEndpoint)
    {
        // Without a registry store, nothing persists and no error is raised.
        if (registryStore is null)
            return;

        if (!string.IsNullOrWhiteSpace(awsEndpoint))
            registryStore.Set(S3StorageProviderSelectionCatalog.RegistryPath, RegistryAwsValueName, awsEndpoint.Trim());
        if (!string.IsNullOrWhiteSpace(legacyEndpoint))
            registryStore.Set(S3StorageProviderSelectionCatalog.RegistryPath, RegistryLegacyValueName, legacyEndpoint.Trim());
    }
}
