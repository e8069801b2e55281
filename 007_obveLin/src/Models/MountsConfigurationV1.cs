/*
 * Holds the version-1 mount settings that are read from and written to JSON, with observable and
 * validatable properties for UI binding. JSON members this class doesn't know are rejected rather
 * than ignored. The log level is stored as a lowercase string with a typed enum view over it, and
 * DataErrors is kept out of serialization.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using System.Text.Json.Serialization;

namespace obveLin.Models
{
    [JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
    public partial class MountsConfigurationV1 : ObservableValidator, IVersionedConfig
    {
        /// <summary>
        /// GetVersion returns this constant rather than the Version property, so it reports the
        /// layout this class targets, not what a loaded file declared.
        /// </summary>
        public const int LATEST_CONFIG_VERSION = 1;
        public static int GetVersion() {return LATEST_CONFIG_VERSION;}

        [JsonPropertyName("version")]
        public int Version { get; init; } = 1;

        // top-level setting
        [JsonPropertyName("quaronex_loglevel")]
        public string LogLevelString { get; set; } = "error";

        public enum QuaronexBackendLogLevel
        {
            Error, Warning, Debug, Trace,
        }

        [JsonIgnore]
        public QuaronexBackendLogLevel LogLevel {
			// Unrecognised strings, including other casings such as "Error", read as Warning
			// rather than Error, even though the default string is "error".
			get => LogLevelString switch
			{
				"error" => QuaronexBackendLogLevel.Error,
				"warning" => QuaronexBackendLogLevel.Warning,
				"debug" => QuaronexBackendLogLevel.Debug,
				"trace" => QuaronexBackendLogLevel.Trace,
				_ => QuaronexBackendLogLevel.Warning,
			};
			// Writes the enum name lowercased, e.g. Debug becomes "debug", so reading it back
			// through the getter returns the same value.
			set => LogLevelString = value.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Required lets ObservableValidator report an error when null is assigned through the
        /// generated property.
        /// </summary>
        [ObservableProperty]
        [Required]
        private CacheOptions _cacheOptions = new CacheOptions();

        [ObservableProperty]
        [Required]
        private ObservableCollection<QuaronexMount> _mounts = new ObservableCollection<QuaronexMount>();

        public bool UseSingleMount { get; set; } = true;

        [JsonIgnore]
        public ObservableCollection<ExceptionDispatchInfo> DataErrors
        {
            get => _dataErrors;
            // Passing true makes ObservableValidator validate the new value as well as raising
            // change notification.
            set => SetProperty(ref _dataErrors, value, true);
        }
        private ObservableCollection<ExceptionDispatchInfo> _dataErrors =
            new ObservableCollection<ExceptionDispatchInfo>();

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
    }
}
