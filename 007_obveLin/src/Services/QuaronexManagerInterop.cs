using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using obveLin.Models;
using obveLin.Util;

namespace obveLin.Services;

/// <summary>
/// Credentials and bucket pairings in the credential store, and the licence as the back-end reads it.
/// Store layout: {CredsLocation}/bindpoint/{type}/credstore/{provider}.{type}c for credential files,
/// {CredsLocation}/bindpoint/{type}/bucketstore/{bucket}.json for pairings.
/// </summary>
public class QuaronexManagerInterop : ObservableObject, IQuaronexManagerInterop
{
    /// <summary>Exit codes of <c>miravio --license-info</c> and <c>--install-license</c>.</summary>
    private const int NoLicenseExitCode = 3;
    private const int InvalidLicenseExitCode = 4;
    private const int ExpiredLicenseExitCode = 5;

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public string CredsLocation { get; set; }
    public License InstalledLicense { get; private set; } = new();
    public CredentialsListing CredentialsListing { get; private set; } = new();

    public QuaronexManagerInterop(string? credsLocation)
    {
        CredsLocation = credsLocation ?? Locations.DefaultCredsDirectory;
        ReReadInstalledLicense();
        ReReadCredentialsAndPairings();
    }

    private static ExecutableInvokable Backend() => new AppBundleBundledExecutableInvokable(
        OperatingSystem.IsWindows() ? "miravio.exe" : "miravio", "bin");

    private string TypeDirectory(string type, string store) => Path.Combine(CredsLocation, "bindpoint", type, store);

    #region Licence

    public void ReReadInstalledLicense()
    {
        License license;
        try
        {
            var backend = Backend();
            if (!backend.TryInvoke(["--license-info"], out string stdout, out string stderr, out int exitCode))
            {
                throw new InvalidOperationException($"License check failed: couldn't run {backend.ExecutableFilePath}.");
            }
            license = ParseLicenseAnswer(stdout, stderr, exitCode);
        }
        catch (Exception e)
        {
            license = new License();
            license.DataErrors.Add(ExceptionDispatchInfo.Capture(e));
        }
        InstalledLicense = license;
        OnPropertyChanged(nameof(InstalledLicense));
    }

    private static License ParseLicenseAnswer(string stdout, string stderr, int exitCode)
    {
        if (exitCode == 0)
        {
            return JsonSerializer.Deserialize<License>(stdout) ?? throw new InvalidDataException("Empty licence answer");
        }
        var license = new License();
        license.DataErrors.Add(ExceptionDispatchInfo.Capture(LicenseException(exitCode, stderr)));
        return license;
    }

    private static Exception LicenseException(int exitCode, string stderr) => exitCode switch
    {
        NoLicenseExitCode => new NoLicenseException("No license installed."),
        InvalidLicenseExitCode => new InvalidLicenseException(),
        ExpiredLicenseExitCode => new ExpiredLicenseException(),
        _ => new InvalidOperationException($"License check failed (exit code {exitCode}): {stderr.Trim()}")
    };

    /// <summary>
    /// Hands the key to the back-end, which checks it and stores it at QUARONEX_LICENSE_PATH.
    /// </summary>
    public void InstallNewLicense(string newLicenseKey)
    {
        var backend = Backend();
        if (!backend.TryInvoke(["--install-license", newLicenseKey.Trim()], out _, out string stderr, out int exitCode))
        {
            throw new InvalidOperationException($"License check failed: couldn't run {backend.ExecutableFilePath}.");
        }
        if (exitCode != 0)
        {
            throw LicenseException(exitCode, stderr);
        }
        ReReadInstalledLicense();
    }

    public void RemoveLicense()
    {
        File.Delete(Locations.LicenseFile);
        ReReadInstalledLicense();
    }

    #endregion

    #region Credentials and pairings

    public CredentialsListing ReadCredentialsAndPairings()
    {
        var listing = new CredentialsListing();
        var bindpoint = Path.Combine(CredsLocation, "bindpoint");
        if (!Directory.Exists(bindpoint))
        {
            return listing;
        }
        foreach (var typeDir in Directory.GetDirectories(bindpoint).Order(StringComparer.Ordinal))
        {
            var type = Path.GetFileName(typeDir);
            var credStore = Path.Combine(typeDir, "credstore");
            if (Directory.Exists(credStore))
            {
                foreach (var file in Directory.GetFiles(credStore).Order(StringComparer.Ordinal))
                {
                    listing.Credentials.Add(new QuaronexCredential { FilePath = file, Type = type });
                }
            }
            var bucketStore = Path.Combine(typeDir, "bucketstore");
            if (!Directory.Exists(bucketStore)) continue;
            foreach (var file in Directory.GetFiles(bucketStore, "*.json").Order(StringComparer.Ordinal))
            {
                try
                {
                    var entry = JsonSerializer.Deserialize<BucketStoreEntry>(File.ReadAllText(file))!;
                    listing.Pairings.Add(new QuaronexPairing
                    {
                        BucketName = entry.Bucket,
                        CredentialFile = entry.CredentialFile,
                        CredentialFilePath = Path.Combine(credStore, entry.CredentialFile),
                        BillingType = entry.BillingType,
                        CreatedTime = entry.Created,
                        BucketPairFilePath = file,
                    });
                }
                catch (Exception e)
                {
                    listing.DataErrors.Add(ExceptionDispatchInfo.Capture(new InvalidDataException($"Unreadable bucket pairing {file}: {e.Message}", e)));
                }
            }
        }
        return listing;
    }

