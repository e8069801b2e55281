/*
 * Ties one video grid cell to its parent grid overlay by turning taps, slider moves and pointer
 * movement into calls on that overlay, keyed by the cell's index and the SDK port of its current
 * connection. Most handlers first change shared state on the VideoGridItem, such as its current
 * visualization or current record, and then hand the actual action to the parent. Seek handlers
 * guard with the record's IsPlaybackTimeChanging flag: they set it before notifying the parent and
 * clear it afterwards, so another seek arriving in between is dropped. The pointer handlers only
 * track hovering and header text when channel info is shown always. The constructor binds the
 * cell's selection to this control and registers for "SettingsUpdated" messages.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using ZenbeTra.Core;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.User;
using System;
using System.Collections.Concurrent;
using Avalonia;

namespace ZenbeTra.Controls
{
    public partial class OverlayItem : TouchPanel, IMessageReceiver
    {
        private const int ToolTipSetVerticalOffset = -2;
        private const int ThreeDotButtonShowMax = 16;
        private const int MillisecondsDelayButtonEnabled = 250;
        /// <summary>
        /// Speeds from 3 to 4 inclusive keep audio playing; DisableAudioBySpeed stops audio for any
        /// speed outside this range.
        /// </summary>
        private const int MinimumSpeedDisableAudio = 3;
        private const int MaximumSpeedDisableAudio = 4;
        private const int NoiseReductionMillisecondsDelay = 1000;
        private const int FisheyeMillisecondsDelay = 1000;

        private bool _isBusyZoom;

        private readonly IAnalyticsService _analyticsService;
        private readonly IUserService _userService;
        private readonly IGlobalSettingsService _globalSettings;

        private readonly object _lock = new();

        private readonly SolidColorBrush _highlightColor = new()
        {
            Color = new Color(255, 0, 163, 53)
        };

        /// <summary>
        /// Receives every action raised here; the same overlay is also passed to the base
        /// constructor.
        /// </summary>
        private readonly GridOverlay _parent;
        /// <summary>
        /// Holds the visualization and record state that the handlers read and change before
        /// calling the parent.
        /// </summary>
        private readonly VideoGridItem _component;

        private Panel _item;

        private IDisposable _parentGridItemsCountDisposable;

        /// <summary>
        /// Passed along when expansion is toggled; Fullscreen also exempts the cell from
        /// speed-based audio muting.
        /// </summary>
        private readonly ViewType _type;
        private ContextMenu _contextMenu;

        public int Index => _component.Index;

        /// <summary>
        /// Reads CurrentConnection on each access, so every handler that passes SdkComponent needs
        /// a connection to be present.
        /// </summary>
        public int SdkComponent => _component.CurrentConnection.SDKPort;

        /// <summary>
        /// Set only on pointer enter, and only while ShowChannelInfo is Always, so it keeps the
        /// last index recorded in that mode.
        /// </summary>
        public int IndexPointerEnter { get; private set; }

        public bool IsSelected
        {
            get => GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsHovering
        {
            get => GetValue(IsHoveringProperty);
            set => SetValue(IsHoveringProperty, value);
        }

        public bool IsSpeedVisible
        {
            get => GetValue(IsSpeedVisibleProperty);
            set => SetValue(IsSpeedVisibleProperty, value);
        }

        public bool IsThreeDotVisible
        {
            get => GetValue(IsThreeDotVisibleProperty);
            set => SetValue(IsThreeDotVisibleProperty, value);
        }

        public bool IsMoreOptionsVisible
        {
            get => GetValue(IsMoreOptionsVisibleProperty);
            set => SetValue(IsMoreOptionsVisibleProperty, value);
        }

        public bool IsVideoSynchronizationVisible
        {
            get => GetValue(IsVideoSynchronizationVisibleProperty);
            set => SetValue(IsVideoSynchronizationVisibleProperty, value);
        }

        public OverlayItem(int index, GridOverlay overlay, VideoGridItem component, ViewType type) : base(index, overlay, component)
        {
            _parent = overlay;
            _component = component;
            _type = type;

            ((AvaloniaObject)_component)[!VideoGridItem.IsSelectedProperty] = this[!IsSelectedProperty];
            PointerEntered += OverlayItem_PointerEnter;
            PointerExited += OverlayItem_PointerLeave;
            PointerMoved += OverlayItemPointerMoved;
            // Starts in the hovering state only when info is shown for the selected channel; the
            // pointer handlers change hovering only in the Always mode.
            IsHovering = _component.ShowChannelInfo == ShowChannelInfo.ChannelSelected;
            CreateComponent();

            // Subscribes this receiver to "SettingsUpdated" messages through the message service.
            DependencyManager.GetService<IMessageService>().Register(this, "SettingsUpdated");
            _analyticsService = DependencyManager.GetService<IAnalyticsService>();
            _userService = DependencyManager.GetService<IUserService>();
            _globalSettings = DependencyManager.GetService<IGlobalSettingsService>();
        }

        private void OnExportButtonTapped(object sender, TappedEventArgs e)
        {
            OnExportPartRecording();
        }

        private  void ButtonPtzTapped(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
            OnPTZ(false);
        }

        private void ButtonFisheyeTapped(object sender, RoutedEventArgs e)
        {
            // Taps raised by anything other than the custom toggle button are ignored.
            if (sender is not ToggleButtons.CustomToggleButton)
                return;

            CloseMenuHamburguer();

            // The cell is selected first, so the parent's fisheye handling applies to the selected
            // cell.
            if (!IsSelected)
            {
                _parent.SetSelectedComponent(this);
            }

            var currentVisualization = _component.CurrentVisualization;
            currentVisualization.IsFisheyeActive = !currentVisualization.IsFisheyeActive;

            // Turning fisheye on also opens its expander; turning it off leaves the expander state
            // as it was.
            if (_component.CurrentVisualization.IsFisheyeActive)
                _component.CurrentVisualization.IsExpanderFisheye = true;

            _parent.OnFisheyeSelected(Index, _component.CurrentVisualization.IsFisheyeActive, SdkComponent);
        }

        private void ButtonSnapshotTapped(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
            _parent.OnSnapshot(Index, SdkComponent);
        }

        private void ButtonRecordTapped(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();

            // The same button stops or starts recording, depending on the visualization's current
            // recording flag.
            if (_component.CurrentVisualization.IsRecording)
            {
                _parent.OnStopRecording(Index, SdkComponent);
            }
            else
            {
                _parent.OnStartRecording(Index, SdkComponent);
            }
        }

        private void ButtonZoomTapped(object sender, RoutedEventArgs e)
        {
           
            CloseMenuHamburguer();

            var currentVisualization = _component.CurrentVisualization;

            // The parent is only notified with Off when digital zoom is active; a tap while
            // zoom is not active does nothing beyond closing the menu.
            if (currentVisualization.IsDigitalZoom == true)
            {
                _parent.OnDigitalZoom(Index, DigitalZoomEventType.Off, 0, 0, SdkComponent);
            }
        }

        private void OnCloseChannelFile(object sender, RoutedEventArgs e)
        {
            // The zoom flag is cleared before the parent closes the channel.
            _component.CurrentVisualization.IsDigitalZoom = false;
            CloseMenuHamburguer();
            _parent.OnCloseChannel(Index);
        }

        private void IsExpandFileView()
        {
            CloseMenuHamburguer();
            _parent.ExpandGridFileView();
        }

        /// <summary>
        /// Routed-event form of the parameterless overload above, with the same effect.
        /// </summary>
        private void IsExpandFileView(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
            _parent.ExpandGridFileView();
        }

        private void ToggleExpand(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
            _parent.OnToggleExpand(Index, _type);
            // Leaving Handled false lets the routed event keep travelling to other handlers after
            // the expand toggle.
            e.Handled = false;
        }

        private void ButtonOptionsTapped(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
        }

        private void ContentTapped(object sender, RoutedEventArgs e)
        {
            CloseMenuHamburguer();
            _parent.SetSelectedComponent(this);
        }

        private void Pause()
        {
            // Pauses only a record that is not already paused, so OnPause runs once per pause,
            // however often this is called.
            if (_component.CurrentRecord != null && !_component.CurrentRecord.IsPaused)
            {
                _component.CurrentRecord.IsPaused = true;
                OnPause();
            }
        }

        private void SliderChanged(object sender, RoutedEventArgs e)
        {
            // The slider value is a number of seconds from the record's StartTime. For example, a
            // StartTime of 10:00:00 and a value of 90 seek to 10:01:30. This path does not clamp
            // the result to EndTime.
            if (_component.CurrentRecord == null || _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _component.CurrentRecord.IsPlaybackTimeChanging = true;
            var slider = sender as Slider;
            var playbackTimeChanged = _component.CurrentRecord.StartTime.AddSeconds(slider.Value);
            _parent.OnPlaybackTimeChanged(Index, playbackTimeChanged, _component);
            // A seek always resumes playback, even if the record was paused.
            _component.CurrentRecord.IsPaused = false;
            _component.CurrentRecord.IsPlaybackTimeChanging = false;
        }

        private void PlaybackTimeChanged(Slider slider)
        {
            if (_component.CurrentRecord == null || _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _component.CurrentRecord.IsPlaybackTimeChanging = true;
            var playbackTimeChanged = _component.CurrentRecord.StartTime.AddSeconds(slider.Value);
            // Seeks at or past the end are pulled back one second. For example, with EndTime
            // 10:05:00 and a slider value of 300 from 10:00:00, the target 10:05:00 becomes
            // 10:04:59.
            if (playbackTimeChanged >= _component.CurrentRecord.EndTime)
                playbackTimeChanged = _component.CurrentRecord.EndTime.AddSeconds(-1);

            _parent.OnPlaybackTimeChanged(Index, playbackTimeChanged, _component);
            _component.CurrentRecord.IsPaused = false;
            _component.CurrentRecord.IsPlaybackTimeChanging = false;
        }

        private void DownloadButtonTapped(object sender, RoutedEventArgs e)
        {
            _parent.OnDownload(Index, SdkComponent);
        }

        private void LastEventButtonTapped(object sender, RoutedEventArgs e)
        {
            // Jumping to an event is ignored while another seek is in progress.
            if (_component == null || _component.CurrentRecord == null || _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _parent.OnLastEvent(Index, _component);
        }

        private void BackSecondsButtonTapped(object sender, RoutedEventArgs e)
        {
            if (_component == null || _component.CurrentRecord == null || _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _component.CurrentRecord.IsPlaybackTimeChanging = true;

            // Steps back 10 seconds and clamps to the start. For example, from 10:00:04 with
            // StartTime 10:00:00, the target 09:59:54 becomes 10:00:00. Unlike the slider paths,
            // this leaves the paused state alone.
            var playbackTimeChanged = _component.CurrentRecord.CurrentTime.AddSeconds(-10);
            if (playbackTimeChanged < _component.CurrentRecord.StartTime)
                playbackTimeChanged = _component.CurrentRecord.StartTime;

            _parent.OnPlaybackTimeChanged(Index, playbackTimeChanged, _component);
            _component.CurrentRecord.IsPlaybackTimeChanging = false;
        }

        private void PlayButtonTapped(object sender, RoutedEventArgs e)
        {
            // The conditions are joined with AND, so a missing component or record still lets the
            // call through; only an active seek blocks it.
            if (_component != null && _component.CurrentRecord != null && _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _parent.OnPlay(Index, SdkComponent);
        }

        private void PauseButtonTapped(object sender, RoutedEventArgs e)
        {
            if (_component != null && _component.CurrentRecord != null && _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _parent.OnPause(Index, SdkComponent);
        }

        private void ForwardSecondsButtonTapped(object sender, RoutedEventArgs e)
        {
            if (_component == null || _component.CurrentRecord == null || _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _component.CurrentRecord.IsPlaybackTimeChanging = true;
            // Steps forward 30 seconds. If that reaches EndTime, it jumps to 15 seconds before the
            // end instead. For example, from 10:04:40 with EndTime 10:05:00, the target 10:05:10
            // becomes 10:04:45.
            DateTime playbackTimeChanged = _component.CurrentRecord.CurrentTime.AddSeconds(30);

            if (playbackTimeChanged >= _component.CurrentRecord.EndTime)
            {
                playbackTimeChanged = _component.CurrentRecord.EndTime.AddSeconds(-15);
                _parent.OnPlaybackTimeChanged(Index, playbackTimeChanged, _component);
            }
            else
            {
                _parent.OnPlaybackTimeChanged(Index, playbackTimeChanged, _component);
            }

            _component.CurrentRecord.IsPlaybackTimeChanging = false;
        }

        private void NextEventButtonTapped(object sender, RoutedEventArgs e)
        {
            // Like play and pause, only an active seek blocks this; a null component or record
            // does not.
            if (_component != null && _component.CurrentRecord != null && _component.CurrentRecord.IsPlaybackTimeChanging)
                return;

            _parent.OnNextEvent(Index, _component);
        }

        private void OverlayItemPointerMoved(object sender, PointerEventArgs e)
        {
            if (_component.ShowChannelInfo != ShowChannelInfo.Always)
                return;

            if (!(sender is Control overlay))
                return;

            var overlayBounds = overlay.Bounds;
            var pos = e.GetPosition(overlay);
            // Hovering holds only inside a 2-pixel inset. For example, on a 200-pixel-wide
            // overlay, X must lie strictly between 2 and 198.
            IsHovering = pos.X > 2 && pos.X < overlayBounds.Width - 2 && pos.Y > 2 && pos.Y < overlayBounds.Height - 2;
        }

        private void OverlayItem_PointerEnter(object sender, PointerEventArgs e)
        {
            if (_component.ShowChannelInfo != ShowChannelInfo.Always)
                return;

            if (!(sender is Control overlay))
                return;

            IndexPointerEnter = _component.Index;

            // An inactive visualization gets its header text hidden and cleared. An active one
            // only has it made visible again, keeping whatever text it already had.
            if (_component is { CurrentVisualization.Active: false } ||
                (_component is { CurrentVisualization.Active: false } && _component.CurrentVisualization.Status == ComponentStatus.Streaming))
            {
                _component.CurrentVisualization.HeaderTextVisible = false;
                _component.CurrentVisualization.HeaderText = string.Empty;
                return;
            }

            _component.CurrentVisualization.HeaderTextVisible = true;
        }


        private void OverlayItem_PointerLeave(object sender, PointerEventArgs e)
        {
            // Hovering is cleared on leave only in the Always mode, which matches the modes where
            // pointer movement sets it.
            if (_component.ShowChannelInfo == ShowChannelInfo.Always)
            {
                IsHovering = false;
            }
        }

        private void DisableAudioBySpeed()
        {
            // Fullscreen cells keep their audio at any playback speed.
            if (_type == ViewType.Fullscreen)
                return;

            // Requires a current record. For example, speed 2 or 8 stops audio, while speed 3 or 4
            // keeps it.
            if (_component.CurrentRecord.Speed < MinimumSpeedDisableAudio || _component.CurrentRecord.Speed > MaximumSpeedDisableAudio)
            {
                // The audio flag is cleared before OnStopAudio is called.
                _component.CurrentVisualization.IsPlayingAudio = false;
                OnStopAudio();
            }
        }
    }
}
