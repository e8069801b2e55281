using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.VisualTree;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls.ExportRecording;

/// <summary>
/// The export period's range slider (its template is ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml):
/// the members ExportRecordingControl's template sets on it share that control's properties; MinValue and
/// MaxValue are the range's Minimum and Maximum. A press on its range tells the scroll viewer around it
/// (PressedControl, Vector, MousePositionBackgroudRepeatButton) and the control (IsForegroundButtonPressed).
/// </summary>
public class ExportPartRecordingSlider : RangeSlider.Avalonia.Controls.RangeSlider
{
    public static readonly StyledProperty<IVideoGridItem> ComponentProperty = ExportRecordingControl.ComponentProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<int> DelayPreviewProperty = ExportRecordingControl.DelayPreviewProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ExportRecordPreviewStatus> PreviewStatusProperty = ExportRecordingControl.PreviewStatusProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<Bitmap> PreviewSourceProperty = ExportRecordingControl.PreviewSourceProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<DateTime> StartTimeProperty = ExportRecordingControl.StartTimeProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<DateTime> EndTimeProperty = ExportRecordingControl.EndTimeProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<string> StartTimeToStringProperty = ExportRecordingControl.StartTimeToStringProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<string> EndTimeToStringProperty = ExportRecordingControl.EndTimeToStringProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<bool> IsPointerEnteredLowerThumbProperty = ExportRecordingControl.IsPointerEnteredLowerThumbProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<bool> IsPointerEnteredUpperThumbProperty = ExportRecordingControl.IsPointerEnteredUpperThumbProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<bool> IsPointerExitedRangeTrackProperty = ExportRecordingControl.IsPointerExitedRangeTrackProperty;
    public static readonly StyledProperty<bool> IsForegroundButtonPressedProperty = ExportRecordingControl.IsForegroundButtonPressedProperty;
    public static readonly StyledProperty<ICommand> LowerThumbPressedCommandProperty = ExportRecordingControl.LowerThumbPressedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ICommand> LowerThumbMovedCommandProperty = ExportRecordingControl.LowerThumbMovedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ICommand> LowerThumbExitedCommandProperty = ExportRecordingControl.LowerThumbExitedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ICommand> UpperThumbPressedCommandProperty = ExportRecordingControl.UpperThumbPressedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ICommand> UpperThumbMovedCommandProperty = ExportRecordingControl.UpperThumbMovedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<ICommand> UpperThumbExitedCommandProperty = ExportRecordingControl.UpperThumbExitedCommandProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<double?> ZoomProperty = ExportRecordingControl.ZoomProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<double?> ZoomMinProperty = ExportRecordingControl.ZoomMinProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<double?> ZoomMaxProperty = ExportRecordingControl.ZoomMaxProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<Control?> PressedControlProperty = ExportRecordingScrollViewerControl.PressedControlProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<Vector?> VectorProperty = ExportRecordingScrollViewerControl.VectorProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<Vector?> MousePositionBackgroudRepeatButtonProperty =
        ExportRecordingScrollViewerControl.MousePositionBackgroudRepeatButtonProperty.AddOwner<ExportPartRecordingSlider>();
    public static readonly StyledProperty<object?> ContentProperty = ContentControl.ContentProperty.AddOwner<ExportPartRecordingSlider>();

