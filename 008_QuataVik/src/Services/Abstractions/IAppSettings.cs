using System;
using System.Collections.Generic;

namespace QuataVik.Services.Abstractions
{
    /// <summary>
    /// Only the date and size bounds are optional. The four regex strings must always be supplied.
    /// </summary>
    public sealed record ExternalDataProfileSyncRuleSettings(
        string FolderRegexMask,
        string FolderRegexExclude,
        string FileRegexMask,
        string FileRegexExclude,
        DateTimeOffset? DateCreatedMin = null,
        DateTimeOffset? DateCreatedMax = null,
        long? MaxFileSizeBytes = null);

    /// <summary>
    /// As a record, two profiles are equal only when every field matches, including AccessKey and
    /// SecretKey. Pairing and LegacyPairing are null when omitted.
    /// </summary>
    public sealed record ExternalDataProfileSettings(
        int Index,
        Guid IdExternalDataProfile,
        string Path,
        string SyncRole,
        string SourceRights,
        string TargetRights,
        string Bucket,
        string BucketPath,
        string DeviceType,
        string AccessKey,
        string SecretKey,
        string FileMask,
        string FileExclude,
        string FolderRegexMask,
        string FolderRegexExclude,
        string FileRegexMask,
        string FileRegexExclude,
        DateTimeOffset? DateCreatedMin,
        DateTimeOffset? DateCreatedMax,
        long? MaxFileSizeBytes,
        ExternalDataPairingSettings Pairing = null,
        ExternalDataLegacyPairingSettings LegacyPairing = null);

    public interface IAppSettings
    {
        LocalSettings GetLocal();
        DeviceSettings GetDevice();
        IEnumerable<ExternalDataProfileSettings> GetExternalDataProfiles(int maxProfiles = 1000);
        void SetRunAsDaemon(bool runAsDaemon);
        void SetDeviceId(Guid deviceId);
        void SetPublicCert(string publicCert);
        void ValidateOrThrow();

        /// <summary>
        /// A default interface member: implementations that don't define GetGlobalSettings get a
        /// new GlobalSettings built from 131072 on every call.
        /// </summary>
        GlobalSettings GetGlobalSettings() => new GlobalSettings(131072);
    }
}
