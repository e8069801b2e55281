/*
 * Registers the watcher pipeline's services as singletons on a dependency-injection container and
 * returns it for chaining. Concrete extractors are registered by their own type first. The
 * extractor interfaces then resolve to chain objects built from those same singleton instances, so
 * a concrete extractor resolved directly or through its chain is one shared object.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage;

namespace QuataVik.Services;

internal static class WatcherRegistration
{
  internal static IServiceCollection AddWatcherServices(this IServiceCollection services) {
    services.AddSingleton<IWatcherManager, WatcherManager>();
    services.AddSingleton<IWatcherFileCompletionProcessor, WatcherFileCompletionProcessor>();
    services.AddSingleton<IWatcherRuntimeScheduler, WatcherRuntimeScheduler>();
    services.AddSingleton<IWatcherTransportCoordinator, WatcherTransportCoordinator>();
    services.AddSingleton<ILocalFileSyncMetadataStore, LocalFileSyncMetadataStore>();
    services.AddSingleton<IS3WatchTransport, S3WatchTransport>();
    services.AddSingleton<IS3WatchRuntime, S3WatchRuntime>();
    // A factory builds this client because its constructor takes the app configuration;
    // GetRequiredService throws on first resolution if IAppConfig is not registered.
    services.AddSingleton(sp => new VaTechBridgeClient(sp.GetRequiredService<IAppConfig>()));
    services.AddSingleton<VaTechPatientIdentifierExtractor>();
    // The chain holds one member, the singleton registered on the line above; adding an extractor
    // means registering it and appending it to this list.
    services.AddSingleton<IPatientIdentifierExtractor>(sp =>
      new PatientIdentifierExtractorChain([sp.GetRequiredService<VaTechPatientIdentifierExtractor>()]));
    services.AddSingleton<DicomMetadataSourceExtractor>();
    services.AddSingleton<CarestreamXmlMetadataSourceExtractor>();
    services.AddSingleton<CarestreamFileDataMetadataSourceExtractor>();
    services.AddSingleton<TiffVixWinMetadataSourceExtractor>();
    services.AddSingleton<RomexisImgMetadataSourceExtractor>();
    services.AddSingleton<SqliteIdentityMetadataSourceExtractor>();
    services.AddSingleton<JpegCommentMetadataSourceExtractor>();
    services.AddSingleton<FileSignatureMetadataSourceExtractor>();
    services.AddSingleton<FileNamePathMetadataSourceExtractor>();
    // Every listed type must also be registered above, or resolving the chain throws; the array
    // passes the nine extractors in this order.
    services.AddSingleton<IMetadataSourceExtractor>(sp =>
      new MetadataSourceExtractorChain([
        sp.GetRequiredService<DicomMetadataSourceExtractor>(),
        sp.GetRequiredService<CarestreamXmlMetadataSourceExtractor>(),
        sp.GetRequiredService<CarestreamFileDataMetadataSourceExtractor>(),
        sp.GetRequiredService<TiffVixWinMetadataSourceExtractor>(),
        sp.GetRequiredService<RomexisImgMetadataSourceExtractor>(),
        sp.GetRequiredService<SqliteIdentityMetadataSourceExtractor>(),
        sp.GetRequiredService<JpegCommentMetadataSourceExtractor>(),
        sp.GetRequiredService<FileSignatureMetadataSourceExtractor>(),
        sp.GetRequiredService<FileNamePathMetadataSourceExtractor>()
      ]));
    services.AddSingleton<IPairingAutoDetectService, PairingAutoDetectService>();
    return services;
  }
}
