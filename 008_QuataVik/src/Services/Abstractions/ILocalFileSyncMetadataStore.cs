namespace QuataVik.Services.Abstractions;

/// <summary>Vlastní NTFS metadata (STREAM_ID) indexátoru stahování — jen audit / Sync, ne podmínka „nového“ stažení.</summary>
public interface ILocalFileSyncMetadataStore
{
    /// <summary>Vyčistí starý registr a zaregistruje kořen stahování (silent NTFS).</summary>
    void RegisterRoot(string rootDir);

    /// <summary>
    /// Stops the metadata store.
    /// </summary>
    void Shutdown();
}
