/*
 * Shows one video cell of a grid: a native player surface, a border and a status text stacked in a
 * 3x3 grid, with the player's visibility and the text both driven by CurrentVisualization.Status.
 * Callers move a cell through its connection lifecycle with Connect, Reserve, Play, Pause, Stop
 * and Disconnect, most of which post their state changes through ParallelHelper rather than
 * applying them directly. Play then polls the device service every RefreshRate milliseconds to
 * advance CurrentRecord's time and position until Stop clears the playing flag. Size and
 * AspectRatio changes reshape the grid so the player keeps the chosen ratio, and the resulting
 * pixel size is sent to the device service for CurrentConnection's SDK port.
 */
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using ReactiveUI;
using ZenbeTra.Converters;
using ZenbeTra.Core;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.User;

namespace ZenbeTra.Controls;

public partial class VideoGridItem : DockPanel, IVideoGridItem
{
    #region Constructor / Destructor

    /// <summary>
    /// Set by Play once a record starts and cleared by Stop; the Play polling loop runs only while
    /// it is true, so with no CurrentRecord the loop never starts.
    /// </summary>
    private bool _playing;
    private bool _enabled = true;

    private readonly ComponentStatusToMessageConverter _componentStatusToMessage = new();
    private readonly ComponentStatusToReverseBoolConverter _componentStatusToReverseBool = new();
    private readonly ComponentStatusToBoolConverter _componentStatusToBool = new();
    private readonly ViewTypeToBoolConverter _viewTypeToBool = new();
    private NativeVideoPlayer _player;
    private Grid _mainGrid;
    private IDeviceService _deviceService;
    private IUserService _userService;
    /// <summary>
    /// Holds the pending wait for Streaming that GoToBeginningVideoAndPause sets up; it is disposed
    /// before a new wait is created, so at most one is active.
    /// </summary>
    private IDisposable _currentVisualizationStatusDisposable;
    /// <summary>
    /// Poll interval in milliseconds for the Play loop.
    /// </summary>
    private const int RefreshRate = 750;
    public Guid Id { get; set; }

    public int TextSize
    {
        get => GetValue(TextSizeProperty);
        set => SetValue(TextSizeProperty, value);
    }

    public AspectRatio AspectRatio
    {
        get => GetValue(AspectRatioProperty);
        set => SetValue(AspectRatioProperty, value);
    }

