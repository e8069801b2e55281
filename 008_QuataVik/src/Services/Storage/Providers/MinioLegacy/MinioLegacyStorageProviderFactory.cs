using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;
using QuataVik.Services.Storage.Providers.AwsS3;

namespace QuataVik.Services.Storage.Providers.MinioLegacy;

/// <summary>
/// Creates storage providers for the requested provider family.
/// </summary>
internal sealed class MinioLegacyStorageProviderFactory : IObjectStorageProviderFactory
{
    /// <summary>
    /// Supplies configuration to every new legacy MinIO service; the AWS provider is created
    /// without it.
    /// </summary>
    private readonly IAppConfig _appConfig;

    /// <summary>
    /// Creates the legacy provider factory using shared application configuration.
    /// </summary>
    /// <param name="appConfig">The shared application configuration source.</param>
    public MinioLegacyStorageProviderFactory(IAppConfig appConfig)
    {
        _appConfig = appConfig;
    }

    /// <summary>
    /// Creates a provider for the requested storage provider kind.
    /// </summary>
    /// <param name="providerKind">The desired provider kind. Defaults to legacy MinIO.</param>
    public IObjectStorageProvider Create(StorageProviderKind providerKind = StorageProviderKind.MinioLegacy)
    {
        // Each call builds a new provider, and for MinIO a new service, so instances share no
        // connection state. Callers must call ConnectAsync on each one. Any other kind throws
        // NotSupportedException.
        return providerKind switch
        {
            StorageProviderKind.MinioLegacy => new MinioLegacyStorageProvider(new MinIOS3.MinioService(_appConfig)),
            StorageProviderKind.AwsS3 => new AwsS3StorageProvider(),
            _ => throw new NotSupportedException($"Storage provider '{providerKind}' is not registered.")
        };
    }
}
