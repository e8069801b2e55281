/*
 * Two plain records: a bucket, prefix and relative path, and four attempt counts.
 */
namespace QuataVik.Services;

internal sealed record ExtractionLocation(string Bucket, string Prefix, string RelativePath);

public sealed record ExtractionRetrySummary(int Attempted, int Succeeded, int Failed, int Skipped);
