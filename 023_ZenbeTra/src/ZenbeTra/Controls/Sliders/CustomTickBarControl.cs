using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace ZenbeTra.Controls.Sliders;

/// <summary>
/// The numbered tick bar over a slider (NoiseReductionControl's levels): a mark at every
/// TickFrequency from Minimum to Maximum, each with its number (the value plus SumValue, so the
/// levels 0 to 4 read 1 to 5), drawn in Fill on the Placement side.
/// </summary>
public class CustomTickBarControl : Control
{
    public static readonly StyledProperty<IBrush?> FillProperty = AvaloniaProperty.Register<CustomTickBarControl, IBrush?>(nameof(Fill));
    public static readonly StyledProperty<double> MinimumProperty = AvaloniaProperty.Register<CustomTickBarControl, double>(nameof(Minimum));
    public static readonly StyledProperty<double> MaximumProperty = AvaloniaProperty.Register<CustomTickBarControl, double>(nameof(Maximum), 100);
    public static readonly StyledProperty<double> TickFrequencyProperty = AvaloniaProperty.Register<CustomTickBarControl, double>(nameof(TickFrequency), 1);
    public static readonly StyledProperty<TickBarPlacement> PlacementProperty = AvaloniaProperty.Register<CustomTickBarControl, TickBarPlacement>(nameof(Placement));
    public static readonly StyledProperty<int> SumValueProperty = AvaloniaProperty.Register<CustomTickBarControl, int>(nameof(SumValue));

    static CustomTickBarControl()
    {
        AffectsRender<CustomTickBarControl>(FillProperty, MinimumProperty, MaximumProperty, TickFrequencyProperty, PlacementProperty, SumValueProperty);
        AffectsMeasure<CustomTickBarControl>(PlacementProperty);
    }

    public IBrush? Fill { get => GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public double Minimum { get => GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public double TickFrequency { get => GetValue(TickFrequencyProperty); set => SetValue(TickFrequencyProperty, value); }
    public TickBarPlacement Placement { get => GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
    public int SumValue { get => GetValue(SumValueProperty); set => SetValue(SumValueProperty, value); }

    private const double TickLength = 4;
    private const double FontSize = 11;

    /// <summary>The numbers of the marks, in order.</summary>
    public IEnumerable<string> Labels()
    {
        if (TickFrequency <= 0 || Maximum < Minimum)
            yield break;
        for (var value = Minimum; value <= Maximum + TickFrequency / 1000; value += TickFrequency)
            yield return (value + SumValue).ToString(CultureInfo.InvariantCulture);
    }

    protected override Size MeasureOverride(Size availableSize) => new(0, TickLength + FontSize + 4);

    public override void Render(DrawingContext context)
    {
        var labels = Labels().ToList();
        if (Fill == null || labels.Count == 0)
            return;

        var pen = new Pen(Fill);
        var top = Placement == TickBarPlacement.Top;
        var step = labels.Count > 1 ? Bounds.Width / (labels.Count - 1) : 0;
        for (var i = 0; i < labels.Count; i++)
        {
            var x = i * step;
            var text = new FormattedText(labels[i], CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface.Default, FontSize, Fill);
            var tickY = top ? Bounds.Height - TickLength : 0;
            context.DrawLine(pen, new Point(x, tickY), new Point(x, tickY + TickLength));
            context.DrawText(text, new Point(Math.Clamp(x - text.Width / 2, 0, Math.Max(0, Bounds.Width - text.Width)), top ? 0 : TickLength + 2));
        }
    }
}
