/*
 * Exposes a templated timeline control's styled properties for files, times, zoom and several
 * commands, and keeps a few of them in step. A file-list change derives the time span and whether
 * the tickbar and buttons show. Zoom and IsEnabled changes recompute which zoom buttons are
 * enabled. Once OnApplyTemplate finds the reserved-area panel, both its bounds changes and Zoom
 * changes set WidthScrollViewer from the panel width. Zoom changes also record the value in the
 * shared MediaPlayerTimelineControlService instance, but only after that panel has been found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Avalonia.Data;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ZenbeTra.Models;
using Avalonia;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Reactive;
using Avalonia.VisualTree;
using ReactiveUI;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerTimelineControl : TemplatedControl
{
    /// <summary>
    /// Registered under the name "Sliders"; each change runs FilesInformationPropertyChanged, which
    /// derives Maximum, EndTime and both visibility flags.
    /// </summary>
    public static readonly StyledProperty<List<FileInformation>> FilesInformationProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, List<FileInformation>>(
            "Sliders");

    public static readonly StyledProperty<FileInformation?> FileInformationProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, FileInformation?>(nameof(FileInformation));

    public static readonly StyledProperty<IVideoGridItem?> VideoGridItemProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, IVideoGridItem?>(nameof(VideoGridItemProperty));

    public static readonly StyledProperty<ICommand?> ThumbDragCompletedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(ThumbDragCompletedCommand));

    public static readonly StyledProperty<ICommand?> ThumbDragStartedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(ThumbDragStartedCommand));

    public static readonly StyledProperty<object?> ThumbDragCompletedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, object?>(nameof(ThumbDragCompletedCommandParameter));

    public static readonly StyledProperty<object?> ThumbDragStartedCommandParameterProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, object?>(nameof(ThumbDragStartedCommandParameter));

    public static readonly StyledProperty<ICommand?> IncreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(IncreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand?> DecreaseButtonPressedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(DecreaseButtonPressedCommand));

    public static readonly StyledProperty<ICommand?> IncreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(IncreaseButtonReleasedCommand));

    public static readonly StyledProperty<ICommand?> DecreaseButtonReleasedCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(DecreaseButtonReleasedCommand));

    public static readonly StyledProperty<ICommand?> ZoomInCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(ZoomInCommand));

    public static readonly StyledProperty<ICommand?> ZoomOutCommandProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, ICommand?>(nameof(ZoomOutCommand));

    /// <summary>
    /// In this class EndTime is set only from FilesInformationPropertyChanged, as DateTime.MinValue
    /// plus Maximum seconds.
    /// </summary>
    public static readonly StyledProperty<DateTime> EndTimeProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, DateTime>(nameof(EndTime));

    /// <summary>
    /// Defaults to DateTime.MinValue, the same base EndTime is counted from, so the pair spans
    /// Maximum seconds unless StartTime is set.
    /// </summary>
    public static readonly StyledProperty<DateTime> StartTimeProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, DateTime>(nameof(StartTime), DateTime.MinValue);
    
    /// <summary>
    /// ZoomMin and ZoomMax bound only the enabled state of the zoom buttons; Zoom itself is not
    /// clamped here, so a Zoom of 12 just leaves IsEnabledZoomIn false.
    /// </summary>
    public static readonly StyledProperty<double> ZoomMinProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(ZoomMin), 0);
    
    public static readonly StyledProperty<double> ZoomMaxProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(ZoomMax), 10);

    public static readonly StyledProperty<double> ZoomProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(Zoom), 0);

    
    /// <summary>
    /// Default 86,400; replaced by the longest file Duration when a non-empty file list arrives.
    /// </summary>
    public static readonly StyledProperty<double> MaximumProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(Maximum), 24 * 3600);

    public static readonly StyledProperty<double> MinimumProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(Minimum), 0);

    /// <summary>
    /// Keeps its 500 default until the reserved-area panel reports bounds or Zoom changes after the
    /// template is applied.
    /// </summary>
    public static readonly StyledProperty<double> WidthScrollViewerProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, double>(nameof(WidthScrollViewer), 500);

    public static readonly StyledProperty<bool> IsVisibleTickbarProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, bool>(nameof(IsVisibleTickbar), false);

    public static readonly StyledProperty<bool> IsVisibleButtonsProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, bool>(nameof(IsVisibleButtons), false);

    /// <summary>
    /// Zoom starts at 0 and ZoomMin at 0, so zoom-in starts enabled and zoom-out disabled, which
    /// matches what ZoomPropertyChanged would compute.
    /// </summary>
    public static readonly StyledProperty<bool> IsEnabledZoomInProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, bool>(nameof(IsEnabledZoomIn), true);

    public static readonly StyledProperty<bool> IsEnabledZoomOutProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, bool>(nameof(IsEnabledZoomOut), false);

    public static readonly StyledProperty<int> SelectedIndexProperty =
        AvaloniaProperty.Register<MediaPlayerTimelineControl, int>(nameof(SelectedIndexProperty), -1);
    
    /// <summary>
    /// Template part name looked up in OnApplyTemplate; a template without a Panel of this name
    /// turns off width tracking and service updates.
    /// </summary>
    private const string Panel_ReservedArea = "Panel_ReservedArea";
    
    /// <summary>
    /// Subscription to the panel's Bounds. It is disposed before each template is applied, so an
    /// old panel stops writing WidthScrollViewer.
    /// </summary>
    private IDisposable? _panelReservedAreaBoundsChangedDispose;
    private Panel? _panelReservedArea;


    /// <summary>
    /// Class handlers are registered once for the type and route each property change to that
    /// instance's handler.
    /// </summary>
    static MediaPlayerTimelineControl()
    {
        FilesInformationProperty.Changed.AddClassHandler<MediaPlayerTimelineControl>((x, e) =>
            x.FilesInformationPropertyChanged(e));

        ZoomProperty.Changed.AddClassHandler<MediaPlayerTimelineControl>((x, e) =>
            x.ZoomPropertyChanged(e));
        
        // IsEnabled is watched too, so disabling the control turns off both zoom buttons whatever
        // Zoom is.
        IsEnabledProperty.Changed.AddClassHandler<MediaPlayerTimelineControl>((x, e)
            => x.IsEnabledPropertyChanged(e));
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Drop any subscription from a previous template before replacing the panel reference.
        _panelReservedAreaBoundsChangedDispose?.Dispose();

        _panelReservedArea = e.NameScope.Find<Panel>(Panel_ReservedArea);
        if (_panelReservedArea != null)
        {
            // WhenAnyValue also emits the current Bounds on subscription, so WidthScrollViewer is
            // set at once rather than keeping its 500 default.
            _panelReservedAreaBoundsChangedDispose =
                _panelReservedArea.WhenAnyValue(control => control.Bounds).Subscribe(bounds =>
                {
                    // This handler only resizes; unlike ZoomPropertyChanged it does not write the
                    // zoom to the service.
                    if (Zoom == 0)
                    {
                        WidthScrollViewer = _panelReservedArea.Bounds.Width;
                        return;
                    }
                    // Example: a 400 px panel at Zoom 1 gives 400 * 2 * 1.05, about 840 px (the
                    // float literal makes it not exactly 840).
                    WidthScrollViewer = _panelReservedArea.Bounds.Width * ((Zoom + 1) * 1.05f);
                });
        }
    }

    /// <summary>
    /// When the control is disabled, both buttons turn off. When enabled, the rule from
    /// ZoomPropertyChanged applies, e.g. Zoom 10 with ZoomMax 10 gives zoom-in false and zoom-out
    /// true.
    /// </summary>
    private void IsEnabledPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (IsEnabled)
        {
            IsEnabledZoomIn = Zoom < ZoomMax;
            IsEnabledZoomOut = Zoom > ZoomMin;
            return;
        }
        
        IsEnabledZoomIn = false;
        IsEnabledZoomOut = false;
    }
    

    /// <summary>
    /// Button states are recomputed before the panel check, so they stay right before a template is
    /// applied. The width and service updates wait for the panel, so a Zoom set earlier never
    /// reaches the service.
    /// </summary>
    private void ZoomPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        IsEnabledZoomIn = Zoom < ZoomMax;
        IsEnabledZoomOut = Zoom > ZoomMin;
        
        if (_panelReservedArea == null)
        {
            return;
        }
        
        // Zoom 0 also updates the service before returning, so the shared zoom returns to 0
        // when zooming back to 0.
        if (Zoom == 0)
        {
            WidthScrollViewer = _panelReservedArea.Bounds.Width;
            MediaPlayerTimelineControlService.Instance.SetZoom(Zoom);
            return;
        }
        // Past zoom 0 the scroll area is the panel width times (Zoom + 1) * 1.05, the same factor
        // as the bounds handler, so a 500 px panel at Zoom 2 gives 1575 px before and after a resize.
        WidthScrollViewer = _panelReservedArea.Bounds.Width * ((Zoom + 1) * 1.05f);
        
        MediaPlayerTimelineControlService.Instance.SetZoom(Zoom);
    }

    private void FilesInformationPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // A null or empty list hides both parts but leaves Maximum and EndTime at their previous
        // values.
        if (FilesInformation == null || !FilesInformation.Any())
        {
            IsVisibleButtons = false;
            IsVisibleTickbar = false;
            return;
        }
        // Buttons appear only with five or more files.
        IsVisibleButtons = FilesInformation.Count > 4;
        
        // Maximum takes the longest Duration. For example, durations 30 and 95 give 95, and
        // EndTime becomes DateTime.MinValue plus 95 seconds.
        Maximum = FilesInformation.Max(x => x.Duration);
        // EndTime is reset to the base first, so AddSeconds counts from DateTime.MinValue and not
        // from the previous end.
        EndTime = DateTime.MinValue;
        EndTime = EndTime.AddSeconds(Maximum);
        IsVisibleTickbar = true;
    }

    public int SelectedIndex
    {
        get => GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }
    
    public bool IsEnabledZoomIn
    {
        get => GetValue(IsEnabledZoomInProperty);
        set => SetValue(IsEnabledZoomInProperty, value);
    }
    
    public bool IsEnabledZoomOut
    {
        get => GetValue(IsEnabledZoomOutProperty);
        set => SetValue(IsEnabledZoomOutProperty, value);
    }
    
    public bool IsVisibleButtons
    {
        get => GetValue(IsVisibleButtonsProperty);
        set => SetValue(IsVisibleButtonsProperty, value);
    }
    
    public bool IsVisibleTickbar
    {
        get => GetValue(IsVisibleTickbarProperty);
        set => SetValue(IsVisibleTickbarProperty, value);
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
    
    public double WidthScrollViewer
    {
        get => GetValue(WidthScrollViewerProperty);
        set => SetValue(WidthScrollViewerProperty, value);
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
    
    public ICommand? ZoomInCommand
    {
        get => GetValue(ZoomInCommandProperty);
        set => SetValue(ZoomInCommandProperty, value);
    }
    
    public ICommand? ZoomOutCommand
    {
        get => GetValue(ZoomOutCommandProperty);
        set => SetValue(ZoomOutCommandProperty, value);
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
    
    public object? ThumbDragCompletedCommandParameter
    {
        get => GetValue(ThumbDragCompletedCommandParameterProperty);
        set => SetValue(ThumbDragCompletedCommandParameterProperty, value);
    }
    
    public object? ThumbDragStartedCommandParameter
    {
        get => GetValue(ThumbDragStartedCommandParameterProperty);
        set => SetValue(ThumbDragStartedCommandParameterProperty, value);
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

    public IVideoGridItem? VideoGridItem
    {
        get => GetValue(VideoGridItemProperty);
        set => SetValue(VideoGridItemProperty, value);
    }

    /// <summary>
    /// The change handler runs when a different list is assigned; adding or removing items in the
    /// same list instance does not rerun it.
    /// </summary>
    public List<FileInformation> FilesInformation
    {
        get => GetValue(FilesInformationProperty);
        set => SetValue(FilesInformationProperty, value);
    }
}
