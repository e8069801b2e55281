/*
 * Extends ListBox with bindable properties (time range, slider limits, zoom, drag and button
 * commands, tick bar visibility) that its control theme can bind to, and keeps two of them linked
 * to the rest of the program. When the selected item is a FileInformation, the control looks up
 * the component for its SDKPort through the component service and mirrors that component's current
 * record's CurrentTrackPosition into its own property. Each new selection disposes the previous
 * subscription first. Every Zoom change is forwarded to the shared
 * MediaPlayerTimelineControlService instance. The component service is resolved once in the
 * constructor, so creating the control depends on DependencyManager being able to supply
 * IComponentService.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using ReactiveUI;
using ZenbeTra.Core;
using ZenbeTra.Models;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerListBoxControl : ListBox
{
    /// <summary>
    /// Subscription to the selected record's track position. It is disposed before each
    /// replacement, so only one record feeds CurrentTrackPosition at a time.
    /// </summary>
    private IDisposable? _currentTrackPositionDisposable;
    private readonly IComponentService _componentService;
    
    /// <summary>
    /// Registered under the name "FilesInformation" with MediaPlayerListBoxControl as owner, so bindings
    /// and styles refer to it by that name.
    /// </summary>
    public static readonly StyledProperty<List<FileInformation>?> FilesInformationProperty = 
        AvaloniaProperty.Register<MediaPlayerListBoxControl, List<FileInformation>?>(name: nameof(FilesInformation));
    
    /// <summary>
    /// The command properties only hold ICommand values for the template to bind; nothing in this
    /// class invokes them.
    /// </summary>
    public static readonly StyledProperty<ICommand?> ThumbDragCompletedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(ThumbDragCompletedCommand));
    public static readonly StyledProperty<ICommand?> ThumbDragStartedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(ThumbDragStartedCommand));
    public static readonly StyledProperty<ICommand?> IncreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(IncreaseButtonPressedCommand));
    public static readonly StyledProperty<ICommand?> DecreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(DecreaseButtonPressedCommand));
    public static readonly StyledProperty<ICommand?> IncreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(IncreaseButtonReleasedCommand));
    public static readonly StyledProperty<ICommand?> DecreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, ICommand?>(name: nameof(DecreaseButtonReleasedCommand));
    public static readonly StyledProperty<bool> IsVisibleTickbarProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, bool>(name: nameof(IsVisibleTickbar));
    public static readonly StyledProperty<DateTime> EndTimeProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, DateTime>(name: nameof(EndTime));
    /// <summary>
    /// StartTime defaults to DateTime.MinValue and EndTime to default(DateTime), which is the same
    /// value, so both start out equal until they are bound or set.
    /// </summary>
    public static readonly StyledProperty<DateTime> StartTimeProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, DateTime>(name: nameof(StartTime),
            defaultValue: DateTime.MinValue);
    public static readonly StyledProperty<double> MaximumProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name: nameof(Maximum),
            defaultValue: 86400);
    public static readonly StyledProperty<double> MinimumProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name: nameof(Minimum));
    /// <summary>
    /// ZoomMin, ZoomMax and Zoom default to 0, 10 and 0, the same defaults as the zoom properties
    /// of MediaPlayerBorderControl.
    /// </summary>
    public static readonly StyledProperty<double> ZoomMinProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name:nameof(ZoomMin));
    public static readonly StyledProperty<double> ZoomMaxProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name:nameof(ZoomMax),
            defaultValue: 10);
    public static readonly StyledProperty<double> ZoomProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name: nameof(Zoom));
    public static readonly StyledProperty<double> CurrentTrackPositionProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(name: nameof(CurrentTrackPosition));
    public static readonly StyledProperty<Vector> VectorProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, Vector>(name: nameof(Vector));

    /// <summary>
    /// Информация о файле
    /// </summary>
    public List<FileInformation>? FilesInformation
    {
        get => GetValue(FilesInformationProperty);
        set => SetValue(FilesInformationProperty, value);
    }
    
    /// <summary>
    /// Class handlers are registered once for the type and run for every instance, calling the
    /// instance methods below whenever SelectedItem or Zoom changes.
    /// </summary>
    static MediaPlayerListBoxControl()
    {
        SelectedItemProperty.Changed.AddClassHandler<MediaPlayerListBoxControl>((x, e) => x.OnSelectedItemChanged(e));
        ZoomProperty.Changed.AddClassHandler<MediaPlayerListBoxControl>((x, e) => x.OnZoomPropertyChanged(e));
    }
    
    /// <summary>
    /// All instances write to the same MediaPlayerTimelineControlService.Instance. The old and new
    /// values in the event args are not read; only the current Zoom is passed on.
    /// </summary>
    private void OnZoomPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        MediaPlayerTimelineControlService.Instance.SetZoom(Zoom);
    }

    public MediaPlayerListBoxControl()
    {
        _componentService = DependencyManager.GetService<IComponentService>();
    }
    
    private void OnSelectedItemChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Disposing first means the old record stops updating this control even when the new
        // selection is null or not a FileInformation. In that case CurrentTrackPosition keeps its
        // last value.
        _currentTrackPositionDisposable?.Dispose();

        if (SelectedItem is not FileInformation fileInformation) return;
        
        // A null component, or a component whose CurrentRecord is null, leaves the control with no
        // subscription.
        var component = _componentService.GetComponentForPort(fileInformation.SDKPort);
        if (component?.CurrentRecord is null) return;
        
        // WhenAnyValue emits the current value on subscribe and then each later change, so
        // CurrentTrackPosition updates as soon as the selection changes rather than waiting for
        // the next change of the record.
        _currentTrackPositionDisposable = component.CurrentRecord
            .WhenAnyValue(c => c.CurrentTrackPosition)
            .Subscribe(c =>
            {
                CurrentTrackPosition = c;
            });
    }
    
    /// <summary>
    /// Themes are looked up by this exact type rather than by ListBox, so the default ListBox theme
    /// does not apply and a theme keyed to MediaPlayerListBoxControl must supply the template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(MediaPlayerListBoxControl);

    /// <summary>
    /// Written by the record subscription in OnSelectedItemChanged. A binding can also set it
    /// directly.
    /// </summary>
    public double CurrentTrackPosition
    {
        get => GetValue(CurrentTrackPositionProperty);
        set => SetValue(CurrentTrackPositionProperty, value);
    }

    public Vector Vector
    {
        get => GetValue(VectorProperty);
        set => SetValue(VectorProperty, value);
    }
    
    public double Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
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

    public double Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public double Minimum
    {
        get => GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public DateTime StartTime
    {
        get => GetValue(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public DateTime EndTime
    {
        get => GetValue(EndTimeProperty);
        set => SetValue(EndTimeProperty, value);
    }
    
    public bool IsVisibleTickbar
    {
        get => GetValue(IsVisibleTickbarProperty);
        set => SetValue(IsVisibleTickbarProperty, value);
    }

    public ICommand? IncreaseButtonReleasedCommand
    {
        get => GetValue(IncreaseButtonReleasedCommandProperty);
        set => SetValue(IncreaseButtonReleasedCommandProperty, value);
    }
        
    public ICommand? DecreaseButtonReleasedCommand
    {
        get => GetValue(DecreaseButtonReleasedCommandProperty);
        set => SetValue(DecreaseButtonReleasedCommandProperty, value);
    }

    public ICommand? ThumbDragCompletedCommand
    {
        get => GetValue(ThumbDragCompletedCommandProperty);
        set => SetValue(ThumbDragCompletedCommandProperty, value);
    }

    public ICommand? ThumbDragStartedCommand
    {
        get => GetValue(ThumbDragStartedCommandProperty);
        set => SetValue(ThumbDragStartedCommandProperty, value);
    }
    
    public ICommand? IncreaseButtonPressedCommand
    {
        get => GetValue(IncreaseButtonPressedCommandProperty);
        set => SetValue(IncreaseButtonPressedCommandProperty, value);
    }

    public ICommand? DecreaseButtonPressedCommand
    {
        get => GetValue(DecreaseButtonPressedCommandProperty);
        set => SetValue(DecreaseButtonPressedCommandProperty, value);
    }
}
