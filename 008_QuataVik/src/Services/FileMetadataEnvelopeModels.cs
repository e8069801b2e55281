/*
 * Records carrying a composition outcome (success, JSON, size, omissions, error code) and an
 * extraction file's path, size and timestamp.
 */
namespace QuataVik.Services;

internal sealed record FileMetadataEnvelopeCompositionResult(
    bool IsSuccess,
    string FileMetadataJson,
    int Utf8ByteCount,
    int OmittedFieldCount,
    string ErrorCode);

internal sealed record ExtractionDocumentFile(
    string RelativePath,
    long? SizeBytes = default,
    DateTime? LocalModifiedUtc = default);
