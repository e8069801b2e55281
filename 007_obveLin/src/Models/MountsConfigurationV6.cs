/*
 * Holds version 6 of the mount configuration as observable, validatable settings that are read
 * from and written to JSON, and rejects unknown JSON properties when it is read. The toolkit
 * generates a change-notifying property for each field marked ObservableProperty. The log level is
 * stored as a lowercase string and read back through the typed LogLevel property.
 * UpgradeFromPreviousVersion fills a new instance from a version 5 object.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV6 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV5>
{
    public const int LATEST_CONFIG_VERSION = 6;

    [JsonPropertyName("version")]
    public int Version { get; init; } = LATEST_CONFIG_VERSION;

    [JsonPropertyName("quaronex_loglevel")]
    public string LogLevelString { get; set; } = QuaronexBackendLogLevel.Error.ToString().ToLowerInvariant();

    [Required]
    [ObservableProperty]
    private CacheOptions _cacheOptions = new();

    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexMount> _mounts = [];

    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = [];

    [ObservableProperty]
    private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal)
    {
        {"QUARONEX_OPTIONS", "-filePrefetch"}
    };

    [JsonPropertyName("preferred_drive_letter")]
    [ObservableProperty]
    private char _preferredDriveLetter = 'Z';

    [JsonPropertyName("max_upload_part_size")]
    [ObservableProperty]
    private int _maxUploadPartSizeMB = 50;

    [JsonPropertyName("s3_connections_limit")]
    [ObservableProperty]
    private int _s3ConnectionsLimit = 100;

    [JsonPropertyName("metadata_cache_timeout_seconds")]
    [ObservableProperty]
    private int _metadataCacheTimeoutSeconds = 60;

    [JsonPropertyName("metadata_cache_location")]
    [ObservableProperty]
    private string _metadataCacheLocation = Locations.DefaultMetadataCacheLocation;
    
    [JsonPropertyName("debug_single_threaded")]
    [ObservableProperty]
    private bool _singleThreaded;
    
    [JsonPropertyName("filesystem_logging")]
    [ObservableProperty]
    private bool _filesystemLogging;

    [JsonPropertyName("mount_as_network")]
    [ObservableProperty]
    private bool _mountAsNetwork = true;
    
    [JsonPropertyName("cold_cache")]
    [ObservableProperty]
    private bool _coldCache;
    
    public static int GetVersion() => LATEST_CONFIG_VERSION;

    public bool UseSamba { get; set; }

    [JsonIgnore]
    public QuaronexBackendLogLevel LogLevel
    {
        // The parse ignores case, so "DEBUG" gives Debug. Any unknown text, such as "verbose",
        // gives Warning, even though the stored default is "error".
        get => Enum.TryParse<QuaronexBackendLogLevel>(LogLevelString, true, out var lvl) ? lvl : QuaronexBackendLogLevel.Warning;
        set => LogLevelString = value.ToString().ToLowerInvariant();
    }
    
    [JsonIgnore]
    public ObservableCollection<ExceptionDispatchInfo> DataErrors
    {
        get => _dataErrors;
        // Passing true makes the validator check this property as part of the assignment.
        set => SetProperty(ref _dataErrors, value, true);
    }

    public void UpgradeFromPreviousVersion(MountsConfigurationV5 previousConfig)
    {
        // Collections and CacheOptions are assigned by reference, so this object and the old one
        // share them. Fields not assigned here, MaxUploadPartSizeMB and ColdCache, keep their
        // initializer values.
        LogLevelString = previousConfig.LogLevelString;
        CacheOptions = previousConfig.CacheOptions;
        Mounts = previousConfig.Mounts;
        UseSamba = previousConfig.UseSamba;
        PreferredDriveLetter = previousConfig.PreferredDriveLetter;
        S3ConnectionsLimit = previousConfig.S3ConnectionsLimit;
        MetadataCacheTimeoutSeconds = previousConfig.MetadataCacheTimeoutSeconds;
        MetadataCacheLocation = previousConfig.MetadataCacheLocation;
        SingleThreaded = previousConfig.SingleThreaded;
        FilesystemLogging = previousConfig.FilesystemLogging;
        MountAsNetwork = previousConfig.MountAsNetwork;
        CustomEnvVars = previousConfig.CustomEnvVars;
    }
    
    public enum QuaronexBackendLogLevel
    {
        Error,
        Warning,
        Debug,
        Trace
    }
}
