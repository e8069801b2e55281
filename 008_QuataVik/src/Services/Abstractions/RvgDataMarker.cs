namespace QuataVik.Services.Abstractions
{
    /// <summary>
    /// One sentinel that distinguishes a "real" RVG install path from
    /// a stale registry leftover. The service probes each candidate
    /// path for these sentinels and rejects ones that don't carry
    /// every <see cref="RvgMarkerKind.RequiredFile" /> and /
    /// <see cref="RvgMarkerKind.RequiredDirectory" /> entry.
    /// </summary>
    /// <param name="Kind">
    /// Marker category.
    /// </param>
    /// <param name="Pattern">
    /// File name or directory name (regardless of
    /// <paramref name="Kind" />).
    /// </param>
    /// <param name="Required">
    /// <c>true</c> when the path is rejected unless it carries this
    /// marker.
    /// </param>
    public sealed record RvgDataMarker(
        RvgMarkerKind Kind,
        string Pattern,
        bool Required = true);
}
