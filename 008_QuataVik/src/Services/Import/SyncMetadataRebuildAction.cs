namespace QuataVik.Services.Import;

/// <summary>
/// Outcome for each file when rebuilding sync metadata from earlier upload evidence.
/// </summary>
internal enum SyncMetadataRebuildAction
{
    // No trustworthy earlier signal: seed a baseline without demanding anything on this pass.
    SeedBaseline,

    // Trustworthy earlier signal says the file was already uploaded: just make sure
    // a receipt entry exists, don't touch the file or demand s3 any further.
    SeedSkip,

    // No trustworthy earlier signal, but the evidence isn't strong enough to skip:
    // leave the file as ordinary work-to-do.
    LeaveForUpload
}
