/*
 * Defines enums for the tier a pairing signal comes from, how a new sync root overlaps existing
 * ones, and what a watcher root change decides.
 */
namespace QuataVik.Services;

public enum PairingSignalTier
{
    VendorStoredTag = 0,
    VendorHeaderField = 1,
    ExtractedCandidate = 2,
    FolderConvention = 3,
}

public enum SyncRootOverlapKind
{
    Ok = 0,
    SameRoot = 1,
    InsideExistingRoot = 2,
    ContainsExistingRoot = 3,
}

internal enum WatcherRootRelaunchDecision
{
    NoChange = 0,
    Relaunch = 1,
    Deferred = 2,
    Unresolved = 3,
}
