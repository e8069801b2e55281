/*
 * Holds the version-7 mount settings, read from and written to JSON under snake_case names, and
 * refuses JSON members it has no property for. The observable fields get generated properties that
 * raise change notifications. The log level is stored as a lowercase string and exposed as an
 * enum. UpgradeFromPreviousVersion fills a fresh instance from a V6 configuration, copies its
 * settings and mounts, and then removes one exact QUARONEX_OPTIONS value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Serialization;

using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;

namespace obveLin.Models;

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public partial class MountsConfigurationV7 : ObservableValidator, IVersionedConfig, IUpgradableConfig<MountsConfigurationV6>
{
	public const int LATEST_CONFIG_VERSION = 7;

	/// <summary>
	/// Init-only and defaults to 7; a version value present in the JSON replaces it during
	/// deserialization.
	/// </summary>
	[JsonPropertyName("version")] public int Version { get; init; } = 7;

	public static int GetVersion() => 7;

	[JsonPropertyName("quaronex_loglevel")]
	public string LogLevelString { get; set; } = QuaronexBackendLogLevel.Error.ToString().ToLowerInvariant();

	[JsonIgnore]
	public QuaronexBackendLogLevel LogLevel
	{
		// Parsing ignores case, so "DEBUG" and "debug" both give Debug, and a numeric string such
		// as "2" also parses. An unrecognised value such as "verbose" reads as Warning, not as the
		// Error default the string starts with.
		get => Enum.TryParse(LogLevelString, /* ignoreCase */ true, out QuaronexBackendLogLevel result)
			? result
			: QuaronexBackendLogLevel.Warning;
		// Writes lowercase so the stored value matches the default's format and parses back
		// through the getter.
		set => LogLevelString = value.ToString().ToLowerInvariant();
	}

	[ObservableProperty, Required]
	private CacheOptions _cacheOptions = new();

	[ObservableProperty, Required]
	private ObservableCollection<QuaronexMount> _mounts = new();

	[JsonIgnore]
	public ObservableCollection<ExceptionDispatchInfo> DataErrors
	{
		get => _dataErrors;
		// Passing validate: true makes ObservableValidator run validation on the new collection
		// when it is assigned.
		set => SetProperty(ref _dataErrors, value, validate: true);
	}

	private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new();

	[ObservableProperty]
	private Dictionary<string, string> _customEnvVars = new(StringComparer.Ordinal);

	[JsonPropertyName("preferred_drive_letter"), ObservableProperty]
	private char _preferredDriveLetter = 'Z';

	[JsonPropertyName("max_upload_part_size"), ObservableProperty]
	private int _maxUploadPartSizeMB = 50;

	[JsonPropertyName("s3_connections_limit"), ObservableProperty]
	private int _s3ConnectionsLimit = 100;

	[JsonPropertyName("metadata_cache_timeout_seconds"), ObservableProperty]
	private int _metadataCacheTimeoutSeconds = 60;

	[JsonPropertyName("metadata_cache_location"), ObservableProperty]
	private string _metadataCacheLocation = Locations.DefaultMetadataCacheLocation;

	[JsonPropertyName("debug_single_threaded"), ObservableProperty]
	private bool _singleThreaded;

	[JsonPropertyName("filesystem_logging"), ObservableProperty]
	private bool _filesystemLogging = false;

	[JsonPropertyName("log_file_count"), ObservableProperty]
	private int _logFileCount = 10;

	[JsonPropertyName("log_file_size"), ObservableProperty]
	private int _logFileSize = 20;

	[JsonPropertyName("mount_as_network"), ObservableProperty]
	private bool _mountAsNetwork = true;

	[JsonPropertyName("cold_cache"), ObservableProperty]
	private bool _coldCache = false;

	public void UpgradeFromPreviousVersion(MountsConfigurationV6 previousConfig)
	{
		// LogFileCount and LogFileSize are not copied and keep their V7
		// defaults of 10 and 20.
		LogLevelString = previousConfig.LogLevelString;
		MaxUploadPartSizeMB = previousConfig.MaxUploadPartSizeMB;
		CacheOptions = previousConfig.CacheOptions;
		// AddRange appends to the existing collection rather than replacing it, so any mounts
		// already present stay ahead of the V6 ones.
		Mounts.AddRange(previousConfig.Mounts);
		PreferredDriveLetter = previousConfig.PreferredDriveLetter;
		S3ConnectionsLimit = previousConfig.S3ConnectionsLimit;
		MetadataCacheTimeoutSeconds = previousConfig.MetadataCacheTimeoutSeconds;
		MetadataCacheLocation = previousConfig.MetadataCacheLocation;
		SingleThreaded = previousConfig.SingleThreaded;
		FilesystemLogging = previousConfig.FilesystemLogging;
		ColdCache = previousConfig.ColdCache;
		MountAsNetwork = previousConfig.MountAsNetwork;
		CustomEnvVars = previousConfig.CustomEnvVars;

		// Only the exact value "-filePrefetch" is dropped; any other QUARONEX_OPTIONS value, including
		// one that merely contains that flag, is carried over unchanged.
		if (CustomEnvVars.TryGetValue("QUARONEX_OPTIONS", out string? quaronexOption) && quaronexOption == "-filePrefetch")
		{
		    CustomEnvVars.Remove("QUARONEX_OPTIONS");
		}
	}

	/// <summary>
	/// Member order fixes the numeric values Error=0 through Trace=3, which numeric log-level
	/// strings parse to.
	/// </summary>
	public enum QuaronexBackendLogLevel
	{
		Error,
		Warning,
		Debug,
		Trace,
	}
}
