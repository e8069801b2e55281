/*
 * Sets byte-size bounds for metadata sources: JSON from 1 KiB to 128 KiB, extraction documents up
 * to 130 KiB and identity stamps up to 2 KiB.
 */
namespace QuataVik.Services;

internal static class MetadataSourceLimits
{
    internal const int MinMetadataJsonBytes = 1024;
    internal const int MaxMetadataJsonBytes = 131072;
    /// <summary>
    /// 133120 is 131072 plus 2048, which is the JSON maximum plus the identity stamp maximum.
    /// </summary>
    internal const int MaxExtractionDocumentBytes = 133120;
    internal const int MaxExtractionIdentityStampBytes = 2048;
}
