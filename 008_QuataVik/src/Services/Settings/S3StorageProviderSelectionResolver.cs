/*
 * Returns AWS S3 as both the data and the watch provider kind, without reading any configuration
 * or registry value.
 */
namespace QuataVik.Services.Settings;

using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;

internal sealed class S3StorageProviderSelectionResolver : IS3StorageProviderSelectionResolver
{
    public StorageProviderKind ResolveDataProviderKind() =>
        StorageProviderKind.AwsS3;

    public StorageProviderKind ResolveWatchProviderKind() =>
        StorageProviderKind.AwsS3;
}
