// Stands in for the RangeSlider.Avalonia package (not served here): the range base and the slider
// with the members ZenbeTra's export slider uses. The lower value stays within Minimum and the
// upper value, the upper value within the lower value and Maximum. The slider lays the selected
// range out over its track and takes presses and drags on it (see RangeSlider).
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Controls.Metadata;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.VisualTree;

namespace RangeSlider.Avalonia.Controls.Primitives
{
    public abstract class RangeBase : TemplatedControl
    {
        // The values are kept in order from initialization on (until then they are taken as they are set,
        // in whatever order a template sets them).
        public static readonly StyledProperty<double> MinimumProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(Minimum), coerce: (o, v) => !((RangeBase)o).IsInitialized ? v : Math.Min(v, ((RangeBase)o).Maximum));

        public static readonly StyledProperty<double> MaximumProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(Maximum), 100d);

        public static readonly StyledProperty<double> LowerSelectedValueProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(LowerSelectedValue), defaultBindingMode: BindingMode.TwoWay,
                coerce: (o, v) => { var r = (RangeBase)o; return !r.IsInitialized ? v : Math.Clamp(v, r.Minimum, Math.Max(r.Minimum, r.UpperSelectedValue)); });

        public static readonly StyledProperty<double> UpperSelectedValueProperty =
            AvaloniaProperty.Register<RangeBase, double>(nameof(UpperSelectedValue), 100d, defaultBindingMode: BindingMode.TwoWay,
                coerce: (o, v) => { var r = (RangeBase)o; return !r.IsInitialized ? v : Math.Clamp(v, Math.Min(r.LowerSelectedValue, r.Maximum), r.Maximum); });

        public double Minimum { get => GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double LowerSelectedValue { get => GetValue(LowerSelectedValueProperty); set => SetValue(LowerSelectedValueProperty, value); }

        public double UpperSelectedValue { get => GetValue(UpperSelectedValueProperty); set => SetValue(UpperSelectedValueProperty, value); }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            CoerceValue(MinimumProperty);
            CoerceValue(LowerSelectedValueProperty);
            CoerceValue(UpperSelectedValueProperty);
        }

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
    /// <summary>
    /// A slider with a lower and an upper value. Its template's PART_ForegroundButton is laid over the
    /// selected range; a press on PART_BackgroundButton moves the nearer value to the pointer, and with
    /// MoveWholeRange a drag of PART_ForegroundButton moves both values by the same amount.
    /// </summary>
    [PseudoClasses(":horizontal", ":vertical", ":pressed")]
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

        private Control? _foreground, _background;
        private double? _dragFrom;

        public RangeSlider()
        {
            UpdatePseudoClasses();
            AddHandler(PointerPressedEvent, OnPressed, RoutingStrategies.Tunnel);
        }

        public Orientation Orientation { get => GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public double TickFrequency { get => GetValue(TickFrequencyProperty); set => SetValue(TickFrequencyProperty, value); }

        public bool IsSnapToTickEnabled { get => GetValue(IsSnapToTickEnabledProperty); set => SetValue(IsSnapToTickEnabledProperty, value); }

        /// <summary>Dragging the range between the thumbs moves both values by the same amount.</summary>
        public bool MoveWholeRange { get => GetValue(MoveWholeRangeProperty); set => SetValue(MoveWholeRangeProperty, value); }

        public TickPlacement TickPlacement { get => GetValue(TickPlacementProperty); set => SetValue(TickPlacementProperty, value); }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            _foreground = e.NameScope.Find<Control>("PART_ForegroundButton");
            _background = e.NameScope.Find<Control>("PART_BackgroundButton");
            if (_background != null)
            {
                // The background button spans the track.
                _background.HorizontalAlignment = HorizontalAlignment.Stretch;
                _background.VerticalAlignment = VerticalAlignment.Stretch;
                _background.SizeChanged += (_, _) => LayRange();
            }
            LayRange();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == OrientationProperty) UpdatePseudoClasses();
            if (change.Property == OrientationProperty || change.Property == MinimumProperty || change.Property == MaximumProperty
                || change.Property == LowerSelectedValueProperty || change.Property == UpperSelectedValueProperty)
                LayRange();
        }

        private void UpdatePseudoClasses()
        {
            PseudoClasses.Set(":horizontal", Orientation == Orientation.Horizontal);
            PseudoClasses.Set(":vertical", Orientation == Orientation.Vertical);
        }

        private bool Horizontal => Orientation == Orientation.Horizontal;

        /// <summary>The track's length: the background button spans it.</summary>
        private double Length => _background == null ? 0 : Horizontal ? _background.Bounds.Width : _background.Bounds.Height;

        private double Span => Maximum - Minimum;

        /// <summary>The foreground button covers the selected range (from the bottom when vertical).</summary>
        private void LayRange()
        {
            if (_foreground == null || Length <= 0 || Span <= 0) return;
            var from = (LowerSelectedValue - Minimum) / Span * Length;
            var size = (UpperSelectedValue - LowerSelectedValue) / Span * Length;
            if (Horizontal)
            {
                _foreground.HorizontalAlignment = HorizontalAlignment.Left;
                _foreground.Margin = new Thickness(from, 0, 0, 0);
                _foreground.Width = size;
            }
            else
            {
                _foreground.VerticalAlignment = VerticalAlignment.Bottom;
                _foreground.Margin = new Thickness(0, 0, 0, from);
                _foreground.Height = size;
            }
        }

        /// <summary>The value under the pointer.</summary>
        private double ValueAt(PointerEventArgs e)
        {
            var at = e.GetPosition(_background);
            var ratio = Horizontal ? at.X / Length : 1 - at.Y / Length;
            return Minimum + Math.Clamp(ratio, 0, 1) * Span;
        }

        private double Snap(double value) =>
            IsSnapToTickEnabled && TickFrequency > 0 ? Math.Round(value / TickFrequency) * TickFrequency : value;

        private void OnPressed(object? sender, PointerPressedEventArgs e)
        {
            if (Length <= 0 || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed || e.Source is not Visual source) return;
            if (_foreground != null && _foreground.IsVisualAncestorOf(source) || source == _foreground)
            {
                if (!MoveWholeRange) return;
                _dragFrom = ValueAt(e);
            }
            else if (_background != null && (_background.IsVisualAncestorOf(source) || source == _background))
            {
                var value = Snap(ValueAt(e));
                if (Math.Abs(value - LowerSelectedValue) <= Math.Abs(value - UpperSelectedValue)) LowerSelectedValue = value;
                else UpperSelectedValue = value;
            }
            else return;
            PseudoClasses.Set(":pressed", true);
            e.Pointer.Capture(this);
            e.Handled = true;
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);
            if (_dragFrom is not { } from) return;
            // Both values move by the pointer's way, as far as the range lets them.
            var delta = Snap(Math.Clamp(ValueAt(e) - from, Minimum - LowerSelectedValue, Maximum - UpperSelectedValue));
            if (delta == 0) return;
            _dragFrom = from + delta;
            if (delta > 0) { UpperSelectedValue += delta; LowerSelectedValue += delta; }
            else { LowerSelectedValue += delta; UpperSelectedValue += delta; }
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);
            _dragFrom = null;
            PseudoClasses.Set(":pressed", false);
            if (e.Pointer.Captured == this) e.Pointer.Capture(null);
        }
    }
}
