namespace QuataVik.Services.Abstractions;

/// <summary>
/// Metadata profilů ukládané rovnou ve složce profilu (<c>root/&lt;guid&gt;/profile.json</c> +
/// živý <c>root/&lt;guid&gt;/indexer/quarantine.jsonl</c>), které může
/// nástroj jiné verze importovat i exportovat. Profil je self-contained —
/// nic nesem do [UserData]/DataProfiles, nic nečtu zpět z [UserData]. Jádro
/// metody (load/export/import) jsou filesystem `string` operace bez Avalonia
/// coupling veřejné API; streaming/UI helpers jsou v jednom interface plus
/// jeden internal implementation soubor tady vedle.
/// </summary>
public interface ILocalProfileStore
{
    /// <summary>Kořen uložiště, např. <c>&lt;AppRoot&gt;\UserData\ExternalDataProfilesRoot</c>.</summary>
    string Root { get; }

    /// <summary>
    /// Lists profiles stored under Root.
    /// </summary>
    Task<IReadOnlyList<LocalProfileDocument>> ListAsync(CancellationToken cancellationToken = default);

    /// <summary>Vytvoří složku profilu, zapíše <c>&lt;root&gt;\&lt;guid&gt;\profile.json</c> a vrátí uložený dokument.</summary>
    Task<LocalProfileDocument> CreateAsync(
        string name,
        string path,
        string settingsJson,
        CancellationToken cancellationToken = default);

    /// <summary>Zabalí složku profilu do .zip archivu na <c>destinationPath</c> (self-contained export, bez ledger řádků).</summary>
    Task ExportAsync(Guid idExternalDataProfile, string destinationPath, CancellationToken cancellationToken = default);

    /// <summary>Rozbalí .zip archiv z cizí/stejné instalace do lokálního root složky. Pokud existuje profil s tím samým <c>idExternalDataProfile</c>, čeká se na <c>IDataFetchGate.GetQuietAsync</c>, aby se file nepřepsal v průběhu aktivní synchronizace.</summary>
    Task<LocalProfileDocument> ImportAsync(string sourcePath, CancellationToken cancellationToken = default);

    /// <summary>Smaže složku profilu i s metadaty a živými append-only logy.</summary>
    Task DeleteAsync(Guid idExternalDataProfile, CancellationToken cancellationToken = default);
}
