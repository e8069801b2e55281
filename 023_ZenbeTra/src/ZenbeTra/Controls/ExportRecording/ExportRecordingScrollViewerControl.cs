/*
 * Extends the Avalonia ScrollViewer so that horizontal scrolling follows a separate slider: bound
 * vectors, zoom changes and two step commands all end by writing Offset. Drag or click positions
 * arrive through the two-way Vector and MousePositionBackgroudRepeatButton properties. When
 * PressedControl is set, that position is mapped from the slider width onto the scroll range with
 * ConvertRange; otherwise the raw X is added. Every Offset or Zoom change recomputes the start and
 * end button flags, so bindings to those flags track the scroll position.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using ReactiveUI;
using System;
using System.Reactive;

namespace ZenbeTra.Controls.ExportRecording
{
    public partial class ExportRecordingScrollViewerControl : ScrollViewer
    {
        /// <summary>
        /// Pixels the start and end commands shift the horizontal offset per call; for example,
        /// Offset.X 100 becomes 80 or 120.
        /// </summary>
        private const double offsetAdjustment = 20;

        public static readonly StyledProperty<Vector?> VectorProperty =
            AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Vector?>(
                nameof(Vector), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<Vector?> MousePositionBackgroudRepeatButtonProperty =
            AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Vector?>(
                nameof(MousePositionBackgroudRepeatButton), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<double?> ZoomProperty =
            AvaloniaProperty.Register<ExportRecordingScrollViewerControl, double?>(
                nameof(Zoom), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<bool> IsEnabledEndButtonProperty =
           AvaloniaProperty.Register<ExportRecordingScrollViewerControl, bool>(
               nameof(IsEnabledEndButton), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<bool> IsEnabledStartButtonProperty =
           AvaloniaProperty.Register<ExportRecordingScrollViewerControl, bool>(
               nameof(IsEnabledStartButton), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<Control?> PressedControlProperty =
            AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Control?>(
                nameof(PressedControl), defaultBindingMode: BindingMode.TwoWay);

        public static readonly StyledProperty<double> SliderWidthProperty =
            AvaloniaProperty.Register<ExportRecordingScrollViewerControl, double>(
                nameof(SliderWidth), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Returns this type as the style key, so styles and templates written for
        /// ExportRecordingScrollViewerControl apply instead of the plain ScrollViewer ones.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(ExportRecordingScrollViewerControl);

        public Vector? Vector
        {
            get => GetValue(VectorProperty);
            set => SetValue(VectorProperty, value);
        }

        public Vector? MousePositionBackgroudRepeatButton
        {
            get => GetValue(MousePositionBackgroudRepeatButtonProperty);
            set => SetValue(MousePositionBackgroudRepeatButtonProperty, value);
        }

        public double? Zoom
        {
            get => GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        public bool IsEnabledEndButton
        {
            get => GetValue(IsEnabledEndButtonProperty);
            set => SetValue(IsEnabledEndButtonProperty, value);
        }

        public bool IsEnabledStartButton
        {
            get => GetValue(IsEnabledStartButtonProperty);
            set => SetValue(IsEnabledStartButtonProperty, value);
        }

        public Control? PressedControl
        {
            get => GetValue(PressedControlProperty);
            set => SetValue(PressedControlProperty, value);
        }

        public ReactiveCommand<Unit, Unit> StartButtonCommand { get; }
        public ReactiveCommand<Unit, Unit> EndButtonCommand { get; }

        public double SliderWidth
        {
            get => GetValue(SliderWidthProperty);
            set => SetValue(SliderWidthProperty, value);
        }

        /// <summary>
        /// Class handlers are registered once for the type and route each change to the instance's
        /// method. OffsetProperty belongs to the base ScrollViewer, so scrolling by any means
        /// re-evaluates the button states.
        /// </summary>
        static ExportRecordingScrollViewerControl()
        {
            VectorProperty.Changed.AddClassHandler<ExportRecordingScrollViewerControl>((x, e) => x.OnVectorChanged(e));
            MousePositionBackgroudRepeatButtonProperty.Changed.AddClassHandler<ExportRecordingScrollViewerControl>((x, e) => x.OnMousePositionBackgroudRepeatButtonChanged(e));
            OffsetProperty.Changed.AddClassHandler<ExportRecordingScrollViewerControl>((x, e) => x.OnOffsetChanged(e));
            ZoomProperty.Changed.AddClassHandler<ExportRecordingScrollViewerControl>((x, e) => x.OnZoomChanged(e));
        }

        public ExportRecordingScrollViewerControl()
        {
            StartButtonCommand = ReactiveCommand.Create(StartButtonAction);
            EndButtonCommand = ReactiveCommand.Create(EndButtonAction);
        }

        /// <summary>
        /// Move offset towards start
        /// </summary>
        private void StartButtonAction()
        {

            // The vertical offset is set to 0, so only the horizontal position is kept.
            Offset = new Vector(Offset.X - offsetAdjustment, 0);
        }

        /// <summary>
        /// Move offset towards end
        /// </summary>        
        private void EndButtonAction()
        {
            Offset = new Vector(Offset.X + offsetAdjustment, 0);
        }

        /// <summary>
        /// Change Zoom
        /// </summary>    
        private void OnZoomChanged(AvaloniaPropertyChangedEventArgs a)
        {
            SetIsEnabledStartButtonEndButton();

            if (PressedControl is not null)
            {
                // Realigns the view with the pressed control after a zoom by mapping its left edge
                // from 0..SliderWidth onto 0..ScrollBarMaximum.X; for example, Left 50 with
                // SliderWidth 200 and maximum 1000 gives Offset.X 250.
                Offset = Offset.WithX(ConvertRange(PressedControl.Bounds.Left, 0, SliderWidth, 0, ScrollBarMaximum.X));
            }
        }

        /// <summary>
        /// Set property when offset change
        /// </summary>
        private void OnOffsetChanged(AvaloniaPropertyChangedEventArgs a)
        {
            SetIsEnabledStartButtonEndButton();
        }

        private void SetIsEnabledStartButtonEndButton()
        {
            // The comparisons are exact: start is disabled only at X 0, and end only when X equals
            // ScrollBarMaximum.X, so a fractional offset just short of the maximum leaves end
            // enabled.
            IsEnabledStartButton = !(Offset.X == 0);
            IsEnabledEndButton = !(Offset.X == ScrollBarMaximum.X);
        }

        private void OnVectorChanged(AvaloniaPropertyChangedEventArgs a)
        {
            // A null vector carries no movement, so the offset is left unchanged.
            if (Vector is null)
            {
                return;
            }

            if (PressedControl is not null)
            {
                // The pressed control's left edge plus the drag X is mapped from 0..SliderWidth-56
                // onto the scroll range, and ConvertRange already truncates the result and clamps
                // negatives to 0.
                Offset = Offset.WithX(Math.Round(ConvertRange(PressedControl.Bounds.Left + Vector.Value.X, 0, SliderWidth - 56, 0, ScrollBarMaximum.X), 0));
            }
            else
            {
                // Without a pressed control, the vector's X is added to the current horizontal
                // offset.
                Offset += Offset.WithX(Vector.Value.X);
            }
        }

        private void OnMousePositionBackgroudRepeatButtonChanged(AvaloniaPropertyChangedEventArgs e)
        {
            if (MousePositionBackgroudRepeatButton is null)
            {
                return;
            }

            if (PressedControl is not null)
            {
                // Unlike the drag path, only the mouse X is mapped here; it is not added to the
                // pressed control's left edge.
                Offset = Offset.WithX(Math.Round(ConvertRange(MousePositionBackgroudRepeatButton.Value.X, 0, SliderWidth - 56, 0, ScrollBarMaximum.X), 0));
            }
            else
            {
                Offset += Offset.WithX(MousePositionBackgroudRepeatButton.Value.X);
            }
        }

        /// <summary>
        /// Convert scale
        /// </summary>      
        public static double ConvertRange(double value, double originalStart = 0, double originalEnd = 100, double newStart = 27, double newEnd = 99)
        {
            // This is a linear mapping in which scale is the ratio of the two range widths; with
            // the defaults, value 50 gives scale 0.72 and 27 + 36 = 63.
            double scale = (double)(newEnd - newStart) / (originalEnd - originalStart);
            // The cast truncates toward zero, so results are whole numbers; for example, 62.9
            // becomes 62.
            int mapped = (int)(newStart + ((value - originalStart) * scale));
            // Negative results are clamped to 0, so positions left of the original start never
            // yield a negative offset.
            return mapped < 0 ? 0 : mapped;
        }

    }
}
