/*
 * Declares contracts for per-platform discovery of local folders and for extracting metadata from
 * files, plus records for folder and Romexis DataRoot results and SQL credentials. Extractors
 * expose an order and a source name. The sidecar-aware overload falls back to the plain one unless
 * an implementer overrides it.
 */
using QuataVik.DataTypes;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Platform access for discovering local folders.
/// </summary>
public interface IMachineLocationSource
{
    string PlatformKey { get; }

    string? ReadRegistryValue(string keyPath, string valueName);
    string? ReadEnvironment(string name);
    string? ResolveFolder(string placeholder);
    bool DirectoryExists(string path);
    IReadOnlyList<string> ListDirectories(string path);
    IReadOnlyList<string> ListFiles(string path);

    /// <summary>
    /// The default returns null, so sources that don't override it report no file text for any
    /// path.
    /// </summary>
    string? ReadTextFile(string? path) => null;
}

public interface IMetadataSourceExtractor
{
    int Order { get; }

    string SourceName { get; }

    Task<MetadataExtractionResult> TryExtractAsync(
        string fileName,
        CancellationToken token);

    IReadOnlyList<PairingIdentityField> IdentityFields => Array.Empty<PairingIdentityField>();

    Task<MetadataExtractionResult> TryExtractAsync(
        string fileName,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings>? sidecarSelectors,
        CancellationToken token)
        => TryExtractAsync(fileName, token);
}

/// <summary>
/// Both members are nullable, pairing a resolved folder with a text describing any problem.
/// </summary>
public sealed record FolderResolution(string? Folder, string? Problem);

/// <summary>
/// Romexis DataRoot resolution: the resolved DataRoot, database URL, status and warnings.
/// </summary>
public sealed record RomexisDataRootResolution(
    string? DataRoot,
    string? DatabaseUrl,
    string Status,
    IReadOnlyList<string> Warnings);

public sealed record RomexisSqlCredential(
    RomexisSqlCredentialKind Kind,
    string? UserName,
    string? Password,
    string Description);
