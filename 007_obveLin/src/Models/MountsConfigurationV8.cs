/*
 * Holds the version-8 mount configuration and its helper types, read and written with
 * System.Text.Json. MountsConfigurationV8 keeps its settings as observable, validatable
 * properties, rejects unknown JSON members, and can take its values from a V7 configuration
 * through UpgradeFromPreviousVersion. ProviderBucketPairs groups BucketInfo objects under a
 * provider and derives UI summaries from their license flags. BucketInfo goes to and from JSON as
 * a bare name string through BucketInfoJsonConverter, so only the name round-trips.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Linq;
using System;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV8 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV7>
{
    public enum QuaronexBackendLogLevel { Error, Warning, Debug, Trace }
    [JsonPropertyName("version")]
    public int Version { get; init; } = LATEST_CONFIG_VERSION;
    public const int LATEST_CONFIG_VERSION = 8;
    public static int GetVersion() => LATEST_CONFIG_VERSION;

    [JsonPropertyName("quaronex_loglevel")] public string LogLevelString { get; set; } = nameof(QuaronexBackendLogLevel.Error).ToLowerInvariant();
    //Property wrapper for the string serialized as lower case of the log level, for easy use in the UI.
    [JsonIgnore]
    public QuaronexBackendLogLevel LogLevel
    {
        // The parse ignores case, so "TRACE" gives Trace, but an unrecognised string such as
        // "verbose" falls back to Warning rather than the Error default that LogLevelString starts
        // with.
        get => Enum.TryParse<QuaronexBackendLogLevel>(LogLevelString, true, out var logLevel)
            ? logLevel
            : QuaronexBackendLogLevel.Warning;
        // Writes the lower-case enum name, for example Debug becomes "debug", which keeps the
        // stored form in the same lower-case style as the default "error".
        set => LogLevelString = value.ToString().ToLowerInvariant();
    }

    [Required] [ObservableProperty] private CacheOptions _cacheOptions = new();
    [Required] [ObservableProperty] private ObservableCollection<QuaronexMount> _mounts = [];
    [JsonIgnore]
    public ObservableCollection<System.Runtime.ExceptionServices.ExceptionDispatchInfo> DataErrors
    {
        get => _dataErrors;
        // Passing true makes ObservableValidator run validation on the new value as part of the
        // assignment, besides raising change notification.
        set => SetProperty(ref _dataErrors, value, true);
    }
    private ObservableCollection<System.Runtime.ExceptionServices.ExceptionDispatchInfo> _dataErrors = [];

    [ObservableProperty]
    private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal);

    [JsonPropertyName("preferred_drive_letter")][ObservableProperty] private char _preferredDriveLetter = 'Z';
    [JsonPropertyName("max_upload_part_size")][ObservableProperty] private int _maxUploadPartSizeMB = 50;
    [JsonPropertyName("s3_connections_limit")][ObservableProperty] private int _s3ConnectionsLimit = 100;
    [JsonPropertyName("metadata_cache_timeout_seconds")][ObservableProperty] private int _metadataCacheTimeoutSeconds = 60;
    [JsonPropertyName("metadata_cache_location")][ObservableProperty] private string _metadataCacheLocation = Locations.DefaultMetadataCacheLocation;
    [JsonPropertyName("debug_single_threaded")][ObservableProperty] private bool _singleThreaded;
    [JsonPropertyName("filesystem_logging")][ObservableProperty] private bool _filesystemLogging;
    [JsonPropertyName("log_file_count")][ObservableProperty] private int _logFileCount = 10;
    [JsonPropertyName("log_file_size")][ObservableProperty] private int _logFileSize = 20;
    [JsonPropertyName("cold_cache")][ObservableProperty] private bool _coldCache;
    [JsonPropertyName("mount_as_network")][ObservableProperty] private bool _mountAsNetwork = true;
    [JsonPropertyName("enable_thumbnails")][ObservableProperty] private bool _enableThumbnails;
    [JsonPropertyName("use_smb_on_mac")][ObservableProperty] private bool _useSmbOnMac;

    /// <summary>
    /// EnableThumbnails and UseSmbOnMac are not copied and keep their V8 defaults after an upgrade.
    /// </summary>
    public void UpgradeFromPreviousVersion(MountsConfigurationV7 previousConfig) 
    {
        // Assigning through the generated properties raises change notifications for each field.
        // Version is init-only and is not touched, so the upgraded object keeps 8.
        LogLevelString = previousConfig.LogLevelString;
        MaxUploadPartSizeMB = previousConfig.MaxUploadPartSizeMB;
        // This copies the reference, so the upgraded config and previousConfig share one
        // CacheOptions object whenever CacheOptions is a class.
        CacheOptions = previousConfig.CacheOptions;
        // AddRange appends to the existing collection rather than replacing it, so calling the
        // upgrade twice lists each V7 mount twice.
        Mounts.AddRange(previousConfig.Mounts);
        PreferredDriveLetter = previousConfig.PreferredDriveLetter;
        S3ConnectionsLimit = previousConfig.S3ConnectionsLimit;
        MetadataCacheTimeoutSeconds = previousConfig.MetadataCacheTimeoutSeconds;
        MetadataCacheLocation = previousConfig.MetadataCacheLocation;
        SingleThreaded = previousConfig.SingleThreaded;
        FilesystemLogging = previousConfig.FilesystemLogging;
        LogFileCount = previousConfig.LogFileCount;
        LogFileSize = previousConfig.LogFileSize;
        ColdCache = previousConfig.ColdCache;
        MountAsNetwork = previousConfig.MountAsNetwork;
        // The dictionary instance is shared with the V7 object, so later edits show in both, and
        // its key comparer is whatever V7 used, not the Ordinal comparer set up above.
        CustomEnvVars = previousConfig.CustomEnvVars;
    }
}

public partial class ProviderBucketPairs : ObservableValidator
{
    [ObservableProperty]
    private string _providerName = "";
    
    [ObservableProperty]
    private string _type = "";
    
    [ObservableProperty]
    private List<BucketInfo> _buckets = [];

    [JsonIgnore]
    public List<string> BucketNames => Buckets.Select(b => b.Name).ToList();
    
    [JsonIgnore]  
    public string BucketCountText => Buckets.Count == 1 ? "1 bucket" : $"{Buckets.Count} buckets";

    [JsonIgnore]
    public bool HasNoBuckets => Buckets.Count == 0;

    /// <summary>
    /// A provider with no buckets still counts as mountable.
    /// </summary>
    [JsonIgnore]
    public bool CanMount => Buckets.Count == 0 || Buckets.Any(b => b.CanMount);

    [JsonIgnore] 
    public string LicenseWarning
    {
        get
        {
            // Failed checks take precedence over every other warning: with 5 buckets of which 1
            // failed the check, the text is "1 of 5 buckets failed license check" whatever the
            // others say.
            var checkErrors = Buckets.Count(b => b.LicenseWarning == BucketInfo.LicenseCheckFailedWarning);
            if (checkErrors > 0)
            {
                return $"{checkErrors} of {Buckets.Count} buckets failed license check";
            }

            var invalid = Buckets.Where(b => !b.CanMount).ToList();
            if (invalid.Count == 0) return string.Empty;

            var noLicense = invalid.Count(b => b.LicenseWarning == BucketInfo.RequiresLicenseWarning);
            // With no failed checks, 2 unmountable buckets and 1 of them needing a license give "1
            // of 5 buckets require a license".
            if (noLicense > 0) return $"{noLicense} of {Buckets.Count} buckets require a license";
            
            // This counts every unmountable bucket, even one whose LicenseWarning is not the
            // expired text.
            return $"{invalid.Count} of {Buckets.Count} buckets have expired licenses";
        }
    }

    public ProviderBucketPairs(string providerName, string type, List<BucketInfo> buckets)
    {
        // Type is stored lower-cased, so "Global" becomes "global"; a null type throws here.
        Type = type.ToLowerInvariant();
        ProviderName = providerName;
        Buckets = buckets;
    }
}

// a custom json converter to simply convert a BucketInfo to a string (to preserve old config backcompat):
public class BucketInfoJsonConverter : JsonConverter<BucketInfo>
{
    public override BucketInfo Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Only the string form is accepted, so an object or array in the JSON raises JsonException
        // instead of being skipped.
        if (reader.TokenType != System.Text.Json.JsonTokenType.String)
        {
            throw new System.Text.Json.JsonException($"Expected string token for BucketInfo, got {reader.TokenType}");
        }

        var bucketName = reader.GetString() ?? "";
        // Every other field keeps its default, so a bucket read from a config file has CanMount
        // false and no license data until it is filled in again.
        return new BucketInfo { Name = bucketName };
    }

    public override void Write(System.Text.Json.Utf8JsonWriter writer, BucketInfo value, JsonSerializerOptions options)
    {
        // Only Name is written; all license fields are dropped on save.
        writer.WriteStringValue(value.Name);
    }
}

[JsonConverter(typeof(BucketInfoJsonConverter))]
public class BucketInfo
{
    public const string RequiresLicenseWarning = "Requires license";
    public const string LicenseExpiredWarning = "License expired";
    public const string LicenseCheckFailedWarning = "License check failed";
    public const string GlobalLicenseType = "global";
    public const string EntitlementLicenseType = "entitlement";
    
    public string Name { get; set; } = "";
    public string Type { get; set; } = "";
    public bool Licensed { get; set; } = false;
    public string LicenseType { get; set; } = "";
    public DateTime LicenseExpiresAt { get; set; } = DateTime.MinValue;
    public string LicenseWarning { get; set; } = "";
    public string LicenseCheckError { get; set; } = "";
    public bool LicenseExpired { get; set; } = false;
    public bool CanMount { get; set; } = false;

    /// <summary>
    /// Lets a BucketInfo be passed wherever a string is expected; converting a null reference
    /// throws.
    /// </summary>
    public static implicit operator string(BucketInfo b) => b.Name;
}

public class UpdateCheckResult
{
    public string CurrentVersion { get; set; } = string.Empty;
    public string LatestVersion { get; set; } = string.Empty;
    public string DownloadUrl { get; set; } = string.Empty;
}


public class VersionedConfigBase : IVersionedConfig
{
    private const int MY_VERSION = -1;
    
    [JsonPropertyName("version")]
    public int Version { get; init; } = MY_VERSION;
    /// <summary>
    /// The base reports -1 from both the static GetVersion and the default Version, while a loaded
    /// instance may still take another number from its "version" member.
    /// </summary>
    public static int GetVersion() => MY_VERSION;
}
