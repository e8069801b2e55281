/*
 * Drives a playback-position slider from a recording component, looked up by the SDK port of
 * FileInformation. It mirrors that record's CurrentPosition into Value and into a HH:mm:ss label,
 * and draws a polygon that marks the recorded span against MaximumDuration. OnApplyTemplate finds
 * the template parts, rewires pointer handlers on the two buttons and the track, and follows the
 * thumb's bounds to move a border and write CurrentTrackPosition back to the record. Button
 * presses and releases and thumb drags forward to bindable commands and set IsSelected. The
 * viewbox child is assigned in both the FileInformation change and OnApplyTemplate, so the polygon
 * is attached whichever of the two runs second.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Utilities;
using ReactiveUI;
using ZenbeTra.Core;
using ZenbeTra.Models;
using ZenbeTra.Services.Component;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;

using Avalonia.Threading;

using System.Reactive.Disposables;

using System.Runtime.InteropServices;


namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerSliderControl : Slider

{
    #region private fields

    /// <summary>
    /// The template must use these exact element names. Find returns null for a missing part, and
    /// every feature that depends on that part is then skipped.
    /// </summary>
    private const string _PART_DecreaseButton = "PART_DecreaseButton";
    private const string _PART_IncreaseButton = "PART_IncreaseButton";
    private const string PART_Viewbox = "PART_Viewbox";
    private const string Part_TextBlock = "Part_TextBlock";
    private const string PART_Track = "PART_Track";
    private const string PART_Thumb = "thumb";

    /// <summary>
    /// Resolved once in the constructor and used on every position update to map an SDK port to its
    /// component.
    /// </summary>
    private readonly IComponentService _componentService;
    /// <summary>
    /// Subscription to the current record's CurrentPosition. It is replaced on each FileInformation
    /// change.
    /// </summary>
    private IDisposable? _currentPositionDispose;
    private Button? _decreaseButton;
    private Button? _increaseButton;
    private Viewbox? _viewbox;
    private TextBlock? _textBlock;
    private Track? _track;
    private Thumb? _thumb;
    private Border? _border;
    /// <summary>
    /// These four registrations, together with the track and thumb ones, are disposed and recreated
    /// each time the template is applied.
    /// </summary>
    private IDisposable? _decreaseButtonReleasedDispose;
    private IDisposable? _decreaseButtonPressedDispose;
    private IDisposable? _increaseButtonReleasedDispose;
    private IDisposable? _increaseButtonPressedDispose;
    /// <summary>
    /// Built when FileInformation changes and kept here so that a later OnApplyTemplate can still
    /// place it in the viewbox.
    /// </summary>
    private Polygon? _polygon;
    private IDisposable? _trackPointerMovedDispose;
    private TranslateTransform? _transform;
    private IDisposable? _thumbBoundsDispose;
    /// <summary>
    /// Platform-dependent offsets used when the border is placed to the left of the thumb: 42 and 2
    /// on Windows, 46 and 4 elsewhere.
    /// </summary>
    private int _transformX;
    private int _transformY;
    #endregion

    #region properties

    public static readonly StyledProperty<FileInformation> FileInformationProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, FileInformation>(nameof(FileInformation));

    public static readonly StyledProperty<IVideoGridItem?> VideoGridItemProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, IVideoGridItem?>(nameof(VideoGridItemProperty));

    public static readonly StyledProperty<ICommand> ThumbDragCompletedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(ThumbDragCompletedCommand));

    public static readonly StyledProperty<ICommand> ThumbDragStartedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(ThumbDragStartedCommand));

    public static readonly StyledProperty<object> ThumbDragCompletedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, object>(nameof(ThumbDragCompletedCommandParameter));

    public static readonly StyledProperty<object> ThumbDragStartedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, object>(nameof(ThumbDragStartedCommandParameter));

    public static readonly StyledProperty<ICommand> IncreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(IncreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand> DecreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(DecreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand> IncreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(IncreaseButtonReleasedCommand));

    public static readonly StyledProperty<ICommand> DecreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, ICommand>(nameof(DecreaseButtonReleasedCommand));

    public static readonly StyledProperty<object> IncreaseButtonPressedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, object>(nameof(IncreaseButtonPressedCommandParameter));

    public static readonly StyledProperty<object> DecreaseButtonPressedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, object>(nameof(DecreaseButtonPressedCommandParameter));

    public static readonly StyledProperty<bool?> IsSelectedProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, bool?>(nameof(IsSelected));

    /// <summary>
    /// No default is given, so ZoomMin starts at 0. ZoomMax defaults to 10, which gives the wheel a
    /// range of 0 to 10.
    /// </summary>
    public static readonly StyledProperty<double> ZoomMinProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, double>(nameof(ZoomMin));

    public static readonly StyledProperty<double> ZoomMaxProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, double>(nameof(ZoomMax), 10);

    public static readonly StyledProperty<double> ZoomProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, double>(nameof(Zoom));

    public static readonly StyledProperty<double> MaximumDurationProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, double>(nameof(MaximumDuration));

    public static readonly StyledProperty<DateTime> CurrentTimeProperty =
        AvaloniaProperty.Register<MediaPlayerSliderControl, DateTime>(nameof(CurrentTime));


    public DateTime CurrentTime
    {
        get => GetValue(CurrentTimeProperty);
        set => SetValue(CurrentTimeProperty, value);
    }

    public double Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    public double MaximumDuration
    {
        get => GetValue(MaximumDurationProperty);
        set => SetValue(MaximumDurationProperty, value);
    }


    public double ZoomMin
    {
        get => GetValue(ZoomMinProperty);
        set => SetValue(ZoomMinProperty, value);
    }
    public double ZoomMax
    {
        get => GetValue(ZoomMaxProperty);
        set => SetValue(ZoomMaxProperty, value);
    }


    public bool? IsSelected
    {
        get => GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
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


    public ICommand IncreaseButtonReleasedCommand
    {
        get => GetValue(IncreaseButtonReleasedCommandProperty);
        set => SetValue(IncreaseButtonReleasedCommandProperty, value);
    }

    public ICommand DecreaseButtonReleasedCommand
    {
        get => GetValue(DecreaseButtonReleasedCommandProperty);
        set => SetValue(DecreaseButtonReleasedCommandProperty, value);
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

    public ICommand IncreaseButtonPressedCommand
    {
        get => GetValue(IncreaseButtonPressedCommandProperty);
        set => SetValue(IncreaseButtonPressedCommandProperty, value);
    }

    public ICommand DecreaseButtonPressedCommand
    {
        get => GetValue(DecreaseButtonPressedCommandProperty);
        set => SetValue(DecreaseButtonPressedCommandProperty, value);
    }

    public IVideoGridItem? VideoGridItem
    {
        get => GetValue(VideoGridItemProperty);
        set => SetValue(VideoGridItemProperty, value);
    }

    public FileInformation FileInformation
    {
        get => GetValue(FileInformationProperty);
        set => SetValue(FileInformationProperty, value);
    }



    #endregion

    #region private methods

    static MediaPlayerSliderControl()
    {
        // Routes every FileInformation change, on any instance, to that instance's handler.
        FileInformationProperty.Changed.AddClassHandler<MediaPlayerSliderControl>((x, e) => x.FileInformationPropertyChanged(e));
    }

    public MediaPlayerSliderControl()
    {
        _componentService = DependencyManager.GetService<IComponentService>();
        // A step of one unit matches Value, which is always set to whole seconds from the record.
        TickFrequency = 1;
    }

    private void FileInformationPropertyChanged(AvaloniaPropertyChangedEventArgs a)
    {
        // Disposed before the null checks so that an old record stops driving Value even when the
        // new FileInformation has no usable component.
        _currentPositionDispose?.Dispose();

        if (FileInformation == null)
            return;

        var component = _componentService.GetComponentForPort(FileInformation.SDKPort);

        // Without a component or a current record, Maximum, the polygon and the selection are left
        // as they were.
        if (component?.CurrentRecord is null)
            return;


        IsSelected = true;
        VideoGridItem = component;

        // The slider range is the record length in seconds. For example, 10:00:00 to 10:05:00
        // gives a Maximum of 300.
        Maximum = (component.CurrentRecord.EndTime - component.CurrentRecord.StartTime).TotalSeconds;
        // ReactiveUI's WhenAnyValue emits the current value on subscribe and then on every change,
        // so Value is set at once.
        _currentPositionDispose = component.CurrentRecord
            .WhenAnyValue(c => c.CurrentPosition)
            .Subscribe(c =>
            {
                // Rounded to whole seconds, so 12.6 becomes 13 and 12.4 becomes 12.
                Value = Math.Round(c);

                if (FileInformation == null)
                    return;

                // The component is looked up again on each emission, so the label is only updated
                // while FileInformation still maps to a component that has a record.
                var component = _componentService.GetComponentForPort(FileInformation.SDKPort);

                if (component?.CurrentRecord is null)
                    return;

                if (_textBlock != null)
                {
                    // Seconds are shown as a time of day counted from DateTime.MinValue. For
                    // example, 3725 shows as 01:02:05. Values of a day or more wrap, so 86400
                    // shows as 00:00:00.
                    _textBlock.Text = $"{DateTime.MinValue.AddSeconds(Math.Round(Value)):HH:mm:ss}";
                }
            });

        var _ = MaximumDuration;
        var __ = Maximum;

        // The shape starts on the baseline at y -2. Points at y 14 form the filled area.
        _polygon = new Polygon
        {
            Points = new List<Avalonia.Point>
            {
                new(0, -2)
            }
        };

        // One point per whole second of MaximumDuration. Seconds inside the record length rise to
        // 14 and later seconds stay on the baseline. For example, MaximumDuration 5 and Maximum 3
        // give (0,-2),(0,14),(1,14),(2,14),(3,-2),(4,-2), which is a block over the first three
        // seconds.
        for (int i = 0; i < MaximumDuration; i++)
        {
            if (i < Maximum)
                _polygon.Points.Add(new Avalonia.Point(i, 14));
            else
                _polygon.Points.Add(new Avalonia.Point(i, -2));
        }

        // The last two points close the outline back along the baseline to the origin.
        _polygon.Points.Add(new Avalonia.Point(MaximumDuration - 1, -2));
        _polygon.Points.Add(new Avalonia.Point(0, -2));

        // Set only when the template is already applied. Otherwise OnApplyTemplate attaches the
        // polygon.
        if (_viewbox != null)
        {
            _viewbox.Child = _polygon;
        }
    }

    /// <summary>
    /// Press handlers pass only VideoGridItem. Release handlers pass an array with Value at index 0
    /// and VideoGridItem at index 1.
    /// </summary>
    private void OnDecreaseButtonPressed(object sender, PointerPressedEventArgs e)
    {
        DecreaseButtonPressedCommand?.Execute(VideoGridItem);
        IsSelected = true;
    }

    private void OnIncreaseButtonReleased(object sender, PointerReleasedEventArgs e)
    {
        IncreaseButtonReleasedCommand?.Execute(new object[] { Value, VideoGridItem });
        IsSelected = true;
    }

    private void OnDecreaseButtonReleased(object sender, PointerReleasedEventArgs e)
    {
        DecreaseButtonReleasedCommand?.Execute(new object[] { Value, VideoGridItem });
        IsSelected = true;
    }

    private void OnIncreaseButtonPressed(object sender, PointerPressedEventArgs e)
    {
        IncreaseButtonPressedCommand?.Execute(VideoGridItem);
        IsSelected = true;
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Old subscriptions are dropped before the parts are looked up again, so re-templating
        // neither leaves handlers on discarded parts nor registers them twice.
        _decreaseButtonReleasedDispose?.Dispose();
        _increaseButtonReleasedDispose?.Dispose();
        _decreaseButtonPressedDispose?.Dispose();
        _increaseButtonPressedDispose?.Dispose();
        _trackPointerMovedDispose?.Dispose();
        _thumbBoundsDispose?.Dispose();

        _decreaseButton = e.NameScope.Find<Button>(_PART_DecreaseButton);
        _increaseButton = e.NameScope.Find<Button>(_PART_IncreaseButton);
        _viewbox = e.NameScope.Find<Viewbox>(PART_Viewbox);
        _textBlock = e.NameScope.Find<TextBlock>(Part_TextBlock);
        if (_textBlock != null)
        {
            // Only macOS gets a 3-unit left margin on the label.
            _textBlock.Margin = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) 
                ? new Thickness(3, 0, 0, 0) 
                : new Thickness(0, 0);
        }
        _track = e.NameScope.Find<Track>(PART_Track);
        _thumb = e.NameScope.Find<Thumb>(PART_Thumb);
        _border = e.NameScope.Find<Border>("border");
        _transformX = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 42 : 46;
        _transformY = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 2 : 4;

        if (_thumb != null)
        {

            var isMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
            // Each change in the thumb's bounds moves the border and updates the record's track
            // position.
            _thumbBoundsDispose = _thumb.WhenAnyValue(x => x.Bounds)
                .Subscribe(x =>
                {
                    if (_border == null)
                    {
                        return;
                    }
                    // While Value is below half of Maximum, the border sits to the right of the
                    // thumb, at +13 on macOS or +16 elsewhere. Otherwise it sits _transformX to
                    // the left. For example, on Windows with Maximum 300 and thumb X 50, Value 100
                    // gives X 66 and Value 200 gives X 8.
                    _transform = new TranslateTransform(Maximum * 0.5 > Value
                        ? x.X + (isMac ? 13 : 16) : x.X - _transformX, x.Y + _transformY);

                    _border.RenderTransform = _transform;

                    if (FileInformation == null)
                        return;

                    var component = _componentService.GetComponentForPort(FileInformation.SDKPort);

                    if (component?.CurrentRecord is null)
                        return;

                    // The track position is the thumb X minus 3% of the control width. For
                    // example, width 800 and thumb X 250 give 226.
                    component.CurrentRecord.CurrentTrackPosition = x.X - Bounds.Width * 0.03;
                });
        }

        if (_viewbox != null)
        {
            // Attaches a polygon that was built before this template existed.
            _viewbox.Child = _polygon;
        }

        if (_track != null)
        {
            // Registered without handledEventsToo, so this handler does not run for pointer moves
            // the track marks as handled.
            _trackPointerMovedDispose = _track.AddDisposableHandler(PointerMovedEvent, OnTrackPointerMoved);
        }

        if (_decreaseButton != null)
        {
            // handledEventsToo is true, so these handlers still fire when the button has already
            // marked the pointer event handled.
            _decreaseButtonReleasedDispose = _decreaseButton.AddDisposableHandler(PointerReleasedEvent, OnDecreaseButtonReleased, RoutingStrategies.Bubble, true);
            _decreaseButtonPressedDispose = _decreaseButton.AddDisposableHandler(PointerPressedEvent, OnDecreaseButtonPressed, RoutingStrategies.Bubble, true);
        }

        if (_increaseButton != null)
        {
            _increaseButtonReleasedDispose = _increaseButton.AddDisposableHandler(PointerReleasedEvent, OnIncreaseButtonReleased, RoutingStrategies.Bubble, true);
            _increaseButtonPressedDispose = _increaseButton.AddDisposableHandler(PointerPressedEvent, OnIncreaseButtonPressed, RoutingStrategies.Bubble, true);
        }
    }

    private void OnTrackPointerMoved(object? sender, PointerEventArgs e)
    {
        // The preview only follows drags made with the left button held. It updates the label, not
        // Value.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            GetValueByPosition(e.GetCurrentPoint(_track));
        }
    }

    /// <summary>
    /// Styles must target MediaPlayerSliderControl. Slider styles are not picked up by the style
    /// key.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(MediaPlayerSliderControl);

    protected override void OnThumbDragStarted(VectorEventArgs e)
    {
        base.OnThumbDragStarted(e);
        // The drag-start command receives only VideoGridItem.
        ThumbDragStartedCommand?.Execute(VideoGridItem);
        IsSelected = true;
    }

    protected override void OnThumbDragCompleted(VectorEventArgs e)
    {
        base.OnThumbDragCompleted(e);
        // The drag-complete command receives the final Value at index 0 and VideoGridItem at index
        // 1.
        ThumbDragCompletedCommand?.Execute(new object[] { Value, VideoGridItem });
        IsSelected = true;
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        // A press anywhere on the slider selects it, after the base Slider handling has run.
        IsSelected = true;
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        // Zoom is first reloaded from the shared timeline service, so the step applies to the
        // service's current value and not to this control's last value.
        Zoom = MediaPlayerTimelineControlService.Instance.GetZoom();
        base.OnPointerWheelChanged(e);
        // A positive wheel delta raises Zoom by 1 and any other delta lowers it by 1. At the limit
        // nothing changes. For example, Zoom 10 with ZoomMax 10 stays 10.
        if (e.Delta.Y > 0)
        {
            if (Zoom >= ZoomMax)
            {
                return;
            }

            Zoom += 1;
        }
        else
        {
            if (Zoom <= ZoomMin)
            {
                return;
            }

            Zoom -= 1;
        }
    }

    /// <summary>
    /// Converts a pointer position on the track into a slider value for the hover label only,
    /// without assigning Value.
    /// </summary>
    void GetValueByPosition(PointerPoint posOnTrack)
    {
        if (_track == null)
        {
            return;
        }
        // Fixed to 1, so only the width and X branches are taken.
        const int isHorizontal = 1;
        var thumbSize = (isHorizontal == 1 ? _track.Thumb?.Bounds.Width ?? 0 : _track.Thumb?.Bounds.Height ?? 0) + Double.Epsilon;
        var trackRange = (isHorizontal == 1 ? _track!.Bounds.Width : _track!.Bounds.Height) - thumbSize;
        // The usable range is the track width minus the thumb, and the thumb's centre is aligned
        // to the pointer. For example, a 420-wide track with a 20-wide thumb and the pointer at X
        // 210 gives (210 - 10) / 400 = 0.5.
        var valueToSlideRatio = MathUtilities.Clamp(((isHorizontal == 1 ? posOnTrack.Position.X : posOnTrack.Position.Y) - thumbSize * 0.5) / trackRange, 0, 1);

        // When IsDirectionReversed is true the ratio is mirrored, so 0.2 becomes 0.8.
        var valueRatio = Math.Abs(((isHorizontal == 1 ? IsDirectionReversed : !IsDirectionReversed) ? 1 : 0) - valueToSlideRatio);
        var range = Maximum - Minimum;
        // Continuing the example, Minimum 0 and Maximum 300 give 150, and the label shows
        // 00:02:30.
        var value = ((valueRatio * range) + Minimum);
        if (_textBlock != null)
        {
            _textBlock.Text = $"{DateTime.MinValue.AddSeconds(Math.Round(value)):HH:mm:ss}";
        }
    }

    #endregion
}
