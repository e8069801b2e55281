// Stands in for the RangeSlider.Avalonia package (not served here): the range base and the slider
// with the members ZenbeTra's export slider uses. The lower value stays within Minimum and the
// upper value, the upper value within the lower value and Maximum.
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;

namespace RangeSlider.Avalonia.Controls.Primitives
{
    public abstract class RangeBase : TemplatedControl
    {
        public static readonly StyledProperty<double> MinimumProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(Minimum), coerce: (o, v) => Math.Min(v, ((RangeBase)o).Maximum));

        public static readonly StyledProperty<double> MaximumProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(Maximum), 100d);

        public static readonly StyledProperty<double> LowerSelectedValueProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(LowerSelectedValue), defaultBindingMode: BindingMode.TwoWay,
                coerce: (o, v) => { var r = (RangeBase)o; return Math.Clamp(v, r.Minimum, Math.Max(r.Minimum, r.UpperSelectedValue)); });

        public static readonly StyledProperty<double> UpperSelectedValueProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(UpperSelectedValue), 100d, defaultBindingMode: BindingMode.TwoWay,
                coerce: (o, v) => { var r = (RangeBase)o; return Math.Clamp(v, Math.Min(r.LowerSelectedValue, r.Maximum), r.Maximum); });

        public double Minimum { get => GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double LowerSelectedValue { get => GetValue(LowerSelectedValueProperty); set => SetValue(LowerSelectedValueProperty, value); }

        public double UpperSelectedValue { get => GetValue(UpperSelectedValueProperty); set => SetValue(UpperSelectedValueProperty, value); }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == MinimumProperty || change.Property == MaximumProperty)
            {
                CoerceValue(LowerSelectedValueProperty);
                CoerceValue(UpperSelectedValueProperty);
            }
        }
    }
}

namespace RangeSlider.Avalonia.Controls
{
    public class RangeSlider : Primitives.RangeBase
    {
        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<RangeSlider, Orientation>(nameof(Orientation));

        public static readonly StyledProperty<double> TickFrequencyProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(TickFrequency));

        public static readonly StyledProperty<bool> IsSnapToTickEnabledProperty =
            AvaloniaProperty.Register<RangeSlider, bool>(nameof(IsSnapToTickEnabled));

        public static readonly StyledProperty<bool> MoveWholeRangeProperty =
            AvaloniaProperty.Register<RangeSlider, bool>(nameof(MoveWholeRange));

        public static readonly StyledProperty<TickPlacement> TickPlacementProperty =
            AvaloniaProperty.Register<RangeSlider, TickPlacement>(nameof(TickPlacement));

        public Orientation Orientation { get => GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public double TickFrequency { get => GetValue(TickFrequencyProperty); set => SetValue(TickFrequencyProperty, value); }

        public bool IsSnapToTickEnabled { get => GetValue(IsSnapToTickEnabledProperty); set => SetValue(IsSnapToTickEnabledProperty, value); }

        /// <summary>Dragging the range between the thumbs moves both values by the same amount.</summary>
        public bool MoveWholeRange { get => GetValue(MoveWholeRangeProperty); set => SetValue(MoveWholeRangeProperty, value); }

        public TickPlacement TickPlacement { get => GetValue(TickPlacementProperty); set => SetValue(TickPlacementProperty, value); }
    }
}
