/*
 * Two transfer lanes, ForegroundWatcher and BackfillFullSync, numbered 0 and 1 implicitly.
 */
namespace QuataVik.Services.Storage.Abstractions;

public enum StorageTransferLane
{
    ForegroundWatcher,
    BackfillFullSync,
}
