/*
 * Holds the version-5 mount settings as a JSON-serializable model that rejects unknown JSON
 * members and supports change notification and validation for data binding. Fields marked
 * [ObservableProperty] become generated public properties. UpgradeFromPreviousVersion fills a
 * fresh V5 instance from a V4 object. The log level is stored as a lowercase string and read or
 * written as an enum through LogLevel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV5 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV4>
{	
	public const int LATEST_CONFIG_VERSION = 5;

	/// <summary>
	/// Defaults to 5, matching LATEST_CONFIG_VERSION and GetVersion; a value read from JSON
	/// replaces it.
	/// </summary>
	[JsonPropertyName("version")]
	public int Version { get; init; } = 5;
	
	/// <summary>
	/// Defaults to "error", the lowercased enum name.
	/// </summary>
	[JsonPropertyName("quaronex_loglevel")]
	public string LogLevelString { get; set; } = $"{QuaronexBackendLogLevel.Error}".ToLowerInvariant();
	
	[ObservableProperty]
	[Required]
	private CacheOptions _cacheOptions = new CacheOptions();

	[ObservableProperty]
	[Required]
	private ObservableCollection<QuaronexMount> _mounts = new();

	/// <summary>
	/// Backs the hand-written DataErrors property rather than a generated one.
	/// </summary>
	private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new ObservableCollection<ExceptionDispatchInfo>();

	// Custom environment variables
	[ObservableProperty]
	private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal)
	{
		{ "QUARONEX_OPTIONS", "-filePrefetch" }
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

	public bool UseSamba { get; set; }
	
	public void UpgradeFromPreviousVersion(MountsConfigurationV4 previousConfig)
	{
		LogLevelString = previousConfig.LogLevelString;
		// Reference values such as Mounts are assigned, not copied, so both configs share them
		// afterwards. MaxUploadPartSizeMB and Version are not set here and keep their V5 defaults.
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
		ColdCache = previousConfig.ColdCache;
		CustomEnvVars = previousConfig.CustomEnvVars;
	}

	/// <summary>
	/// Static, so it reports 5 regardless of an instance's Version value.
	/// </summary>
	public static int GetVersion()
	{
		return 5;
	}
	
	[JsonIgnore]
	public QuaronexBackendLogLevel LogLevel
	{
		// Parsing ignores case, so "TRACE" yields Trace. An empty or unrecognised string falls
		// back to Warning, not the Error default.
		get => Enum.TryParse(LogLevelString, ignoreCase: true,
			out QuaronexBackendLogLevel result) ? result : QuaronexBackendLogLevel.Warning;
		// Setting Debug stores "debug".
		set => LogLevelString = $"{value}".ToLowerInvariant();
	}
	
	[JsonIgnore]
	public ObservableCollection<ExceptionDispatchInfo> DataErrors
	{
		get => _dataErrors;
		// The true argument asks ObservableValidator to validate the new value as it is set.
		set => SetProperty(ref _dataErrors, value, true);
	}

	public enum QuaronexBackendLogLevel
	{
		Error,
		Warning,
		Debug,
		Trace
	}
}
