/*
 * Holds the version-3 mount settings in the same observable, validatable JSON shape as version 2,
 * with UseSingleMount replaced by UseSamba. UpgradeFromPreviousVersion builds this type from a
 * MountsConfigurationV2. It computes a bucket filter for each mount through an
 * IQuaronexManagerInterop resolved from Ioc.Default, or through a locally built one when that
 * fails. It then carries the remaining settings across. Version, LATEST_CONFIG_VERSION and
 * GetVersion all give 3.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using obveLin.Services;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV3 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV2>
{
    public const int LATEST_CONFIG_VERSION = 3;

    [JsonPropertyName("version")]
    public int       Version        { get; init; } = 3;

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

    public static int GetVersion() => 3;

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
        // Same parsing as the version-2 type: unparsable text reads as Warning, not as the "error"
        // default stored in LogLevelString.
        get => Enum.TryParse<QuaronexBackendLogLevel>(LogLevelString, ignoreCase: true, out var result) ? result : QuaronexBackendLogLevel.Warning;
        set => LogLevelString = value.ToString().ToLowerInvariant();
    }

    [JsonPropertyName("debug_single_threaded")]
    [ObservableProperty]
    private bool _singleThreaded = false;

    [JsonPropertyName("filesystem_logging")]
    [ObservableProperty]
    private bool _filesystemLogging = false;

    [JsonIgnore]
    public ObservableCollection<ExceptionDispatchInfo> DataErrors
    {
        get => _dataErrors;
        // SetProperty with validate: true raises change notification and then runs validation on
        // the new collection.
        set => SetProperty(ref _dataErrors, value, validate: true);
    }

    /// <summary>
    /// It has no JsonPropertyName, so its JSON name follows the property name and the serializer
    /// options. New configurations default to false.
    /// </summary>
    public bool UseSamba { get; set; } = false;

    public void UpgradeFromPreviousVersion(MountsConfigurationV2 previousConfig)
    {
        this.LogLevelString = previousConfig.LogLevelString;
        this.CacheOptions = previousConfig.CacheOptions;
        // Each mount is the same object as in previousConfig, so setting FilteredBuckets also
        // changes the version-2 mounts. Add is called once per mount, so each mount raises its own
        // collection change.
        foreach (var mount in previousConfig.Mounts)
        {
            try
            {
                // Any FilteredBuckets value the version-2 mount had is overwritten with one
                // derived from its CloudRootProtocolStyle.
                mount.FilteredBuckets = QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(Ioc.Default.GetRequiredService<IQuaronexManagerInterop>(), mount.CloudRootProtocolStyle);
            }
            catch (InvalidOperationException) // thrown by Ioc.Default.GetRequiredService<IQuaronexManagerInterop>() if not registered yet
            {
                // The catch is also reached if GenerateBucketsFilterForCloudRoot throws
                // InvalidOperationException inside the try. In that case it is called again here
                // with this null-constructed interop, and an exception from this second call
                // propagates.
                var quaronexManagerInterop = new QuaronexManagerInterop(null);
                mount.FilteredBuckets = QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(quaronexManagerInterop, mount.CloudRootProtocolStyle);
            }
            Mounts.Add(mount);
        }
        // Inverted mapping: a version-2 UseSingleMount of true gives UseSamba false, and false
        // gives true.
        this.UseSamba = !previousConfig.UseSingleMount;
        this.PreferredDriveLetter = previousConfig.PreferredDriveLetter;
        this.S3ConnectionsLimit = previousConfig.S3ConnectionsLimit;
        this.MetadataCacheTimeoutSeconds = previousConfig.MetadataCacheTimeoutSeconds;
        this.MetadataCacheLocation = previousConfig.MetadataCacheLocation;
        this.SingleThreaded = previousConfig.SingleThreaded;
        this.FilesystemLogging = previousConfig.FilesystemLogging;
        // Only the dictionary reference is assigned, so both configurations share one
        // CustomEnvVars instance afterwards. MaxUploadPartSizeMB is not carried over and stays 50.
        this.CustomEnvVars = previousConfig.CustomEnvVars;
    }
}
