/*
 * Mount and backend settings that are saved to JSON, with unknown JSON members rejected when read.
 * Generated observable properties notify bindings of changes. DataErrors holds validation errors
 * and is kept out of the JSON. UpgradeFromPreviousVersion fills a new instance from a
 * MountsConfigurationV8, and Version falls back to the latest number, 9, when none is given.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using obveLin.Services;
using obveLin.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using System.Text.Json.Serialization;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfiguration : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV8>
{
    [JsonPropertyName("version")]
    public int Version { get; init; } = LATEST_CONFIG_VERSION;
    public const int LATEST_CONFIG_VERSION = 9;
    public static int GetVersion() => LATEST_CONFIG_VERSION;
    public static int LatestVersion => LATEST_CONFIG_VERSION;
    [JsonPropertyName("quaronex_loglevel")]
    public string LogLevelString { get; set; } = nameof(QuaronexBackendLogLevel.Error).ToLowerInvariant();

    public enum QuaronexBackendLogLevel
    {
        Error,
        Warning,
        Debug,
        Trace
    }

    [JsonIgnore]
    public QuaronexBackendLogLevel LogLevel
    {
        get
        {
            // The parse ignores case, so "DEBUG" reads as Debug. Text that does not parse, such as
            // an empty string, yields Warning, which is not the Error default.
            if(!Enum.TryParse(LogLevelString, true, out QuaronexBackendLogLevel result)) {
                return QuaronexBackendLogLevel.Warning;
            }

            return result; 
        }
        set
        {
            // Writing lowercase keeps stored values consistent, so Trace is stored as "trace".
            LogLevelString = value.ToString().ToLowerInvariant();
        }
    }
    
    [Required]
    [ObservableProperty]
    private CacheOptions _cacheOptions = new();
    
    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexMount> _mounts = new();

    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new();
    [System.Text.Json.Serialization.JsonIgnore]
    public ObservableCollection<ExceptionDispatchInfo> DataErrors { get => _dataErrors; set => SetProperty(ref _dataErrors, value, true); }

    [ObservableProperty]
    private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal);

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
    private bool _singleThreaded = false;

    [JsonPropertyName("filesystem_logging")]
    [ObservableProperty]
    private bool _filesystemLogging = false;
    
    [JsonPropertyName("log_file_count")]
    [ObservableProperty]
    private int _logFileCount = 10;

    [JsonPropertyName("log_file_size")]
    [ObservableProperty]
    private int _logFileSize = 20;

    [JsonPropertyName("mount_as_network")]
    [ObservableProperty]
    private bool _mountAsNetwork = true;

    [JsonPropertyName("cold_cache")]
    [ObservableProperty]
    private bool _coldCache = false;

    [JsonPropertyName("enable_thumbnails")]
    [ObservableProperty]
    private bool _enableThumbnails = false;

    [JsonPropertyName("use_smb_on_mac")]
    [ObservableProperty]
    private bool _useSmbOnMac = false;

    [JsonPropertyName("confirm_exit")]
    [ObservableProperty]
    private bool _confirmExit = true;
    /// <summary>
    /// Copies the V8 settings onto this instance. Version and ConfirmExit are not copied and keep
    /// their current values. CacheOptions and CustomEnvVars are assigned by reference, so the old
    /// and new configs share those objects afterwards.
    /// </summary>
    public void UpgradeFromPreviousVersion(MountsConfigurationV8 previousConfig)
    {
        LogLevelString = previousConfig.LogLevelString;
        MaxUploadPartSizeMB = previousConfig.MaxUploadPartSizeMB;
        CacheOptions = previousConfig.CacheOptions;
        // AddRange appends to the current Mounts collection instead of replacing it, so any mounts
        // already present remain ahead of the copied ones.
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
        EnableThumbnails = previousConfig.EnableThumbnails;
        UseSmbOnMac = previousConfig.UseSmbOnMac;
        // The previous dictionary brings its own key comparer, which may differ from the ordinal
        // one set here by default.
        CustomEnvVars = previousConfig.CustomEnvVars;
    }
}