    public void ReReadCredentialsAndPairings()
    {
        CredentialsListing = ReadCredentialsAndPairings();
        OnPropertyChanged(nameof(CredentialsListing));
    }

    /// <summary>
    /// Copies a credential file ("name.s3c", "name.gsc", "name.azc") into the store of its type.
    /// </summary>
    public int ImportCredentialFile(string filePath, out List<string> newlyPairedBuckets, out QuaronexCredential newCredentials)
    {
        var extension = Path.GetExtension(filePath);
        if (extension.Length != 4 || extension[^1] != 'c')
        {
            throw new InvalidDataException($"\"{Path.GetFileName(filePath)}\" is not a credential file (.s3c, .gsc or .azc).");
        }
        var type = extension[1..3].ToLowerInvariant();
        var credStore = TypeDirectory(type, "credstore");
        Directory.CreateDirectory(credStore);
        var target = Path.Combine(credStore, Path.GetFileName(filePath));
        File.Copy(filePath, target, true);
        newCredentials = new QuaronexCredential { FilePath = target, Type = type };
        newlyPairedBuckets = [];
        ReReadCredentialsAndPairings();
        return 0;
    }

    /// <summary>
    /// Removes a credential file and every pairing made with it.
    /// </summary>
    public int PurgeCredentialFile(string credFileName)
    {
        var listing = ReadCredentialsAndPairings();
        foreach (var pairing in listing.Pairings.Where(p => p.CredentialFile == credFileName))
        {
            File.Delete(pairing.BucketPairFilePath);
        }
        foreach (var cred in listing.Credentials.Where(c => Path.GetFileName(c.FilePath) == credFileName))
        {
            File.Delete(cred.FilePath);
        }
        ReReadCredentialsAndPairings();
        return 0;
    }

    /// <summary>
    /// Pairs the bucket of a URI ("s3://bucket", "az://account/container") with a credential file
    /// name, or "public" (or a SAS) for buckets read without one.
    /// </summary>
    public int PairBucket(string uri, string secondParam)
    {
        var bucketName = CloudPathUtil.BucketNameFromUri(uri);
        var type = uri[..2].ToLowerInvariant();
        var bucketStore = TypeDirectory(type, "bucketstore");
        Directory.CreateDirectory(bucketStore);
        var entry = new BucketStoreEntry
        {
            Bucket = type + "://" + bucketName,
            CredentialFile = secondParam,
            BillingType = secondParam == "public" ? "public" : "owner",
            Created = DateTime.Now,
        };
        File.WriteAllText(Path.Combine(bucketStore, CloudPathUtil.BucketStoreFileName(bucketName, ".json")),
            JsonSerializer.Serialize(entry, JsonOptions));
        ReReadCredentialsAndPairings();
        return 0;
    }

    public int UnpairBucket(string uri, string credFile = "")
    {
        var pairing = ReadCredentialsAndPairings().Pairings.FirstOrDefault(p =>
            p.BucketName.Equals(uri, StringComparison.OrdinalIgnoreCase) &&
            (string.IsNullOrEmpty(credFile) || p.CredentialFile.Equals(credFile, StringComparison.Ordinal)));
        if (pairing == null)
        {
            return 1;
        }
        File.Delete(pairing.BucketPairFilePath);
        ReReadCredentialsAndPairings();
        return 0;
    }

    public int PairS3Bucket(string bucketName, string selectedCredentialFile) => PairBucket("s3://" + bucketName, selectedCredentialFile);
    public int PairPublicS3Bucket(string bucketName) => PairBucket("s3://" + bucketName, "public");
    public int PairPublicAzureBucket(string accountName, string bucketName) => PairBucket("az://" + accountName + '/' + bucketName, "public");
    public int PairAzureBucketWithSas(string accountName, string bucketName, string sharedAccessSignature) =>
        PairBucket("az://" + accountName + '/' + bucketName, sharedAccessSignature);
    public int PairAzureBucket(string accountName, string bucketName, string selectedCredentialFile) =>
        PairBucket("az://" + accountName + '/' + bucketName, selectedCredentialFile);
    public int PairPublicGoogleBucket(string bucketName) => PairBucket("gs://" + bucketName, "public");
    public int PairGoogleBucket(string bucketName, string selectedCredentialFile) => PairBucket("gs://" + bucketName, selectedCredentialFile);

    public void SetPosixAsBucketTag(string bucketUri, PosixModeSetting posixMode)
    {
        var pairing = ReadCredentialsAndPairings().Pairings.First(p => p.BucketName.Equals(bucketUri, StringComparison.OrdinalIgnoreCase));
        SetPosixInBucketStore(pairing, posixMode);
    }

