/*
 * Displays a list of text segments as styled text. Each assignment of Segments fires a class-wide
 * change handler that rebuilds every inline, one run per segment, applying the segment's brush and
 * bold flag.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public sealed class SegmentTextBlock : TextBlock
{
    public static readonly StyledProperty<IReadOnlyList<PairingTextSegment>?> SegmentsProperty =
        AvaloniaProperty.Register<SegmentTextBlock, IReadOnlyList<PairingTextSegment>?>(nameof(Segments));

    static SegmentTextBlock()
    {
        // Registered once for the type, so every instance rebuilds on any change, including a
        // change to null.
        SegmentsProperty.Changed.AddClassHandler<SegmentTextBlock>((block, _) => block.Rebuild());
    }

    public IReadOnlyList<PairingTextSegment>? Segments
    {
        get => GetValue(SegmentsProperty);
        set => SetValue(SegmentsProperty, value);
    }

    private void Rebuild()
    {
        var inlines = new InlineCollection();
        // A null list yields an empty collection, clearing earlier text.
        foreach (var segment in Segments ?? Array.Empty<PairingTextSegment>())
        {
            var run = new Run(segment.Text);
            if (segment.Brush is { } brush)
            {
                run.Foreground = brush;
            }
            if (segment.Bold)
            {
                run.FontWeight = Avalonia.Media.FontWeight.Bold;
            }
            inlines.Add(run);
        }
        Inlines = inlines;
    }
}
