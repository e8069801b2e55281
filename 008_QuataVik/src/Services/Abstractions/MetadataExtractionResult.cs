/*
 * Immutable record carrying one source's identifier candidates, extracted metadata values and any
 * warnings.
 */
namespace QuataVik.Services.Abstractions;

public sealed record MetadataExtractionResult(
    string SourceName,
    IReadOnlyDictionary<string, string> IdentifierCandidates,
    IReadOnlyDictionary<string, object> Metadata,
    IReadOnlyList<string> Warnings);
