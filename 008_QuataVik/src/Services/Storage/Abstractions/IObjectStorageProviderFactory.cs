/*
 * Creates a provider for a StorageProviderKind and uses MinioLegacy when the kind is omitted.
 */
namespace QuataVik.Services.Storage.Abstractions;

public interface IObjectStorageProviderFactory
{
    IObjectStorageProvider Create(
        StorageProviderKind providerKind = StorageProviderKind.MinioLegacy);
}
