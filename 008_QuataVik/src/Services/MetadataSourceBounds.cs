namespace QuataVik.Services;

/// <summary>Bounds the metadata extractors keep while reading a source.</summary>
internal static class MetadataSourceBounds
{
    internal sealed class ActiveSelectorRegistry
    {
    }
}
