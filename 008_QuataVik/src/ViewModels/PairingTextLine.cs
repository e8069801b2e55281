namespace QuataVik.ViewModels;

/// <summary>
/// A line of the openPair log, as renderable segments.
/// </summary>
public sealed record PairingTextLine(System.Collections.Generic.IReadOnlyList<PairingTextSegment> Segments)
{
    /// <summary>The plain string of all segments joined together.</summary>
    public string Text => PairingTextSegment.Concat(Segments);
}
