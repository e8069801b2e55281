/*
 * Plain data shapes for one external data profile in a current-configuration result: an index,
 * location fields, device type and sync role, source and target rights, file and folder mask and
 * exclude patterns, creation-date and file-size limits, key-presence flags and an optional pairing
 * summary.
 */
using System;
using System.Collections.Generic;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationExternalDataProfileDto
    {
        public int Index { get; set; }
        public Guid? IdExternalDataProfile { get; set; }
        public string? Bucket { get; set; }
        public string? Path { get; set; }
        public string? BucketPath { get; set; }
        public string? DeviceType { get; set; }
        public string? SyncRole { get; set; }
        public string? SourceRights { get; set; }
        public string? TargetRights { get; set; }
        public string? FileMask { get; set; }
        public string? FileExclude { get; set; }
        public string? FolderRegexMask { get; set; }
        public string? FolderRegexExclude { get; set; }
        public string? FileRegexMask { get; set; }
        public string? FileRegexExclude { get; set; }
        public DateTimeOffset? DateCreatedMin { get; set; }
        public DateTimeOffset? DateCreatedMax { get; set; }
        public long? MaxFileSizeBytes { get; set; }
        /// <summary>
        /// Only flags for whether keys exist; neither this type nor HasSecretKey holds a key value.
        /// </summary>
        public bool HasAccessKey { get; set; }
        public bool HasSecretKey { get; set; }
        /// <summary>
        /// Null when the profile has no pairing data; when set, it gives a version, a rule count
        /// and a target list.
        /// </summary>
        public GetCurrentConfigurationExternalDataProfilePairingDto? Pairing { get; set; }
    }

    public class GetCurrentConfigurationExternalDataProfilePairingDto
    {
        public int Version { get; set; }
        public int RuleCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new pairing instance never exposes a null Targets unless a
        /// caller assigns one.
        /// </summary>
        public List<string> Targets { get; set; } = [];
    }
}