    public void SetPosixInBucketStore(QuaronexPairing pairing, PosixModeSetting posixSetting)
    {
        var entry = JsonSerializer.Deserialize<BucketStoreEntry>(File.ReadAllText(pairing.BucketPairFilePath))!;
        entry.Posix = posixSetting == PosixModeSetting.Enabled;
        File.WriteAllText(pairing.BucketPairFilePath, JsonSerializer.Serialize(entry, JsonOptions));
    }

    private sealed class BucketStoreEntry
    {
        [JsonPropertyName("bucket")] public string Bucket { get; set; } = "";
        [JsonPropertyName("credential_file")] public string CredentialFile { get; set; } = "";
        [JsonPropertyName("billing_type")] public string BillingType { get; set; } = "";
        [JsonPropertyName("created")] public DateTime Created { get; set; }
        [JsonPropertyName("posix")] public bool Posix { get; set; }
    }

    #endregion

    #region Bucket filters

    public static List<ProviderBucketPairs> GenerateBucketsFilterForCloudRoot(IQuaronexManagerInterop interop, string cloudRootProtocolStyle)
    {
        return GenerateBucketsFilterForCloudRoot(interop.InstalledLicense, interop.ReadCredentialsAndPairings(), cloudRootProtocolStyle, null);
    }

    /// <summary>
    /// The paired buckets inside the cloud root ("" for all), per provider (the credential file
    /// name without its extension), each marked with whether the licence lets it mount. A provider
    /// with imported credentials of the cloud root's type and no pairing is listed with none.
    /// </summary>
    public static List<ProviderBucketPairs> GenerateBucketsFilterForCloudRoot(License license, CredentialsListing? credentials,
        string cloudRootProtocolStyle, HashSet<string>? allowedProviders)
    {
        var byProvider = new Dictionary<string, List<BucketInfo>>(StringComparer.Ordinal);
        foreach (var pairing in credentials?.Pairings ?? [])
        {
            var provider = Path.GetFileNameWithoutExtension(pairing.CredentialFile);
            if (allowedProviders != null && !allowedProviders.Contains(provider)) continue;
            if (!CloudPathUtil.PathsConflict(cloudRootProtocolStyle, pairing.BucketName)) continue;
            if (!byProvider.TryGetValue(provider, out var buckets))
            {
                byProvider[provider] = buckets = [];
            }
            buckets.Add(BucketLicenseInfo(license, pairing.BucketName));
        }
        var providers = DictToProviderBucketList(byProvider, true);
        foreach (var credential in credentials?.Credentials ?? [])
        {
            var provider = Path.GetFileNameWithoutExtension(credential.FilePath);
            if (allowedProviders != null && !allowedProviders.Contains(provider)) continue;
            if (credentials!.Pairings.Any(p => p.CredentialFile == credential.FileName) || !CloudPathUtil.PathsConflict(cloudRootProtocolStyle, credential.Type + "://")) continue;
            providers.Add(new ProviderBucketPairs(provider, credential.Type, []));
        }
        return providers.OrderBy(p => p.ProviderName, StringComparer.Ordinal).ToList();
    }

    private static BucketInfo BucketLicenseInfo(License license, string bucketUri)
    {
        var bucket = new BucketInfo { Name = CloudPathUtil.BucketNameFromUri(bucketUri), Type = bucketUri[..2] };
        var licenseError = license.DataErrors.Select(e => e.SourceException).FirstOrDefault();
        if (license.Valid)
        {
            bucket.Licensed = true;
            bucket.LicenseType = BucketInfo.GlobalLicenseType;
            bucket.LicenseExpiresAt = license.ExpiryTime;
            bucket.LicenseExpired = !license.IsActive;
            bucket.CanMount = license.IsActive;
            bucket.LicenseWarning = license.IsActive ? "" : BucketInfo.LicenseExpiredWarning;
        }
        else if (licenseError is ExpiredLicenseException)
        {
            bucket.LicenseExpired = true;
            bucket.LicenseWarning = BucketInfo.LicenseExpiredWarning;
        }
        else if (licenseError is NoLicenseException or InvalidLicenseException)
        {
            bucket.LicenseWarning = BucketInfo.RequiresLicenseWarning;
        }
        else
        {
            bucket.LicenseWarning = BucketInfo.LicenseCheckFailedWarning;
            bucket.LicenseCheckError = licenseError?.Message ?? "";
        }
        return bucket;
    }

    /// <summary>
    /// One ProviderBucketPairs per provider, typed by its first bucket; sorted by provider name
    /// when asked.
    /// </summary>
    public static List<ProviderBucketPairs> DictToProviderBucketList(Dictionary<string, List<BucketInfo>> providerBucketDic, bool sortByProvider)
    {
        IEnumerable<KeyValuePair<string, List<BucketInfo>>> entries = providerBucketDic;
        if (sortByProvider)
        {
            entries = entries.OrderBy(e => e.Key, StringComparer.Ordinal);
        }
        return entries.Select(e => new ProviderBucketPairs(e.Key, e.Value.FirstOrDefault()?.Type ?? "", e.Value)).ToList();
    }

    #endregion
}
