namespace QuataVik.Services.Abstractions
{
    /// <summary>
    /// One probe the RVG auto-detection service runs to try locating
    /// an Info.dat. Probes are tried in the order they appear in the
    /// proposal's <c>props</c> array.
    /// </summary>
    /// <param name="Kind">
    /// Where to look.
    /// </param>
    /// <param name="Path">
    /// Registry path (when <paramref name="Kind" /> is Registry) or
    /// filesystem path (otherwise).
    /// </param>
    /// <param name="ValueName">
    /// Registry value name. Only meaningful for
    /// <see cref="RvgProbeKind.Registry" />.
    /// </param>
    /// <param name="SearchFor">
    /// For <see cref="RvgProbeKind.FolderWalk" />: the directory name
    /// to look for inside each canonical drive.
    /// </param>
    public sealed record RvgLocationProbe(
        RvgProbeKind Kind,
        string Path,
        string? ValueName = null,
        string? SearchFor = null);
}