    public bool IsSelected
    {
        get => GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public Visualization CurrentVisualization
    {
        get => GetValue(CurrentVisualizationProperty);
        set => SetValue(CurrentVisualizationProperty, value);
    }

    public VideoRecord CurrentRecord
    {
        get => GetValue(CurrentRecordProperty);
        set => SetValue(CurrentRecordProperty, value);
    }

    public ViewType ViewType { get; }

    internal ShowChannelInfo ShowChannelInfo { get; private set; }

    public ComponentConnection CurrentConnection { get; private set; } = new();

    public VisualizationData CurrentData { get; private set; } = new();

    /// <summary>
    /// Passes through the native player's handle, which exists once the constructor has created
    /// _player.
    /// </summary>
    public IntPtr Handler => _player.Handler;

    public bool IsOnGrid { get; private set; } = true;

    public bool IsCurrentlyVisible { get; private set; } = true;

    public int Index { get; internal set; }

    public PTZCommand CurrentPTZCommand { get; set; } = PTZCommand.None;

    public bool IsDownloadInterrupted { get; set; }

    public VisualEffect VisualEffect { get; set; }

    // Avalonia styled properties
    public static readonly StyledProperty<int> TextSizeProperty =
        AvaloniaProperty.Register<VideoGridItem, int>(nameof(TextSize), 16);

    public static readonly StyledProperty<AspectRatio> AspectRatioProperty =
        AvaloniaProperty.Register<VideoGridItem, AspectRatio>(nameof(AspectRatio), AspectRatio.Original);

    public static readonly StyledProperty<bool> IsSelectedProperty =
        AvaloniaProperty.Register<VideoGridItem, bool>(nameof(IsSelected));

    public static readonly StyledProperty<Visualization> CurrentVisualizationProperty =
        AvaloniaProperty.Register<VideoGridItem, Visualization>("VisualizationData");

    public static readonly StyledProperty<VideoRecord> CurrentRecordProperty =
        AvaloniaProperty.Register<VideoGridItem, VideoRecord>(nameof(CurrentRecord));

    /// <summary>
    /// Resolves services, builds the visual tree and subscribes to LayoutUpdated;
    /// GetSettings().Result blocks until the user settings are loaded, and a fresh Visualization is
    /// created carrying the given view type.
    /// </summary>
    public VideoGridItem(int index, ViewType type)
    {
        _deviceService = DependencyManager.GetService<IDeviceService>();
        _userService = DependencyManager.GetService<IUserService>();

        ViewType = type;
        ShowChannelInfo = _userService.GetSettings().Result.ShowChannelInfo;
        CurrentVisualization = new Visualization {ViewType = type};

        // Main grid
        _mainGrid = new Grid
        {
            Background = new SolidColorBrush(0xFF444444),
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            RowDefinitions = new RowDefinitions("Auto,*,Auto")
        };

        // Element Border
        var border = new Border
        {
            BorderBrush = new SolidColorBrush(0xFF222222),
            BorderThickness = new Thickness(2),
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch
        };

        // Spanning all three rows and columns keeps the frame around the whole cell whatever sizes
        // CalculateAspectRatio gives the rows and columns.
        Grid.SetRowSpan(border, 3);
        Grid.SetColumnSpan(border, 3);

        // Native video player
        _player = new NativeVideoPlayer
        {
            [!Visual.IsVisibleProperty] = new Binding
            {
                Path = $"{nameof(CurrentVisualization)}.{nameof(CurrentVisualization.Status)}",
                Source = this,
                Converter = _componentStatusToBool,
                ConverterParameter = ComponentStatus.Streaming
            },
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            Margin = new Thickness(1)
        };

        // The player sits in the centre cell, the only one CalculateAspectRatio sizes to the
        // ratio, so the outer star rows and columns pad it evenly.
        Grid.SetRow(_player, 1);
        Grid.SetColumn(_player, 1);

        // Status Element
        var element = new TextBlock
        {
            Foreground = new SolidColorBrush(Colors.White)
            {
                Opacity = 1d
            },
            [!TextBlock.TextProperty] = new Binding
            {
                Path = $"{nameof(CurrentVisualization)}.{nameof(CurrentVisualization.Status)}",
                Source = this,
                Converter = _componentStatusToMessage,
                Mode = BindingMode.OneWay
            },
            [!Visual.IsVisibleProperty] = new Binding
            {
                Path = $"{nameof(CurrentVisualization)}.{nameof(CurrentVisualization.Status)}",
                Source = this,
                Converter = _componentStatusToReverseBool,
                ConverterParameter = ComponentStatus.Streaming,
                Mode = BindingMode.OneWay
            },
            [!TextBlock.FontSizeProperty] = new Binding(nameof(TextSize)) { Source = this },
            FontWeight = FontWeight.ExtraBold,
            Margin = new Thickness(10, 0),
            TextAlignment = Avalonia.Media.TextAlignment.Justify,
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center,
            TextWrapping = TextWrapping.Wrap
        };

        // Spans all cells so the status text is centred across the whole item, not just the player
        // area.
        Grid.SetRowSpan(element, 3);
        Grid.SetColumnSpan(element, 3);

        // Setting all main elements into MainGrid
        _mainGrid.Children.Add(_player);
        // Children added later draw above earlier ones, so the border and then the status text are
        // layered over the player.
        _mainGrid.Children.Add(border);
        _mainGrid.Children.Add(element);

        Children.Add(_mainGrid);

        Background = new SolidColorBrush(0);
        Index = index;

        // Seeds the flag from the current visibility; later changes are tracked in
        // OnPropertyChanged.
        IsCurrentlyVisible = IsVisible;

        LayoutUpdated += VideoGridItem_LayoutUpdated;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Applied immediately on the caller's thread, unlike the posted changes in the other lifecycle
    /// methods; marks the cell active and no longer reserved and stamps the connection time.
    /// </summary>
    public void Connect(Channel channel, int sdkPort)
    {
        CurrentConnection.Channel = channel;
        CurrentConnection.SDKPort = sdkPort;
        CurrentVisualization.Active = true;
        CurrentConnection.Reserved = false;
        CurrentConnection.ConnectionTime = DateTime.Now;
    }

    public void Pause()
    {
        ParallelHelper.Post(() =>
        {
            CurrentVisualization.Active = false;
            CurrentVisualization.Status = ComponentStatus.Paused;
            CurrentData.Rendering = false;
        });
    }

    /// <summary>
    /// Clears the channel's record-view flag at once, posts the reset of visualization, record,
    /// aspect ratio and noise settings, ending with Stop so any Play loop exits, then clears the
    /// connection fields directly.
    /// </summary>
    public void Disconnect()
    {
        if(CurrentConnection.Channel != null) CurrentConnection.Channel.IsOnRecordView = false;

        ParallelHelper.Post(() =>
        {
            CurrentVisualization.Active = false;
            CurrentConnection.Reserved = false;
            CurrentVisualization.StreamType = StreamType.Undefined;
            CurrentRecord = null;
            CurrentVisualization.Status = ComponentStatus.NoSignalReceived;
            CurrentData.Rendering = false;
            AspectRatio = AspectRatio.Original;
            CurrentVisualization.ViewType = ViewType.Undefined;
            CurrentVisualization.IsNoiseReduction = false;
            CurrentVisualization.NoiseReductionValue = 0;
            Stop();
        });

        CurrentConnection.Channel = null;
        CurrentConnection.ConnectionTime = DateTime.MaxValue;
        CurrentConnection.SDKPort = 0;
    }

    /// <summary>
    /// Marks the slot as held and shows the Reserved status without rendering.
    /// </summary>
    public void Reserve()
    {
        ParallelHelper.Post(() =>
        {
            CurrentConnection.Reserved = true;
            CurrentVisualization.Status = ComponentStatus.Reserved;
            CurrentData.Rendering = false;
        });
    }

    /// <summary>
    /// Runs in three stages: decides whether there is anything to play, sets the starting status
    /// (Streaming for Recording views, Updating otherwise), then, if a record exists, seeds
    /// CurrentTime from the device's played time and polls until Stop or loss of the record ends
    /// it.
    /// </summary>
    public async void Play()
    {
        var hasRecord = false;
        var deviceService = DependencyManager.GetService<IDeviceService>();

        // InvokeAsync is awaited so hasRecord is set before it is tested below.
        await ParallelHelper.InvokeAsync(() => hasRecord = CurrentConnection != null || (CurrentRecord is {IsFile: true}));
        ParallelHelper.Post(() =>
        {
            CurrentVisualization.Status = ViewType == ViewType.Recording
                ? ComponentStatus.Streaming
                : ComponentStatus.Updating;
            CurrentVisualization.Active = true;
        });
        CurrentData.Rendering = false;

        if (!hasRecord)
            return;

        if (CurrentRecord is not null)
        {
            await ParallelHelper.InvokeAsync(() =>
            {
                deviceService.GetPlayedTime(CurrentConnection!.SDKPort);
                // Example: StartTime 10:00:00 and a played time of 90000 ms give CurrentTime
                // 10:01:30.
                CurrentRecord.CurrentTime = CurrentRecord.StartTime.AddMilliseconds(deviceService.GetPlayedTime(CurrentConnection!.SDKPort));
                _playing = true;
                CurrentRecord.IsPlaying = true;
            });
        }

        // Each pass waits RefreshRate ms and then posts one update; hasRecord is recomputed inside
        // the posted action, so a record cleared by Disconnect ends the loop on a later pass.
        while (_playing && _enabled && hasRecord)
        {
            await Task.Delay(RefreshRate)
                .ContinueWith(t => ParallelHelper.Post(() =>
                {
                    hasRecord = CurrentRecord is not null && (CurrentConnection is not null || CurrentRecord.IsFile);
                    // While the record is paused or downloading, a pass changes nothing but the
                    // loop keeps polling.
                    if (!hasRecord || CurrentRecord!.IsPaused || CurrentRecord.IsDownloading) return;

                    DateTime? fixedTime;
                    if (ViewType == ViewType.Playback)
                    {
                        // In Playback the device reports an absolute time; when it reports none,
                        // LastResumeTime is reused so the position holds still.
                        fixedTime = deviceService.GetPlayedTimeDateTime(CurrentConnection!.SDKPort);
                        fixedTime = fixedTime == null ? CurrentRecord.LastResumeTime : fixedTime;
                        CurrentRecord!.CurrentTime = CurrentRecord.LabelStartTime = CurrentRecord.LastResumeTime = fixedTime.Value;
                        // Example: StartTime 10:00:00 and a device time of 10:02:30 give
                        // CurrentPosition 150 seconds.
                        CurrentRecord.CurrentPosition = (CurrentRecord.CurrentTime - CurrentRecord.StartTime).TotalSeconds;
                        // Comprueba que el stream esta pausado porque haya sido la última iteración
                        if (CurrentRecord.EndLastEvent is not null)
                        {
                            var endLastEvent = (DateTime) CurrentRecord.EndLastEvent;
                            // The format drops fractional seconds, so the end of the last event is
                            // matched at whole-second precision; a match sets both IsPaused and
                            // IsVideoOver, and a mismatch clears both.
                            CurrentRecord.IsPaused = endLastEvent.ToString("ddMMyyyyHHmmss") == CurrentRecord.LastResumeTime.ToString("ddMMyyyyHHmmss");
                            CurrentRecord.IsVideoOver = endLastEvent.ToString("ddMMyyyyHHmmss") == CurrentRecord.LastResumeTime.ToString("ddMMyyyyHHmmss");
                            if (CurrentRecord.IsVideoOver)
                                GoToBeginningVideoAndPause();
                        }
                    }
                    else if (ViewType == ViewType.Recording)
                    {
                        // In Recording the device reports elapsed milliseconds since the last
                        // resume, so the time is LastResumeTime plus that offset; for example
                        // 10:00:00 plus 4500 ms is 10:00:04.5, and with StartTime 09:59:00 the
                        // position is 64.5 seconds.
                        var miliSec = deviceService.GetPlayedTime(CurrentConnection!.SDKPort);
                        CurrentRecord.CurrentTime = CurrentRecord.LastResumeTime.AddMilliseconds(miliSec);
                        CurrentRecord.CurrentPosition = (CurrentRecord.CurrentTime - CurrentRecord.StartTime).TotalSeconds;
                        CurrentRecord.LabelStartTime = CurrentRecord.CurrentTime;
                    }
                }));
        }
    }

    /// <summary>
    /// Seeks the device back to the record's StartTime, then waits for the status to become
    /// Streaming before pausing, so the pause is issued once playback has restarted at the
    /// beginning; exceptions raised in the try block are logged.
    /// </summary>
    private async void GoToBeginningVideoAndPause()
    {
        if (CurrentRecord == null || CurrentConnection == null) return;
        try
        {
            var deviceService = DependencyManager.GetService<IDeviceService>();
            await deviceService.SetPlaybackTime(
                CurrentConnection.SDKPort,
                CurrentRecord.StartTime,
                false,
                true);

            _currentVisualizationStatusDisposable?.Dispose();
            // WhenAnyValue emits the current value on subscribe, so if Status is already Streaming
            // the pause runs at once; Take(1) ends the subscription after the first Streaming
            // value.
            _currentVisualizationStatusDisposable = this.WhenAnyValue(vm => vm.CurrentVisualization.Status)
                .Where(status => status == ComponentStatus.Streaming)
                .Take(1)
                .Subscribe(status =>
                {
                    if (status == ComponentStatus.Streaming)
                    {
                        _currentVisualizationStatusDisposable?.Dispose();
                        deviceService.PausePlayback(CurrentConnection.SDKPort);
                        CurrentRecord.CurrentPosition = 0;
                    }
                });
        }
        catch (Exception ex)
        {
            ZenbeTra.Logging.Log.Error(ex, "GoToBeginningVideoAndPause");
        }
    }

    /// <summary>
    /// Clearing _playing makes the Play loop exit after its current wait; the posted action also
    /// marks the record as not playing.
    /// </summary>
    public void Stop()
    {
        ParallelHelper.Post(() =>
        {
            _playing = false;

            if (CurrentRecord != null)
            {
                CurrentRecord.IsPlaying = false;
            }
        });
    }

    /// <summary>
    /// Diagnostic text with view type, index, active flag and the channel name, or No Channel when
    /// none is set.
    /// </summary>
    public override string ToString() =>
        CurrentConnection?.Channel != null
            ? $"[{ViewType.ToString()}] Index: {Index} Active: {CurrentVisualization?.Active ?? false} - Channel {CurrentConnection.Channel.Name}"
            : $"[{ViewType.ToString()}] Index: {Index} Active: {CurrentVisualization?.Active ?? false} - No Channel";

    #endregion

    #region Properties

    /// <summary>
    /// Maps onto the control's IsEnabled, so setting it through the interface also updates IsOnGrid
    /// via OnPropertyChanged.
    /// </summary>
    bool IVideoGridItem.IsEnabled
    {
        get => IsEnabled;
        set => IsEnabled = value;
    }

    #endregion

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // Bounds changes are ignored in ByTransform mode, which VideoGridItem_LayoutUpdated
        // handles instead.
        if (change.Property.Name == AspectRatioProperty.Name || (change.Property.Name == BoundsProperty.Name && AspectRatio != AspectRatio.ByTransform))
        {
            // A Bounds change carries a Rect, not an AspectRatio, so this pattern match tells the
            // two triggers apart.
            if (change.NewValue is AspectRatio ratio) // event fired by setting property
            {
                CalculateAspectRatio(ratio, true);
            }
            else // event fired by Bounds property change
            {
                CalculateAspectRatio(AspectRatio,false);
            }
        }

        if (change.Property.Name == IsEnabledProperty.Name)
        {
            // A missing or non-bool new value counts as off the grid.
            IsOnGrid = change.NewValue as bool? ?? false;
        }

        if (change.Property.Name == IsVisibleProperty.Name)
        {
            IsCurrentlyVisible = IsVisible;
        }

        base.OnPropertyChanged(change);
    }

    /// <summary>
    /// Width thresholds: under 200 gives 8, 200 up to but not including 400 gives 12, 400 and above
    /// gives 16; a 300-wide cell gets 12. Only ByTransform cells then send their full bounds to the
    /// device as the resolution.
    /// </summary>
    private void VideoGridItem_LayoutUpdated(object sender, EventArgs e)
    {
        var width = Bounds.Width;

        if (width < 200) TextSize = 8;
        else if (width >= 200 && width < 400) TextSize = 12;
        else TextSize = 16;

        if (AspectRatio != AspectRatio.ByTransform) return;

        _deviceService.ChangeResolution(
            CurrentConnection.SDKPort,
            Convert.ToInt32(width),
            Convert.ToInt32(Bounds.Height));
    }

    /// <summary>
    /// Updates user settings locally
    /// </summary>
    /// <param name="settings">updated settings</param>
    internal void UpdateSettings(UserSettings settings)
    {
        ShowChannelInfo = settings.ShowChannelInfo;
        var status = CurrentVisualization.Status;
        // Status is switched to a value it does not hold (Paused if it was NoSignalReceived,
        // otherwise NoSignalReceived) and then restored, producing changes the constructor's
        // status bindings react to while leaving the final status unchanged.
        CurrentVisualization.Status = status == ComponentStatus.NoSignalReceived ? ComponentStatus.Paused : ComponentStatus.NoSignalReceived;
        CurrentVisualization.Status = status;
    }

    /// <summary>
    /// Computes the centre cell's size for the given ratio, lays out the grid tracks accordingly
    /// and, outside ByTransform, reports that size to the device.
    /// </summary>
    private void CalculateAspectRatio(AspectRatio ratio, bool invalidateMeasure)
    {
        double height;
        double width;

        // ByTransform fills the whole bounds.
        if (ratio == AspectRatio.ByTransform)
        {
            height = Bounds.Height;
            width = Bounds.Width;
        }
        else if (ratio == AspectRatio.Native)
        {
            // With NativeAspectRatio at 0 the full bounds are used.
            if (CurrentVisualization.NativeAspectRatio == 0)
            {
                height = Bounds.Height;
                width = Bounds.Width;
            }
            else
            {
                // Native sizes each dimension from the other full bound, whereas fixed ratios
                // below derive the height from the already capped width.
                width = Math.Min(Bounds.Width, CurrentVisualization.NativeAspectRatio.GetWidthForRatio(Bounds.Height));
                height = Math.Min(Bounds.Height, CurrentVisualization.NativeAspectRatio.GetHeightForRatio(Bounds.Width));
            }
        }
        else
        {
            // Width is the ratio's width for the full height, capped at the available width; when
            // capped, the height then follows from that narrower width, so both dimensions fit
            // inside Bounds.
            width = Math.Min(Bounds.Width,
                ratio.GetWidthForRatio(Bounds.Height));
            height = Math.Min(Bounds.Height, 
                ratio.GetHeightForRatio(width));
        }

        if (ratio == AspectRatio.ByTransform)
        {
            // Auto outer tracks and a star centre let the player take all the space.
            _mainGrid.ColumnDefinitions[0].Width = GridLength.Auto;
            _mainGrid.RowDefinitions[0].Height = GridLength.Auto;
            _mainGrid.ColumnDefinitions[1].Width = GridLength.Star;
            _mainGrid.RowDefinitions[1].Height = GridLength.Star;
            _mainGrid.ColumnDefinitions[2].Width = GridLength.Auto;
            _mainGrid.RowDefinitions[2].Height = GridLength.Auto;
        }
        else
        {
            // Equal star outer tracks share the leftover space, centring the fixed-size player;
            // the device is then told the pixel size actually shown.
            _mainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            _mainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            _mainGrid.ColumnDefinitions[1].Width = new GridLength(width);
            _mainGrid.RowDefinitions[1].Height = new GridLength(height);
            _mainGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            _mainGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
            _deviceService.ChangeResolution(
                CurrentConnection.SDKPort,
                Convert.ToInt32(width),
                Convert.ToInt32(height));
        }
    }
}
