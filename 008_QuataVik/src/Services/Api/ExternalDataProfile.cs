/*
 * Carries one external-data profile's storage location, access keys, sync role and rights, the
 * file and folder filters, and pairing settings from two differently typed sources. Every member
 * is nullable, so a field left unset stays null rather than taking a default.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Api;

public class ExternalDataProfile
{
    public Guid? IdExternalDataProfile { get; set; }
    public string? AccessKey { get; set; }
    public string? SecretKey { get; set; }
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
    /// <summary>
    /// Either bound may be set on its own, and DateTimeOffset keeps the offset each was given.
    /// </summary>
    public DateTimeOffset? DateCreatedMin { get; set; }
    public DateTimeOffset? DateCreatedMax { get; set; }
    public long? MaxFileSizeBytes { get; set; }

    public ExternalDataPairingSettings? Pairing { get; set; }

    public ExternalDataLegacyPairingSettings? LegacyPairing { get; set; }
}
