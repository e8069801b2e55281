/*
 * Holds the version-4 mount settings as an observable, validatable object that System.Text.Json
 * reads and writes, and the class attribute makes unknown JSON properties fail deserialization.
 * Most settings are generated observable properties with snake_case JSON names, so bound views get
 * change notifications. The log level is stored as a lowercase string and exposed through a typed
 * enum view. UpgradeFromPreviousVersion carries settings over from a version-3 object, and
 * GetVersion reports the version this class represents.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

// This is the latest version of the mounts configuration
[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV4 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV3>
{
    public enum QuaronexBackendLogLevel
    {
        Error = 0,
        Warning = 1,
        Debug = 2,
        Trace = 3
    }
    
    public const int LATEST_CONFIG_VERSION = 4;
    /// <summary>
    /// Init-only, so new instances get 4 while deserialization can still set whatever number the
    /// JSON holds.
    /// </summary>
    [JsonPropertyName("version")] public int Version { get; init; } = LATEST_CONFIG_VERSION;

    [JsonPropertyName("quaronex_loglevel")] public string LogLevelString { get; set; } = nameof(QuaronexBackendLogLevel.Error).ToLowerInvariant();

    [JsonIgnore]
    public QuaronexBackendLogLevel LogLevel
    {
        get
        {
            // Parsing ignores case, so "Debug" and "debug" both give Debug; a null or unrecognized
            // string yields Warning, not the Error level that LogLevelString defaults to.
            if (!Enum.TryParse(LogLevelString, ignoreCase: true, out QuaronexBackendLogLevel result))
                return QuaronexBackendLogLevel.Warning;
            return result;
        }
        // Stores the lowercase enum name, so Trace becomes "trace", the same form as the default
        // value.
        set => LogLevelString = value.ToString().ToLowerInvariant();
    }

    [Required]
    [ObservableProperty]
    private CacheOptions _cacheOptions = new();

    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexMount> _mounts = new();

    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new();

    [JsonIgnore]
    public ObservableCollection<ExceptionDispatchInfo> DataErrors
    {
        get => _dataErrors;
        // The true argument makes ObservableValidator validate the new value as well as raise the
        // change notification.
        set => SetProperty(ref _dataErrors, value, true);
    }

    /// <summary>
    /// Ordinal comparer makes variable names case-sensitive, so "quaronex_options" and "QUARONEX_OPTIONS"
    /// are separate entries.
    /// </summary>
    [ObservableProperty]
    private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal)
    {
        { "QUARONEX_OPTIONS", "-filePrefetch" }
    };

    [ObservableProperty]
    [JsonPropertyName("preferred_drive_letter")]
    private char _preferredDriveLetter = 'Z';

    [ObservableProperty]
    [JsonPropertyName("max_upload_part_size")]
    private int _maxUploadPartSizeMB = 50;

    [ObservableProperty]
    [JsonPropertyName("s3_connections_limit")]
    private int _s3ConnectionsLimit = 100;

    /// <summary>
    /// Has no JsonPropertyName, so unlike its neighbours it is written under the serializer's
    /// default name for UseSamba.
    /// </summary>
    public bool UseSamba { get; set; }

    [ObservableProperty]
    [JsonPropertyName("metadata_cache_timeout_seconds")]
    private int _metadataCacheTimeoutSeconds = 60;

    [ObservableProperty]
    [JsonPropertyName("metadata_cache_location")]
    private string _metadataCacheLocation = Locations.DefaultMetadataCacheLocation;

    [ObservableProperty]
    [JsonPropertyName("debug_single_threaded")]
    private bool _singleThreaded = false;

    [ObservableProperty]
    [JsonPropertyName("filesystem_logging")]
    private bool _filesystemLogging = false;

    [ObservableProperty]
    [JsonPropertyName("mount_as_network")]
    private bool _mountAsNetwork = true;

    [ObservableProperty]
    [JsonPropertyName("cold_cache")]
    private bool _coldCache = false;

    /// <summary>
    /// MaxUploadPartSizeMB, MountAsNetwork and ColdCache are not copied and keep their V4 defaults
    /// of 50, true and false, and Version stays 4. Of the copied settings, those assigned through
    /// generated properties raise change notifications.
    /// </summary>
    public void UpgradeFromPreviousVersion(MountsConfigurationV3 previousConfig)
    {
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
        CustomEnvVars = previousConfig.CustomEnvVars;
    }

    /// <summary>
    /// Static, so it returns the class constant rather than the Version read from any particular
    /// file.
    /// </summary>
    public static int GetVersion()
    {
        return LATEST_CONFIG_VERSION;
    }
}
