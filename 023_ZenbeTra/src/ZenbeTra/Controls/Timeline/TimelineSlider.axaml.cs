/*
 * Extends the stock slider into a playback timeline whose value is a count of seconds added to
 * StartTime. Moving the pointer over the control maps its x position to a clock time, which is
 * shown in a floating tooltip. Presses and releases on the template's two buttons, and the start
 * and end of a thumb drag, are passed on to bindable commands with their parameters. Under the
 * track, a polygon built second by second from the current record's parts marks which seconds were
 * recorded. It is rebuilt on the UI thread from OnApplyTemplate and on a switch to archive mode,
 * but only when the record's channel, start or end differ from the last one drawn.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using System.Windows.Input;
using Avalonia.Threading;
using System;
using System.Linq;
using System.Collections.Generic;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Shapes;
using System.Runtime.CompilerServices;

namespace ZenbeTra.Controls.Timeline;

/// <summary>
/// The ":dragging" pseudo-class follows IsThumbDragging so styles can react to a drag, and the
/// viewbox part hosts the recorded-parts polygon.
/// </summary>
[PseudoClasses(Dragging)]
[TemplatePart(PartViewbox, typeof(Viewbox))]
public class TimelineSlider : Slider
{
    #region fields

    private const string Dragging = ":dragging";
    private const string Pressed = ":pressed";

    private const string PartDecreaseButton = "PART_DecreaseButton";
    private const string PartIncreaseButton = "PART_IncreaseButton";
    private const string PartThumb = "thumb";
    private const string PartViewbox = "PART_Viewbox";
    private const string PartTooltip = "Part_Tooltip";
    private const string PartTooltipText = "Part_TooltipText";
    /// <summary>
    /// Baseline y used for seconds that were not recorded; the polygon's outline starts and closes
    /// two units above it, at y = -2.
    /// </summary>
    private const int VerticalPosition = 0;

    public static readonly StyledProperty<bool> IsVisibleViewboxProperty =
        AvaloniaProperty.Register<TimelineSlider, bool>(nameof(IsVisibleViewbox), defaultBindingMode: BindingMode.TwoWay, defaultValue: true);
    public static readonly StyledProperty<VideoGridItem> VideoGridItemProperty =
AvaloniaProperty.Register<TimelineSlider, VideoGridItem>("OverlayItem", defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<ComponentStatus> ComponentStatusProperty =
            AvaloniaProperty.Register<TimelineSlider, ComponentStatus>(nameof(ComponentStatus), defaultValue: ComponentStatus.ViewMode, defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<ICommand> IncreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(IncreaseButtonReleasedCommand));

    public static readonly StyledProperty<ICommand> IncreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(IncreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand> DecreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(DecreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand> DecreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(DecreaseButtonReleasedCommand));

    public static readonly StyledProperty<object> IncreaseButtonReleasedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(IncreaseButtonReleasedCommandParameter));

    public static readonly StyledProperty<object> IncreaseButtonPressedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(IncreaseButtonPressedCommandParameter));

    public static readonly StyledProperty<object> DecreaseButtonPressedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(DecreaseButtonPressedCommandParameter));

    public static readonly StyledProperty<object> DecreaseButtonReleasedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(DecreaseButtonReleasedCommandParameter));

    public static readonly StyledProperty<object> ThumbDragCompletedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(ThumbDragCompletedCommandParameter));

    public static readonly StyledProperty<object> ThumbDragStartedCommandParameterProperty =
        AvaloniaProperty.Register<TimelineSlider, object>(nameof(ThumbDragStartedCommandParameter));

    public static readonly StyledProperty<ICommand> ThumbDragCompletedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(ThumbDragCompletedCommand));

    public static readonly StyledProperty<ICommand> ThumbDragStartedCommandProperty =
        AvaloniaProperty.Register<TimelineSlider, ICommand>(nameof(ThumbDragStartedCommand));

    public static readonly StyledProperty<bool> IsThumbDraggingProperty =
        AvaloniaProperty.Register<TimelineSlider, bool>(nameof(IsThumbDragging));

    public ICommand DecreaseButtonPressedCommand
    {
        get => GetValue(DecreaseButtonPressedCommandProperty);
        set => SetValue(DecreaseButtonPressedCommandProperty, value);
    }

    public ICommand DecreaseButtonReleasedCommand
    {
        get => GetValue(DecreaseButtonReleasedCommandProperty);
        set => SetValue(DecreaseButtonReleasedCommandProperty, value);
    }

    public ICommand IncreaseButtonPressedCommand
    {
        get => GetValue(IncreaseButtonPressedCommandProperty);
        set => SetValue(IncreaseButtonPressedCommandProperty, value);
    }

    public ICommand IncreaseButtonReleasedCommand
    {
        get => GetValue(IncreaseButtonReleasedCommandProperty);
        set => SetValue(IncreaseButtonReleasedCommandProperty, value);
    }

    public ICommand ThumbDragCompletedCommand
    {
        get => GetValue(ThumbDragCompletedCommandProperty);
        set => SetValue(ThumbDragCompletedCommandProperty, value);
    }

    public ICommand ThumbDragStartedCommand
    {
        get => GetValue(ThumbDragStartedCommandProperty);
        set => SetValue(ThumbDragStartedCommandProperty, value);
    }

    /// <summary>
    /// Subscriptions returned by AddDisposableHandler; OnApplyTemplate disposes them before
    /// attaching to the parts of a newly applied template, so handlers on an old template's parts
    /// are released.
    /// </summary>
    private IDisposable? _thumbPressedDispose;
    private IDisposable? _thumbReleasedDispose;

    private Button? _decreaseButton;
    private Button? _increaseButton;
    private Thumb? _thumb;

    /// <summary>
    /// The y used for seconds covered by a recorded part, compared with VerticalPosition for all
    /// other seconds.
    /// </summary>
    private const int PolygonY = 4;

    private VideoGridItem _videoGridItem;

    private ComponentStatus _componentStatus;

    /// <summary>
    /// Set by GetMinutesFromParts before it dispatches a build and cleared by
    /// DrawRecordedPartsPolygon, so calls that arrive in between return at once.
    /// </summary>
    private bool _isBusy;
    /// <summary>
    /// Channel, start and end of the last record drawn; GetMinutesFromParts skips a rebuild when
    /// all three still match the current record.
    /// </summary>
    private DateTime _lastStartTime;
    private DateTime _lastEndTime;

    private Channel _lastChannel;

    /// <summary>
    /// Template part that receives each newly built polygon as its child.
    /// </summary>
    private Viewbox? _viewbox;
    private Polygon? _polygon;
    private TranslateTransform? _transform;

    private IDisposable? _decreaseButtonPressedDispose;
    private IDisposable? _decreaseButtonReleasedDispose;
    private IDisposable? _increaseButtonPressedDispose;
    private IDisposable? _increaseButtonReleasedDispose;

    /// <summary>
    /// Tooltip border and its text: OnApplyTemplate hides the border, OnPointerMoved fills in the
    /// time and shows it, and OnPointerExited hides it again.
    /// </summary>
    private Border? _tooltip;
    private TextBlock? _tooltipText;

    /// <summary>
    /// Brush used for the polygon's stroke and fill in archive mode; other modes swap in
    /// transparent brushes instead.
    /// </summary>
    private readonly SolidColorBrush _poligonColor = new()
    {
        Color = new Color(255, 93, 120, 99)
    };

    /// <summary>
    /// Registers one class-wide handler so each instance reacts to changes of its own
    /// ComponentStatus.
    /// </summary>
    static TimelineSlider()
    {
        ComponentStatusProperty.Changed.AddClassHandler<TimelineSlider>((x, e) => x.ComponentStatusPropertyChanged(e));
    }
    /// <summary>
    /// In archive mode, asks for a polygon rebuild and paints the current polygon; in any other
    /// mode the current polygon turns transparent but is kept. The rebuild is queued on the
    /// dispatcher, so the colour set here applies to the polygon that exists now, while a new
    /// polygon gets the same brush from DrawRecordedPartsPolygon.
    /// </summary>
    private void ComponentStatusPropertyChanged(object e)
    {
        if (e is AvaloniaPropertyChangedEventArgs<ComponentStatus> args)
        {
            if (args.NewValue.Value == ComponentStatus.ArchiveMode)
            {
                GetMinutesFromParts();
                if (_polygon != null)
                {
                    _polygon.Stroke = _poligonColor;
                    _polygon.Fill = _poligonColor;
                }
            }
            else
            {
                if (_polygon != null)
                {
                    _polygon.Stroke = Brushes.Transparent;
                    _polygon.Fill = Brushes.Transparent;
                }
            }
        }
    }
    #endregion fields
    private void ValuePropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (_tooltipText == null)
            return;
        var tooltipTime = StartTime.AddSeconds(this.Value);
        _tooltipText.Text = tooltipTime.ToString("HH:mm:ss");
    }
    protected override Type StyleKeyOverride => typeof(TimelineSlider);

    /// <summary>
    /// Sets IsThumbDragging and the pseudo-class only when a drag is not already flagged, then runs
    /// the bound command, if any, before the base slider handles the drag.
    /// </summary>
    protected override void OnThumbDragStarted(VectorEventArgs e)
    {
        if (!IsThumbDragging)
        {
            IsThumbDragging = true;
            SetPseudoClasses();
        }
        ThumbDragStartedCommand?.Execute(ThumbDragStartedCommandParameter);
        base.OnThumbDragStarted(e);
    }

    /// <summary>
    /// Mirrors OnThumbDragStarted: clears the flag and pseudo-class, then runs the completion
    /// command before the base handling.
    /// </summary>
    protected override void OnThumbDragCompleted(VectorEventArgs e)
    {
        if (IsThumbDragging)
        {
            IsThumbDragging = false;
            SetPseudoClasses();
        }
        ThumbDragCompletedCommand?.Execute(ThumbDragCompletedCommandParameter);
        base.OnThumbDragCompleted(e);
    }

    /// <summary>
    /// Runs each time a template is applied, so it drops the old part subscriptions, looks up the
    /// new parts by name and wires them again.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        _thumbPressedDispose?.Dispose();
        _thumbReleasedDispose?.Dispose();
        _decreaseButtonPressedDispose?.Dispose();
        _increaseButtonPressedDispose?.Dispose();
        _decreaseButtonReleasedDispose?.Dispose();
        _increaseButtonReleasedDispose?.Dispose();

        // A part missing from the template leaves its field null, and the null checks below then
        // skip that part's wiring.
        _viewbox = e.NameScope.Find<Viewbox>(PartViewbox);
        _decreaseButton = e.NameScope.Find<Button>(PartDecreaseButton);
        _increaseButton = e.NameScope.Find<Button>(PartIncreaseButton);
        _thumb = e.NameScope.Find<Thumb>(PartThumb);

        _tooltip = e.NameScope.Find<Border>(PartTooltip);
        _tooltipText = e.NameScope.Find<TextBlock>(PartTooltipText);


        // Handlers attach with tunnel routing, so they run as the event travels down to the thumb
        // or button, before the element's own bubbling handling of the press.
        if (_thumb != null)
        {
            _thumbPressedDispose = _thumb.AddDisposableHandler(InputElement.PointerPressedEvent, ThumbPressed, RoutingStrategies.Tunnel);
            _thumbReleasedDispose = _thumb.AddDisposableHandler(InputElement.PointerReleasedEvent, ThumbReleased, RoutingStrategies.Tunnel);
        }

        if (_decreaseButton != null)
        {
            _decreaseButtonPressedDispose = _decreaseButton.AddDisposableHandler(InputElement.PointerPressedEvent, DecreaseButtonPressed, RoutingStrategies.Tunnel);
            _decreaseButtonReleasedDispose = _decreaseButton.AddDisposableHandler(InputElement.PointerReleasedEvent, DecreaseButtonReleased, RoutingStrategies.Tunnel);
        }

        if (_increaseButton != null)
        {
            _increaseButtonPressedDispose = _increaseButton.AddDisposableHandler(InputElement.PointerPressedEvent, IncreaseButtonPressed, RoutingStrategies.Tunnel);
            _increaseButtonReleasedDispose = _increaseButton.AddDisposableHandler(InputElement.PointerReleasedEvent, IncreaseButtonReleased, RoutingStrategies.Tunnel);
        }

        // The viewbox has just become available, so the polygon can be built now if a record is
        // already bound; the tooltip stays hidden until the pointer moves over the control.
        GetMinutesFromParts();
        if (_tooltip != null)
            _tooltip.Opacity = 0;
    }

    /// <summary>
    /// Hides the tooltip when the pointer leaves; its text is left as it was.
    /// </summary>
    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        if (_tooltipText == null || _tooltip == null)
            return;
        _tooltip.Opacity = 0;
    }

    /// <summary>
    /// Converts the pointer's x position into slider units and then into a clock time.
    /// </summary>
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_tooltipText == null || _tooltip == null)
            return;
        var position = e.GetPosition(this);
        // Example: with Bounds.Width 200, Minimum 0 and Maximum 3600, a pointer at x = 50 gives
        // ratio 0.25 and x = 900 seconds, so the tooltip shows StartTime plus 15 minutes.
        var ratio = position.X / Bounds.Width;
        var x = Minimum + (ratio * (Maximum - Minimum));
        var tooltipTime = StartTime.AddSeconds(x);
        _tooltipText.Text = tooltipTime.ToString("HH:mm:ss");
        // Centres the tooltip on the pointer, then moves it 28 units toward the middle of the
        // range: left when the time is in the upper half of the range, right when it is in the
        // lower half.
        var twidth = _tooltip.Bounds.Width;
        var xPosition = position.X - (twidth / 2);
        if (x >= (Maximum + Minimum) / 2)
            xPosition = xPosition - 28;
        else
            xPosition = xPosition + 28;
        _tooltip.RenderTransform = new TranslateTransform(xPosition, 0);

        _tooltip.Opacity = 1;
    }

    #region Properties
    /// <summary>
    /// Clock time for a slider value of zero; the tooltip adds the value under the pointer to it as
    /// seconds.
    /// </summary>
    public DateTime StartTime
    {
        get => GetValue(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public bool IsVisibleViewbox
    {
        get => GetValue(IsVisibleViewboxProperty);
        set => SetValue(IsVisibleViewboxProperty, value);
    }

    public ComponentStatus ComponentStatus
    {
        get => GetValue(ComponentStatusProperty);
        set => SetValue(ComponentStatusProperty, value);
    }

    public VideoGridItem VideoGridItem
    {
        get => GetValue(VideoGridItemProperty);
        set => SetValue(VideoGridItemProperty, value);
    }

    public bool IsThumbDragging
    {
        get => GetValue(IsThumbDraggingProperty);
        set => SetValue(IsThumbDraggingProperty, value);
    }

    public object ThumbDragCompletedCommandParameter
    {
        get => GetValue(ThumbDragCompletedCommandParameterProperty);
        set => SetValue(ThumbDragCompletedCommandParameterProperty, value);
    }

    public object ThumbDragStartedCommandParameter
    {
        get => GetValue(ThumbDragStartedCommandParameterProperty);
        set => SetValue(ThumbDragStartedCommandParameterProperty, value);
    }

    public object IncreaseButtonReleasedCommandParameter
    {
        get => GetValue(IncreaseButtonReleasedCommandParameterProperty);
        set => SetValue(IncreaseButtonReleasedCommandParameterProperty, value);
    }

    public object IncreaseButtonPressedCommandParameter
    {
        get => GetValue(IncreaseButtonPressedCommandParameterProperty);
        set => SetValue(IncreaseButtonPressedCommandParameterProperty, value);
    }

    public object DecreaseButtonPressedCommandParameter
    {
        get => GetValue(DecreaseButtonPressedCommandParameterProperty);
        set => SetValue(DecreaseButtonPressedCommandParameterProperty, value);
    }

    public object DecreaseButtonReleasedCommandParameter
    {
        get => GetValue(DecreaseButtonReleasedCommandParameterProperty);
        set => SetValue(DecreaseButtonReleasedCommandParameterProperty, value);
    }

    public static readonly StyledProperty<DateTime> StartTimeProperty =
        AvaloniaProperty.Register<TimelineSlider, DateTime>(nameof(StartTime));
    #endregion

    #region Methods

    /// <summary>
    /// The four button handlers share one shape: run the bound command with its parameter, then
    /// call ShowTime(false), which leaves the tooltip's opacity unchanged.
    /// </summary>
    private void DecreaseButtonPressed(object? sender, PointerPressedEventArgs e)
    {
        DecreaseButtonPressedCommand?.Execute(DecreaseButtonPressedCommandParameter);
        ShowTime(false);
    }

    private void DecreaseButtonReleased(object? sender, PointerReleasedEventArgs e)
    {
        DecreaseButtonReleasedCommand?.Execute(DecreaseButtonReleasedCommandParameter);
        ShowTime(false);
    }

    private void IncreaseButtonPressed(object? sender, PointerPressedEventArgs e)
    {
        IncreaseButtonPressedCommand?.Execute(IncreaseButtonPressedCommandParameter);
        ShowTime(false);
    }

    private void IncreaseButtonReleased(object? sender, PointerReleasedEventArgs e)
    {
        IncreaseButtonReleasedCommand?.Execute(IncreaseButtonReleasedCommandParameter);
        ShowTime(false);
    }

    /// <summary>
    /// Sets the tooltip's opacity to 0 only when isShow is true and the tooltip part exists; with
    /// false it does nothing.
    /// </summary>
    private void ShowTime(bool isShow = true)
    {
        if (isShow && _tooltip != null)
        {
            _tooltip.Opacity = 0;
        }
    }
    /// <summary>
    /// Pressing the thumb calls ShowTime(true), which hides the tooltip; releasing it calls
    /// ShowTime(false), which leaves the tooltip as it is.
    /// </summary>
    private void ThumbPressed(object? sender, PointerPressedEventArgs e)
    {
        ShowTime(true);
    }
    private void ThumbReleased(object? sender, PointerReleasedEventArgs e)
    {
        ShowTime(false);
    }

    private void SetPseudoClasses() => PseudoClasses.Set(Dragging, IsThumbDragging);
    /// <summary>
    /// Builds the recorded-parts outline as a strip one unit wide for each second of the current
    /// record, then places it in the viewbox. Callers must first check that VideoGridItem, its
    /// CurrentRecord and _viewbox are set; GetMinutesFromParts does so and runs this on the UI
    /// thread.
    /// </summary>
    private void DrawRecordedPartsPolygon()
    {
        // Stores the record's channel and bounds before drawing, so later calls with the same
        // record are skipped.
        var startTime = _lastStartTime = VideoGridItem.CurrentRecord.StartTime;
        var endTime = _lastEndTime = VideoGridItem.CurrentRecord.EndTime;
        _lastChannel = VideoGridItem.CurrentRecord.Channel;
        var diff = endTime - startTime;
        var allVisitedDates = new List<DateTime>();
        // The outline begins at the left edge on the y = -2 line and ends on it, so the shape
        // closes across the top.
        _polygon = new()
        {
            Stroke = _poligonColor,
            Fill = _poligonColor,
            Points = new List<Point>() { new Point(0, VerticalPosition - 2) }
        };
        double pos = 0.0;
        // Holds one entry per whole second from the start, excluding the end: a record from
        // 10:00:00 to 10:00:03 gives 10:00:00, 10:00:01 and 10:00:02, so the polygon is three
        // units wide.
        var scale = Enumerable.Range(0, (int)diff.TotalSeconds).Select(offset => startTime.AddSeconds(offset)).ToList();
        // With no parts, a record of at most 30 minutes counts every second as recorded and gives
        // a full strip; a longer record with no parts matches nothing and stays flat on the
        // baseline.
        if (VideoGridItem.CurrentRecord.Parts.Length == 0 && (diff.TotalHours <= 0.5))
        {
            foreach (var item in Enumerable.Range(0, 1 + (int)endTime.Subtract(startTime).TotalSeconds).Select(offset => startTime.AddSeconds(offset)).ToArray())
            {
                allVisitedDates.Add(item);
            }
        }
        else if (VideoGridItem.CurrentRecord.Parts.Any())
        {
            // Each part contributes every second from its start to its end inclusive; overlapping
            // parts add duplicates, which do not change the result, and seconds outside the record
            // fall outside the scale and are ignored.
            foreach (var part in VideoGridItem.CurrentRecord.Parts)
            {
                foreach (var date in Enumerable.Range(0, 1 + (int)part.EndTime.Subtract(part.StartTime).TotalSeconds).Select(offset => part.StartTime.AddSeconds(offset)).ToArray())
                {
                    allVisitedDates.Add(date);
                }
            }
        }
        // Each scale second is matched by exact DateTime equality, so a part whose times are
        // offset by a fraction of a second from the record start matches none of them.
        for (int i = 0; i < scale.Count; i++)
        {
            if (allVisitedDates.Contains(scale[i]))
            {
                // Tracing the 10:00:00 to 10:00:03 record with one part from 10:00:01 to 10:00:02:
                // the points go (0,0), (1,0), then (1,4), (2,4), (2,4), (3,4).
                _polygon.Points.Add(new Point(pos, PolygonY));
                _polygon.Points.Add(new Point(pos += 1, PolygonY));
            }
            else
            {
                _polygon.Points.Add(new Point(pos, VerticalPosition));
                _polygon.Points.Add(new Point(pos += 1, VerticalPosition));
            }
        }
        allVisitedDates.Clear();
        allVisitedDates = null;
        scale.Clear();
        scale = null;
        // Cleared here so the next GetMinutesFromParts call can build again.
        _isBusy = false;
        // Returns to the y = -2 line at the right end and back to the left edge, closing the
        // shape; the example ends with (3,-2) and (0,-2).
        _polygon.Points.Add(new Point(pos, VerticalPosition - 2));
        _polygon.Points.Add(new Point(0, VerticalPosition - 2));

        // Replacing the child removes the previous polygon from the viewbox; _polygon now refers
        // to the new one, which later status changes recolour.
        _viewbox.Child = _polygon;
    }
    /// <summary>
    /// Entry point for rebuilding the polygon; it is async void, so callers continue at once
    /// without waiting for the drawing.
    /// </summary>
    private async void GetMinutesFromParts()
    {
        if (_isBusy)
            return;
        // Any missing link from the viewbox to the record's channel and parts cancels the build
        // without setting the busy flag, so a later call can try again.
        if (_viewbox is null || VideoGridItem is null || VideoGridItem.CurrentRecord is null || VideoGridItem.CurrentRecord.Parts is null || VideoGridItem.CurrentRecord.Channel is null)
            return;
        // Skips the rebuild when channel, start and end all equal those drawn last, compared with
        // ==.
        if (_lastChannel == VideoGridItem.CurrentRecord.Channel && _lastStartTime == VideoGridItem.CurrentRecord.StartTime && _lastEndTime == VideoGridItem.CurrentRecord.EndTime)
            return;
        _isBusy = true;
        // The drawing runs through the UI thread's dispatcher, the thread that owns the viewbox
        // and the polygon.
        await Dispatcher.UIThread.InvokeAsync(DrawRecordedPartsPolygon);
    }
    #endregion
}
