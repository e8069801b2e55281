/*
 * Immutable result records for a content tree scan: a per-folder profile of extension and
 * extractor counts with an inferred type and confidence, a whole-tree result with warnings, and a
 * file and parent count per directory depth.
 */
namespace QuataVik.Services.Abstractions;

public sealed record ContentFolderProfile(
    string RelativePath,
    int FilesExamined,
    IReadOnlyDictionary<string, int> ExtensionCounts,
    IReadOnlyDictionary<string, int> ExtractorHits,
    int PatientBearingFiles,
    string InferredType,
    double Confidence)
{
    public IReadOnlyList<string> ShapeHints { get; init; } = [];
}

public sealed record ContentTreeResult(
    string Root,
    int FilesExamined,
    IReadOnlyList<ContentFolderProfile> Folders,
    IReadOnlyList<string> Warnings)
{
    public IReadOnlyList<ContentPathLevel> PathShape { get; init; } = [];
}

// Volume profile per directory depth.
public sealed record ContentPathLevel(int Depth, int Files, int DistinctParents);
