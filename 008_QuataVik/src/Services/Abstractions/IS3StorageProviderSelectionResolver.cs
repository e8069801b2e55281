/*
 * Declares choosing separate storage provider kinds, one for data transfers and one for watching.
 */
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Abstractions;

public interface IS3StorageProviderSelectionResolver
{
    StorageProviderKind ResolveDataProviderKind();
    StorageProviderKind ResolveWatchProviderKind();
}
