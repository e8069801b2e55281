/*
 * Holds the version-2 mount settings as an observable, validatable object that System.Text.Json
 * reads and writes, and deserialization fails on any JSON member the type does not define. The
 * [ObservableProperty] fields become generated properties that raise change notifications.
 * LogLevel converts to and from the lower-case LogLevelString. UpgradeFromPreviousVersion fills a
 * new instance from a MountsConfigurationV1.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using obveLin.Converters;
using DynamicData;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV2 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV1>
{
    /// <summary>
    /// Keep this equal to GetVersion() and to the Version default (all 2), and change all three
    /// together.
    /// </summary>
    public const int LATEST_CONFIG_VERSION = 2;

    /// <summary>
    /// Version is init-only, so the value read from JSON (or the default 2) cannot change after
    /// construction.
    /// </summary>
    [JsonPropertyName("version")]
    public int       Version        { get; init; } = 2;

    /// <summary>
    /// Stored as lower-case text. The default is "error", but LogLevel reads text that does not
    /// parse as Warning.
    /// </summary>
    [JsonPropertyName("quaronex_loglevel")]
    public string LogLevelString { get; set; } = QuaronexBackendLogLevel.Error.ToString().ToLowerInvariant();

    [Required]
    [ObservableProperty]
    private CacheOptions _cacheOptions = new();

    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexMount> _mounts = [];

    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = [];

    /// <summary>
    /// It has no JsonPropertyName, so its JSON name comes from the property name and the
    /// serializer's options.
    /// </summary>
    public bool UseSingleMount { get; set; } = true;
    
    /// <summary>
    /// The Ordinal comparer makes keys case-sensitive, so "quaronex_options" would be a separate
    /// entry from the seeded QUARONEX_OPTIONS.
    /// </summary>
    [ObservableProperty]
    private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal) {{"QUARONEX_OPTIONS", "-filePrefetch"}};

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

    public static int GetVersion() => 2;

    public enum QuaronexBackendLogLevel
    {
        Error,
        Warning,
        Debug,
        Trace,
    }

    [JsonIgnore]
    public QuaronexBackendLogLevel LogLevel
    {
        // Parsing ignores case, so "debug" and "DEBUG" both give Debug. A numeric string such as
        // "2" also parses, to Debug. Unknown text such as "verbose" gives Warning instead of
        // throwing.
        get => Enum.TryParse<QuaronexBackendLogLevel>(LogLevelString, ignoreCase: true, out var result) ? result : QuaronexBackendLogLevel.Warning;
        // Writes the lower-case name: Trace becomes "trace", which the getter reads back as Trace.
        set => LogLevelString = value.ToString().ToLowerInvariant();
    }

    [JsonPropertyName("debug_single_threaded")]
    [ObservableProperty]
    private bool _singleThreaded = false;

    [JsonPropertyName("filesystem_logging")]
    [ObservableProperty]
    private bool _filesystemLogging = false;

    /// <summary>
    /// Not serialized: holds failures gathered at load or edit time, and its setter raises change
    /// notification and validates the new value.
    /// </summary>
    [JsonIgnore]
    public ObservableCollection<ExceptionDispatchInfo> DataErrors
    {
        get => _dataErrors;
        set => SetProperty(ref _dataErrors, value, validate: true);
    }

    public void UpgradeFromPreviousVersion(MountsConfigurationV1 previousConfig)
    {
        // Fields not assigned here, such as MaxUploadPartSizeMB, SingleThreaded, FilesystemLogging
        // and CustomEnvVars, keep their initializer values (50, false, false and the seeded
        // QUARONEX_OPTIONS entry).
        this.LogLevelString = previousConfig.LogLevelString;
        this.CacheOptions = previousConfig.CacheOptions;
        // AddRange appends, so any mounts already in this instance stay ahead of the V1 mounts.
        this.Mounts.AddRange(previousConfig.Mounts);
        this.UseSingleMount = previousConfig.UseSingleMount;
        this.PreferredDriveLetter = previousConfig.PreferredDriveLetter;
        this.S3ConnectionsLimit = previousConfig.S3ConnectionsLimit;
        this.MetadataCacheTimeoutSeconds = previousConfig.MetadataCacheTimeoutSeconds;
        this.MetadataCacheLocation = previousConfig.MetadataCacheLocation;
    }
}
