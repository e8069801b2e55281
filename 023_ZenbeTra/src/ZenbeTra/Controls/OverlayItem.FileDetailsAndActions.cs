/*
 * Builds the toolbar shown over a playing file and turns drag, scroll and touch-end gestures into
 * PTZ commands. Most other methods forward an action to `_parent` with this item's `Index` and
 * `SdkComponent`. `_component.CurrentVisualization` is the shared state. Its flags drive the
 * toolbar bindings, and the touch handlers, IVS toggles and close path read or write it. Settings
 * updates rebuild the item by clearing `Child` and calling `CreateComponent` after the new
 * settings are applied.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using ZenbeTra.Controls.ToggleButtons;
using ZenbeTra.Converters;
using ZenbeTra.Core.Misc;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.Message;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ZenbeTra.Controls
{
    public partial class OverlayItem : TouchPanel, IMessageReceiver
    {
        /// <summary>
        /// Returns a grid with the file toolbar's buttons. Every binding uses `_component` as its
        /// source and a `CurrentVisualization` path, so visibility, checked and enabled states
        /// follow that object without further code here. Buttons sit in grid row 1, starting at
        /// column 1.
        /// </summary>
        private Control CreateFileDetailsContent()
        {
            // Not a row index: it is interpolated into the row and column definitions below as a
            // fixed size of 2 for the padding rows and the last column.
            var row = 2;
            // Each button pre-increments this, so the first button lands in column 1 and column 0
            // stays free as the star-sized filler.
            var column = 0;

            var zoomBtn = new Avalonia.Controls.Primitives.ToggleButton
            {
                Content = new Avalonia.Controls.TextBlock()
                { 
                    Text = "n",
                }.AddClasses("FontButtonGrid").Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent),
                Margin = Thickness.Parse("0 2 0 2"),
            }.AddClasses("FontButton");
            // The checked state follows `CurrentVisualization.IsDigitalZoom`.
            zoomBtn.Bind(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsDigitalZoom)}",
                Source = _component
            });
            // Shown only when the visualization is not fisheye and is active. `FallbackValue` and
            // `TargetNullValue` of false hide the button when the path cannot be resolved.
            zoomBtn.Bind(Visual.IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsFisheye)}",
                        Converter = InverseBoolConverter,
                        Source = _component,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                    new Binding
                    {
                        Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                        Source = _component
                    },
                },
                Converter = BoolConverters.And,
            });
            // Enabled only when the status converter yields true and the visualization is active.
            // An unresolved status path falls back to false, which disables the button.
            zoomBtn.Bind(InputElement.IsEnabledProperty, new MultiBinding
            {
                Bindings =
                    {
                        new Binding
                        {
                            Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Status)}",
                            Converter = ComponentStatusIconDisableToReverseBoolConverter,
                            Mode = BindingMode.OneWay,
                            Source = _component,
                            FallbackValue = false,
                            TargetNullValue = false
                        },
                        new Binding
                        {
                            Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                            Source = _component
                        },
                    },
                Converter = BoolConverters.And,
            });
            zoomBtn.HorizontalContentAlignment = HorizontalAlignment.Center;
            zoomBtn.VerticalContentAlignment = VerticalAlignment.Center;
            zoomBtn.VerticalAlignment = VerticalAlignment.Center;
            zoomBtn.SetValue(Grid.RowProperty, 1);
            // Pre-increment puts the zoom button in column 1.
            zoomBtn.SetValue(Grid.ColumnProperty, ++column);
            zoomBtn.Tapped += ButtonZoomTapped;
            ToolTip.SetTip(zoomBtn, Localization.Localizer.Instance["Tooltip.ZoomIn"]);
            ToolTip.SetPlacement(zoomBtn, PlacementMode.Top);
            ToolTip.SetVerticalOffset(zoomBtn, ToolTipSetVerticalOffset);

            var switchToFisheyeBtn = new CustomToggleButton()
            {
                Delay = FisheyeMillisecondsDelay,
                Content = new Avalonia.Controls.TextBlock()
                {
                    Text = "h",
                }.AddClasses("FontButton").Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent),
                Margin = Thickness.Parse("0 -5 0 0"),
            }.AddClasses("FontButton");
            // Visible exactly when `IsFisheye` is true, the opposite of the zoom button's first
            // condition. For a given visualization, at most one of the two can show.
            switchToFisheyeBtn.Bind(Visual.IsVisibleProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsFisheye)}",
                Source = _component
            });
            switchToFisheyeBtn.Bind(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsFisheyeActive)}",
                Source = _component
            });
            switchToFisheyeBtn.HorizontalContentAlignment = HorizontalAlignment.Center;
            switchToFisheyeBtn.VerticalContentAlignment = VerticalAlignment.Center;
            switchToFisheyeBtn.VerticalAlignment = VerticalAlignment.Center;
            switchToFisheyeBtn.Tapped += ButtonFisheyeTapped;
            ToolTip.SetTip(switchToFisheyeBtn, Localization.Localizer.Instance["Tooltip.Fisheye"]);
            ToolTip.SetPlacement(switchToFisheyeBtn, PlacementMode.Top);
            ToolTip.SetVerticalOffset(switchToFisheyeBtn, ToolTipSetVerticalOffset);
            switchToFisheyeBtn.SetValue(Grid.RowProperty, 1);
            // Column 2.
            switchToFisheyeBtn.SetValue(Grid.ColumnProperty, ++column);

            // The transparent background makes this panel hit-testable. It shares column 3 with
            // the noise reduction button and is added to the grid after it, so it draws on top. It
            // is visible only while audio is not playing. In that state the button beneath is
            // disabled, and the panel catches the pointer and shows the enable-audio tooltip
            // instead.
            var noiseReductionAudioGrid = new Panel { Background = Brushes.Transparent };
            noiseReductionAudioGrid.Bind(IsVisibleProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsPlayingAudio)}",
                Converter = InverseBoolConverter,
                Source = _component
            });
            ToolTip.SetTip(noiseReductionAudioGrid, Localization.Localizer.Instance["Tooltip.NoiseReductionEnableAudio"]);
            noiseReductionAudioGrid.SetValue(Grid.RowProperty, 1);
            // Column 3. The noise reduction button reuses this value without incrementing.
            noiseReductionAudioGrid.SetValue(Grid.ColumnProperty, ++column);

            // The left margin is 0 on macOS and -1 on other platforms.
            var noiseReductionBtn = new Avalonia.Controls.Primitives.ToggleButton
            {
                Content = new Avalonia.Controls.TextBlock()
                {
                    Text = "u",
                }.AddClasses("FontButton2").Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent),
                BorderThickness = Thickness.Parse("0"),
                Margin = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? new Thickness(0, 0, 0, 0) : new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            }.AddClasses("FontButton");
                noiseReductionBtn.Bind(Visual.IsVisibleProperty, new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                    Source = _component
                });
                // OneWay, so toggling the button does not write back to `IsNoiseReduction` through
                // this binding.
                noiseReductionBtn.Bind(ToggleButton.IsCheckedProperty, new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsNoiseReduction)}",
                    Source = _component,
                    Mode = BindingMode.OneWay,
                    FallbackValue = false,
                    TargetNullValue = false
                });
                // Enabled only while `IsPlayingAudio` is true. This is the inverse of the overlay
                // panel's visibility, so exactly one of the two is interactive in column 3.
                noiseReductionBtn.Bind(InputElement.IsEnabledProperty, new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsPlayingAudio)}",
                    Source = _component,
                    Mode = BindingMode.OneWay,
                    FallbackValue = false,
                    TargetNullValue = false
                });
            noiseReductionBtn.Foreground = Brushes.White;
            noiseReductionBtn.HorizontalAlignment = HorizontalAlignment.Center;
            noiseReductionBtn.VerticalAlignment = VerticalAlignment.Center;
            noiseReductionBtn.VerticalContentAlignment = VerticalAlignment.Center;
            noiseReductionBtn.HorizontalContentAlignment = HorizontalAlignment.Center;
            noiseReductionBtn.Tapped += NoiseReductionToggleButtonTapped;
            ToolTip.SetTip(noiseReductionBtn, Localization.Localizer.Instance["Common.NoiseReduction"]);
            noiseReductionBtn.SetValue(Grid.RowProperty, 1);
            // Deliberately not incremented: it shares column 3 with `noiseReductionAudioGrid`.
            noiseReductionBtn.SetValue(Grid.ColumnProperty, column);

            var snapshot = new Avalonia.Controls.Button
            {
                Content = new Avalonia.Controls.TextBlock()
                {
                    Text = "y",
                }.AddClasses("FontButton").Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent),
                BorderThickness = Thickness.Parse("0"),
                Margin = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? new Thickness(0, 0, 0, 0) : new Thickness(-1, 0, 0, 0),
                BorderBrush = Brushes.Transparent,
            }.AddClasses("FontButton");
            snapshot.Bind(Visual.IsVisibleProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                Source = _component
            });
            snapshot.Foreground = Brushes.White;
            snapshot.VerticalAlignment = VerticalAlignment.Center;
            snapshot.VerticalContentAlignment = VerticalAlignment.Center;
            snapshot.HorizontalAlignment = HorizontalAlignment.Center;
            snapshot.HorizontalContentAlignment = HorizontalAlignment.Center;
            // Routes through `ToggleSnapshot`, which makes the same parent call as `OnSnapshot`.
            snapshot.Tapped += ToggleSnapshot;
            ToolTip.SetTip(snapshot, Localization.Localizer.Instance["Tooltip.Screenshot"]);
            snapshot.SetValue(Grid.RowProperty, 1);
            // Column 4.
            snapshot.SetValue(Grid.ColumnProperty, ++column);

            var closeBtn = new Avalonia.Controls.Button
            {
                Content = new Avalonia.Controls.TextBlock()
                {
                    Text = "3",
                }.AddClasses("FontButton").Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent),
                BorderThickness = Thickness.Parse("0"),
                Margin = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? new Thickness(-3, 0, 0, 0) : new Thickness(-4, 0, 0, 0),
                BorderBrush = Brushes.Transparent,
            }.AddClasses("FontButton");
            closeBtn.Bind(Visual.IsVisibleProperty, new Binding
            {
                Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                Source = _component
            });
            closeBtn.Foreground = Brushes.White;
            closeBtn.VerticalAlignment = VerticalAlignment.Center;
            closeBtn.VerticalContentAlignment = VerticalAlignment.Center;
            closeBtn.HorizontalAlignment = HorizontalAlignment.Center;
            closeBtn.HorizontalContentAlignment = HorizontalAlignment.Center;
            closeBtn.Margin = new Thickness(0, 0, 0, 0);
            closeBtn.SetValue(Grid.RowProperty, 1);
            // Column 5, the last Auto column. Column 6 is the fixed padding column.
            closeBtn.SetValue(Grid.ColumnProperty, ++column);
            closeBtn.Tapped += OnCloseChannelFile;
            ToolTip.SetTip(closeBtn, Localization.Localizer.Instance["Common.CloseFile"]);

            // There are seven columns. Column 0 is star-sized and absorbs the spare width, pushing
            // the buttons to the right. Columns 1 to 5 size to their buttons, and column 6 is 2
            // wide. Rows are 2, Auto, 2, so the buttons in row 1 get a thin band above and below.
            var toolbar = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions($"*,Auto,Auto,Auto,Auto, Auto,{row}"),
                RowDefinitions = new RowDefinitions($"{row},Auto,{row}"),
                MinHeight = 24,
                Background = Avalonia.Media.Brush.Parse("#2a2e26")
            };

            toolbar.Children.Add(zoomBtn);
            toolbar.Children.Add(switchToFisheyeBtn);
            toolbar.Children.Add(noiseReductionBtn);
            // Must be added after `noiseReductionBtn` so the panel renders above the button in the
            // shared cell.
            toolbar.Children.Add(noiseReductionAudioGrid);
            toolbar.Children.Add(snapshot);
            toolbar.Children.Add(closeBtn);
            return toolbar;
        }

        /// <summary>
        /// Registers three gesture handlers. Drag and scroll only act when PTZ is active, while
        /// touch end always calls `OnPTZ`.
        /// </summary>
        private void SetupTouchEvents()
        {
            // Kéo
            OnMoved += (index, movement) =>
            {
                // nếu PTZ đang bật
                if (!_component.CurrentVisualization.IsDigitalZoom && _component.CurrentVisualization.IsPTZActive)
                {
                    PTZCommand command = PTZCommand.invalid;
                    // `Convert.ToInt32` rounds to the nearest integer, with ties to even. A
                    // movement of 0.4 or 0.5 becomes 0 and counts as no motion on that axis, while
                    // 1.5 becomes 2.
                    int xm = Convert.ToInt32(movement.X);
                    int ym = Convert.ToInt32(movement.Y);
                    // The direction comes from the signs of the rounded deltas. Positive x with
                    // negative y gives `TURNRIGHT`, with positive y gives `TURNDOWN_RIGHT`, and
                    // with zero y gives `RIGHTMOVE`. The same pattern holds for negative x with
                    // the left commands. Zero x gives `TURNUP` or `TURNDOWN`.
                    if (xm > 0)
                    {
                        if (ym < 0)
                        {
                            command = PTZCommand.TURNRIGHT;
                        }
                        else if (ym > 0)
                        {
                            command = PTZCommand.TURNDOWN_RIGHT;
                        }
                        else
                        {
                            command = PTZCommand.RIGHTMOVE;
                        }
                    }
                    else if (xm < 0)
                    {
                        if (ym < 0)
                        {
                            command = PTZCommand.TURNLEFT;
                        }
                        else if (ym > 0)
                        {
                            command = PTZCommand.TURNDOWN_LEFT;
                        }
                        else
                        {
                            command = PTZCommand.LEFTMOVE;
                        }
                    }
                    else
                    {
                        if (ym < 0)
                        {
                            command = PTZCommand.TURNUP;
                        }
                        else if (ym > 0)
                        {
                            command = PTZCommand.TURNDOWN;
                        }
                    }

                    // When both rounded deltas are zero, `command` stays `invalid` and is still
                    // passed on. The speed is offset by one, so a stored speed of 0 is sent as 1
                    // and 4 as 5.
                    OnPTZ(command, 0, _component.CurrentVisualization.PTZMovementSpeedValue + 1);
                }
            };

            // PTZ
            OnScroll += (index, quantity, position) =>
            {
                // nếu PTZ đang bật
                if (_component.CurrentVisualization.IsPTZActive)
                {
                    PTZCommand command = PTZCommand.invalid;

                    // The scroll amount is rounded the same way. Its sign picks the zoom direction
                    // and its magnitude is sent as both parameters: 3 gives `ZOOMIN` with (3, 3),
                    // and -2 gives `ZOOMOUT` with (2, 2).
                    int n = Convert.ToInt32(quantity);
                    if (n > 0)
                    {
                        command = PTZCommand.ZOOMIN;
                    }
                    else if (n < 0)
                    {
                        command = PTZCommand.ZOOMOUT;
                    }

                    // A scroll that rounds to 0 sends nothing, unlike the drag handler.
                    if (command != PTZCommand.invalid)
                    {
                        OnPTZ(command, Math.Abs(n), Math.Abs(n));
                    }
                }
            };

            // end touch
            OnTouchEnd += (index, position) =>
            {
                // Runs after every gesture whether or not PTZ is active. It sends `invalid` with
                // zero parameters.
                OnPTZ(PTZCommand.invalid, 0, 0);
            };
        }

        /// <summary>
        /// Copies `Index` into `Tag` when they differ.
        /// </summary>
        public void UpdateTag()
        {
            // `Tag` must already hold a boxed int. A null or non-int `Tag` makes this unboxing
            // cast throw.
            if (Index != (int)Tag)
            {
                Tag = Index;
            }
        }

        public void OnMessageReceived(string message, params object[] parameters)
        {
            // Only "SettingsUpdated" is handled. Any other message is ignored.
            switch (message)
            {
                case "SettingsUpdated":
                    // Expects at least one parameter, or the indexer throws. A first parameter
                    // that is not `UserSettings` becomes null through the `as` cast and is passed
                    // on as null.
                    var settings = parameters[0] as UserSettings;
                    _component.UpdateSettings(settings);
                    // Recomputed from the just-updated component, so it must follow
                    // `UpdateSettings`.
                    IsHovering = _component.ShowChannelInfo == ShowChannelInfo.Unowned;
                    // The old child is cleared before `CreateComponent` builds a new one that
                    // reflects the updated settings.
                    Child = null;
                    CreateComponent();
                    break;
            }
        }
        
        /// <summary>
        /// Flips the more-options visibility on each tap.
        /// </summary>
        private void OnThreeDotButtonTapped(object sender, TappedEventArgs e)
        {
            IsMoreOptionsVisible = !IsMoreOptionsVisible;
        }

        private void OnSpeedChange(int speed)
        {
            // The record's speed is set first, so `DisableAudioBySpeed` and the parent call both
            // see the new value.
            _component.CurrentRecord.Speed = speed;
            DisableAudioBySpeed();
            _parent.OnDecreaseSpeed(Index, SdkComponent);
        }
        public void OnItemSelected()
        {
            _parent.OnItemSelected(Index);
        }

        public void OnItemDeselected()
        {
            _parent.OnItemDeselected(Index);
        }

        public void OnCloseChannel()
        {
            // Digital zoom is turned off on the visualization before the parent closes the
            // channel.
            _component.CurrentVisualization.IsDigitalZoom = false;

            _parent.OnCloseChannel(Index);
        }

        public void OnCloseAllChannels()
        {
            _parent.OnCloseAllChannels();
        }

        public void OnStartAudio()
        {
            _parent.OnStartAudio(Index, SdkComponent);
        }

        public void OnStopAudio()
        {
            _parent.OnStopAudio(Index, SdkComponent);
        }

        public void OnStopFile()
        {
            _parent.OnStopPlaybackFile();
        }

        public void OnBidirectionalAudio()
        {
            _parent.OnBidirectionalAudio(Index, SdkComponent);
        }

        public void OnBidirectionalStop()
        {
            _parent.OnBidirectionalStop(Index, SdkComponent);
        }

        public void OnStartRecording()
        {
            _parent.OnStartRecording(Index, SdkComponent);
        }

        public void OnStopRecording()
        {
            _parent.OnStopRecording(Index, SdkComponent);
        }

        public void OnSnapshot()
        {
            _parent.OnSnapshot(Index, SdkComponent);
        }

        /// <summary>
        /// Tap handler with the routed-event signature. It performs the same parent call as
        /// `OnSnapshot`.
        /// </summary>
        public void ToggleSnapshot(object sender, RoutedEventArgs e)
        {
            _parent.OnSnapshot(Index, SdkComponent);
        }

        public void OnStartPlaying()
        {
            _parent.OnStartPlaying(Index, SdkComponent);
        }

        public void OnAspectRatioChange(AspectRatio aspectRatio)
        {
            _parent.OnAspectRatioChange((Index, aspectRatio), SdkComponent);
        }

        public void OnStreamTypeChange(StreamType streamType)
        {
            _parent.OnStreamTypeChange(Index, streamType, SdkComponent);
        }

        /// <summary>
        /// Central PTZ path used by all three touch handlers. Parameter meaning is defined by the
        /// parent's `OnPTZ`: the drag handler sends 0 and a speed, and the scroll handler sends the
        /// step count twice.
        /// </summary>
        public void OnPTZ(PTZCommand command, int p1, int p2)
        {
            _parent.OnPTZ(Index, command, p1, p2, SdkComponent);
        }

        public void OnPTZSelected(bool activated)
        {
            // Unlike the sibling forwarders, this passes `IndexPointerEnter` rather than `Index`.
            _parent.OnPTZSelected(IndexPointerEnter, activated, SdkComponent);
        }

        public void OnFisheyeSelected(bool activated)
        {
            _parent.OnFisheyeSelected(Index, activated, SdkComponent);
        }

        public void OnItemDropped(object data)
        {
            _parent.OnItemDropped(Index, data);
        }

        public void OnPlaybackTimeChanged(DateTime time, IVideoGridItem component)
        {
            _parent.OnPlaybackTimeChanged(Index, time, component);
        }

        public void OnDownload()
        {
            _parent.OnDownload(Index, SdkComponent);
        }

        private void OnExportPartRecording()
        {
            _parent.OnExportPartRecording(Index, SdkComponent);
        }

        public void OnStopDownload()
        {
            _parent.OnStopDownload(Index, SdkComponent);
        }

        public void OnPlay()
        {
            _parent.OnPlay(Index, SdkComponent);
        }

        public void OnPause()
        {
            _parent.OnPause(Index, SdkComponent);
        }

        /// <summary>
        /// Forwards the caller's port rather than this item's `Index` or `SdkComponent`.
        /// </summary>
        public void OnMoveFisheye(int SdkPort, EptzCommandParameter eptz)
        {
            _parent.OnMoveFisheye(SdkPort, eptz);
        }

        /// <summary>
        /// Throttles zoom events: after a call reaches the parent, further calls are dropped for 50
        /// ms. Calls at 0 ms and 20 ms forward only the first, and a call at 60 ms is forwarded
        /// again. It is `async void` because it is fire-and-forget, so callers cannot await it.
        /// </summary>
        public async void OnDigitalZoom(DigitalZoomEventType type, double x, double y)
        {
            // A call that arrives inside the window is dropped outright, not queued.
            if (_isBusyZoom)
            {
                return;
            }

            _isBusyZoom = true;
            _parent.OnDigitalZoom(Index, type, x, y, SdkComponent);
            // The busy window begins only after the parent call returns, so the effective gap is
            // 50 ms plus the time the parent takes.
            await Task.Delay(50);
            _isBusyZoom = false;
        }

        /// <summary>
        /// Each IVS option toggles its own flag. `IsIVSEnable` is then recomputed as the OR of the
        /// three flags, and the parent is notified.
        /// </summary>
        private void OnIVSChanged(IVS iVS)
        {
            switch (iVS)
            {
                case IVS.TripwiresIntrusion:

                    _component.CurrentVisualization.IsIVSRuleEnable = !_component.CurrentVisualization.IsIVSRuleEnable;
                    break;

                case IVS.AlarmEvents:
                    _component.CurrentVisualization.IsIVSAlarmEventEnable = !_component.CurrentVisualization.IsIVSAlarmEventEnable;
                    break;

                case IVS.MotionDetection:
                    _component.CurrentVisualization.IsIVSMotionDetectionEnable = !_component.CurrentVisualization.IsIVSMotionDetectionEnable;
                    break;

                default:
                    // An unlisted value changes no flag but still falls through to the recompute
                    // and the parent call.
                    break;
            }

            // Example: with only the rule flag true, toggling `TripwiresIntrusion` makes all three
            // false, so `IsIVSEnable` becomes false. Turning any one flag on makes it true.
            _component.CurrentVisualization.IsIVSEnable = _component.CurrentVisualization.IsIVSRuleEnable ||
                _component.CurrentVisualization.IsIVSAlarmEventEnable || _component.CurrentVisualization.IsIVSMotionDetectionEnable;
            _parent.OnIVSChanged(Index, SdkComponent);
        }
    }
}
