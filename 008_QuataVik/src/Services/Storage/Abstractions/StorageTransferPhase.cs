/*
 * Seven transfer phases, numbered implicitly from Ready as 0 to Watching as 6.
 */
namespace QuataVik.Services.Storage.Abstractions;

public enum StorageTransferPhase
{
    Ready,
    Listing,
    Scanning,
    Uploading,
    Downloading,
    Deleting,
    Watching
}
