using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;

namespace QuataVik.ViewModels;

/// <summary>
/// One run of text in a structured pairing definition: a literal part, or a part that was drawn
/// from data. The kind decides the color, so a value and the readable form that names it cannot
/// drift apart.
/// </summary>
public sealed record PairingTextSegment(string Text, PairingValueKind Kind = PairingValueKind.Plain)
{
    /// <summary>The foreground color for the kind. <see langword="null"/> keeps the theme default.</summary>
    public IBrush? Brush => Kind switch
    {
        PairingValueKind.Possible => Brushes.LightGreen,
        PairingValueKind.Matched => Brushes.Gold,
        PairingValueKind.Missing => Brushes.Orange,
        PairingValueKind.NotCompared => Brushes.Gray,
        _ => null,
    };

    /// <summary>
    /// Only matched values are bold, so they stand out apart from their color.
    /// </summary>
    public bool Bold => Kind == PairingValueKind.Matched;

    /// <summary>
    /// Joins the texts with no separator, so the plain string equals what the colored runs show.
    /// </summary>
    public static string Concat(IEnumerable<PairingTextSegment> segments)
        => string.Concat(segments.Select(segment => segment.Text));
}
