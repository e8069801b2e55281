using MinIOS3;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Storage;

/// <summary>The per-root sync databases of <see cref="LocalFileSyncMetadata"/>, for the container.</summary>
internal sealed class LocalFileSyncMetadataStore : ILocalFileSyncMetadataStore
{
    public void RegisterRoot(string rootDir) => LocalFileSyncMetadata.RegisterRoot(rootDir);

    public void Shutdown() => LocalFileSyncMetadata.Shutdown();
}