    public static readonly StyledProperty<double> MinValueProperty =
        AvaloniaProperty.Register<ExportPartRecordingSlider, double>(nameof(MinValue), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
    public static readonly StyledProperty<double> MaxValueProperty =
        AvaloniaProperty.Register<ExportPartRecordingSlider, double>(nameof(MaxValue), 100d, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

    /// <summary>Height of the recording's bar (and of its tick bars).</summary>
    public static readonly StyledProperty<double> DisplayHeightProperty =
        AvaloniaProperty.Register<ExportPartRecordingSlider, double>(nameof(DisplayHeight), 8d);
    /// <summary>Height of the empty track under it.</summary>
    public static readonly StyledProperty<double> EmptyDisplayHeightProperty =
        AvaloniaProperty.Register<ExportPartRecordingSlider, double>(nameof(EmptyDisplayHeight), 8d);

    public IVideoGridItem Component { get => GetValue(ComponentProperty); set => SetValue(ComponentProperty, value); }
    public int DelayPreview { get => GetValue(DelayPreviewProperty); set => SetValue(DelayPreviewProperty, value); }
    public ExportRecordPreviewStatus PreviewStatus { get => GetValue(PreviewStatusProperty); set => SetValue(PreviewStatusProperty, value); }
    public Bitmap PreviewSource { get => GetValue(PreviewSourceProperty); set => SetValue(PreviewSourceProperty, value); }
    public DateTime StartTime { get => GetValue(StartTimeProperty); set => SetValue(StartTimeProperty, value); }
    public DateTime EndTime { get => GetValue(EndTimeProperty); set => SetValue(EndTimeProperty, value); }
    public string StartTimeToString { get => GetValue(StartTimeToStringProperty); set => SetValue(StartTimeToStringProperty, value); }
    public string EndTimeToString { get => GetValue(EndTimeToStringProperty); set => SetValue(EndTimeToStringProperty, value); }
    public bool IsPointerEnteredLowerThumb { get => GetValue(IsPointerEnteredLowerThumbProperty); set => SetValue(IsPointerEnteredLowerThumbProperty, value); }
    public bool IsPointerEnteredUpperThumb { get => GetValue(IsPointerEnteredUpperThumbProperty); set => SetValue(IsPointerEnteredUpperThumbProperty, value); }
    public bool IsPointerExitedRangeTrack { get => GetValue(IsPointerExitedRangeTrackProperty); set => SetValue(IsPointerExitedRangeTrackProperty, value); }
    public bool IsForegroundButtonPressed { get => GetValue(IsForegroundButtonPressedProperty); set => SetValue(IsForegroundButtonPressedProperty, value); }
    public ICommand LowerThumbPressedCommand { get => GetValue(LowerThumbPressedCommandProperty); set => SetValue(LowerThumbPressedCommandProperty, value); }
    public ICommand LowerThumbMovedCommand { get => GetValue(LowerThumbMovedCommandProperty); set => SetValue(LowerThumbMovedCommandProperty, value); }
    public ICommand LowerThumbExitedCommand { get => GetValue(LowerThumbExitedCommandProperty); set => SetValue(LowerThumbExitedCommandProperty, value); }
    public ICommand UpperThumbPressedCommand { get => GetValue(UpperThumbPressedCommandProperty); set => SetValue(UpperThumbPressedCommandProperty, value); }
    public ICommand UpperThumbMovedCommand { get => GetValue(UpperThumbMovedCommandProperty); set => SetValue(UpperThumbMovedCommandProperty, value); }
    public ICommand UpperThumbExitedCommand { get => GetValue(UpperThumbExitedCommandProperty); set => SetValue(UpperThumbExitedCommandProperty, value); }
    public double? Zoom { get => GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }
    public double? ZoomMin { get => GetValue(ZoomMinProperty); set => SetValue(ZoomMinProperty, value); }
    public double? ZoomMax { get => GetValue(ZoomMaxProperty); set => SetValue(ZoomMaxProperty, value); }
    public Control? PressedControl { get => GetValue(PressedControlProperty); set => SetValue(PressedControlProperty, value); }
    public Vector? Vector { get => GetValue(VectorProperty); set => SetValue(VectorProperty, value); }
    public Vector? MousePositionBackgroudRepeatButton { get => GetValue(MousePositionBackgroudRepeatButtonProperty); set => SetValue(MousePositionBackgroudRepeatButtonProperty, value); }
    public object? Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public double MinValue { get => GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
    public double MaxValue { get => GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
    public double DisplayHeight { get => GetValue(DisplayHeightProperty); set => SetValue(DisplayHeightProperty, value); }
    public double EmptyDisplayHeight { get => GetValue(EmptyDisplayHeightProperty); set => SetValue(EmptyDisplayHeightProperty, value); }

    public ExportPartRecordingSlider()
    {
        AddHandler(PointerPressedEvent, OnRangePressed, RoutingStrategies.Tunnel, handledEventsToo: true);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // The maximum first, so that a range above the old maximum is not clamped.
        if (change.Property == MaxValueProperty) Maximum = MaxValue;
        else if (change.Property == MinValueProperty) Minimum = MinValue;
        base.OnPropertyChanged(change);
    }

    /// <summary>A press on the range (or on the track beside it): where, and on which part.</summary>
    private void OnRangePressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.Source is not Control pressed) return;
        var part = pressed.FindAncestorOfType<RepeatButton>(true);
        if (part == null) return;
        IsForegroundButtonPressed = part.Name == "PART_ForegroundButton";
        MousePositionBackgroudRepeatButton = e.GetPosition(part);
        PressedControl = part;
        Vector = e.GetPosition(this);
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        IsForegroundButtonPressed = false;
    }

    protected override void OnPointerEntered(PointerEventArgs e)
    {
        base.OnPointerEntered(e);
        IsPointerExitedRangeTrack = false;
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        IsPointerExitedRangeTrack = true;
    }
}

/// <summary>State of the preview frame shown over a thumb of the export slider.</summary>
public enum ExportRecordPreviewStatus
{
    None,
    Loading,
    Loaded,
    Failed
}
