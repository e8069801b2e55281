/*
 * Runs live view and playback for grid components. It connects Dahua NetSDK streams to PlaySDK
 * player ports and keeps each component's status, record time and view options current. Most reads
 * and writes of component state run inside delegates given to ParallelHelper:
 * `InvokeAsync(...).Wait()` or `await` is used where a value must exist before the next step, and
 * `Post` is used for updates. Native calls such as logging in, `CLIENT_RealPlayEx` and the PlaySDK
 * calls run in `Task.Run` or in those delegates. Two paths start a stream. `_connectComponent`
 * logs in and hands off to `TryConnectChannel`, while `Connect` opens the real-play stream and the
 * PlaySDK port directly.
 */
using Dahua.NetSDK;
using Dahua.PlaySDK;
using ZenbeTra.Core;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Dialogs.ViewModels;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Tunneling.Exceptions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ZenbeTra.Services.Device
{
    public partial class DeviceService : IDeviceService
    {
        #region private

        /// <summary>
        /// Works on a pool thread and returns a task that gives true or faults. Failures come out
        /// as exceptions: `NoViewsAvailableException` when there is no component, and
        /// `CouldNotConnectToDeviceException` carrying `NetSDKNative.LastErrorCode` when login
        /// fails. The start point is `currentTime` if given, otherwise `start`, and the current
        /// record can then move it to a nearby time for the stream type.
        /// </summary>
        private Task<bool> _connectComponent(Channel channel, IVideoGridItem component, Models.Enums.StreamType streamType, DateTime start, DateTime end, DateTime? currentTime)
        {
            return Task.Run(async () =>
            {
                // Example: `currentTime` is null and `start` is 10:00, so `time` starts at 10:00
                // and changes only if the record's `GetNextTimeClosestTo` returns a different
                // time.
                var time = currentTime ?? start; // Use the current record or the start time

                // This is awaited so that `time` is final before `TryConnectChannel` and the later
                // record update use it. The `?.` lets a null component pass this step unchanged.
                await ParallelHelper.InvokeAsync(() =>
                {
                    if (component?.CurrentRecord is { } record)
                    {
                        time = record.GetNextTimeClosestTo(time, streamType);
                    }
                });

                Log.Info("Connecting to channel {0} on {1}", channel.Index, channel.Device.Serial);

                // Stays 0 and is passed to `TryConnectChannel` as is.
                var SDKPort = 0;
                var device = channel.Device;
                nint loginResults = IntPtr.Zero;

                // Checked after the time lookup but before any status change or login, so a null
                // component never reaches the device.
                if (component is null)
                {
                    var ex = new NoViewsAvailableException();
                    Log.Error(ex, "No views available for channel {0} on {1}", channel.Index, channel.Device.Serial);
                    throw ex;
                }

                ParallelHelper.Post(() =>
                {
                    // A Paused component becomes NotAvailableAfterPaused, and every other status
                    // becomes Connecting.
                    component.CurrentVisualization.Status = component.CurrentVisualization.Status == ComponentStatus.Paused ? ComponentStatus.NotAvailableAfterPaused : ComponentStatus.Connecting;
                });

                try
                {
                    // A null result and a zero `LoginId` both leave `loginResults` at zero and are
                    // rejected by the check below.
                    var results = await LoginDevice(device, true);
                    loginResults = results?.LoginId ?? IntPtr.Zero;
                }
                catch (FailedTunnelException ex)
                {
                    // Only a tunnel failure marks the device Offline. The zero-login branch below
                    // throws without changing `ConnectionType`.
                    var exception = new CouldNotConnectToDeviceException(device, NetSDKNative.LastErrorCode, ex);
                    Log.Error(exception, "Could not connect to device {0} on {1}", channel.Index, channel.Device.Serial);
                    device.ConnectionType = Connection.Offline;
                    throw exception;
                }

                if (loginResults == IntPtr.Zero)
                {
                    var ex = new CouldNotConnectToDeviceException(device, NetSDKNative.LastErrorCode);
                    Log.Error(ex, "Could not connect to device {0} on {1}", channel.Index, channel.Device.Serial);
                    throw ex;
                }

                // Receives the same `time` that is written to the record afterwards, so
                // `CurrentTime` and `LastResumeTime` match the position that was requested.
                TryConnectChannel(channel, SDKPort, loginResults, component, streamType, true, start, end, time, false);

                ParallelHelper.Post(() =>
                {
                    if (component is not null && component.CurrentRecord is { } record)
                    {
                        record.CurrentTime = time;
                        record.LastResumeTime = time;
                    }
                });

                // IVS is applied only after the channel connect has returned.
                SetIVS(component);
                return true;
            });
        }

        #endregion

        #region public

        /// <summary>
        /// Fire-and-forget seek to `playbackTime` for the component bound to `sdkport`. It returns
        /// silently when no component owns the port. It logs a warning and stops when the
        /// connection, record or visualization is missing. Tunnel playback seeks inside the PlaySDK
        /// player, while other views only move the record's time after snapping it to a recorded
        /// time.
        /// </summary>
        public void ResumePlaybackForComponent(int sdkport, DateTime playbackTime, bool isAutoPlay, bool isVideoSynchronization)
        {
            Task.Run(() =>
            {
                var component = _componentService.GetComponentForPort(sdkport);
                if (component is null) return;

                VideoRecord? currentRecord = null;
                DateTime startTime = new();
                bool isPlayBackReverse = false;
                bool isPlayingAudio = false;
                Models.ComponentConnection? currentConnection = null;
                Visualization? currentVisualization = null;
                var isDigitalZoom = false;
                var isReverse = false;
                var isIVSEnable = false;

                // `.Wait()` blocks this pool thread until the snapshot has been taken, so the null
                // checks below see the copied values. If the record is null, the other locals keep
                // their defaults.
                ParallelHelper.InvokeAsync(() =>
                {
                    currentRecord = component.CurrentRecord;

                    if (currentRecord is null)
                        return;

                    startTime = currentRecord.StartTime;
                    isPlayBackReverse = currentRecord.IsPlayBackReverse;
                    isPlayingAudio = component.CurrentVisualization.IsPlayingAudio;
                    currentConnection = component.CurrentConnection;
                    currentVisualization = component.CurrentVisualization;
                    isDigitalZoom = component.CurrentVisualization.IsDigitalZoom;
                    isReverse = component.CurrentVisualization.IsDigitalZoom;
                    isIVSEnable = component.CurrentVisualization.IsIVSEnable;
                })
                    .Wait();

                if (currentConnection is null || currentRecord is null || currentVisualization is null)
                {
                    Log.Warning("One or more required values are null.");
                    return;
                }

                if (component.ViewType == ViewType.PlaybackTunnel)
                {
                    // The player is paused before the seek. It restarts only if `isAutoPlay` is
                    // set.
                    PausePlayback(sdkport);

                    ParallelHelper.Post(() =>
                    {
                        // The offset is counted from the record's start. Example: start 10:00:00
                        // and target 10:02:30 give 150 s, so `PLAY_SetPlayedTimeEx` receives
                        // 150000 ms. Fractional seconds are rounded to the nearest whole second by
                        // `Convert.ToUInt32` before being multiplied by 1000.
                        var seconds = (playbackTime - currentRecord.StartTime).TotalSeconds;
                        if (seconds >= 0)
                        {
                            PlaySDKNative.PLAY_SetPlayedTimeEx(sdkport, Convert.ToUInt32(seconds) * 1000);
                        }

                        // These are written even when the offset is negative and the seek was
                        // skipped, so `CurrentPosition` can hold a negative value.
                        currentRecord.CurrentTime = playbackTime;
                        currentRecord.CurrentPosition = seconds;

                        if (isAutoPlay)
                            ResumePlayback(sdkport);
                    });

                    // The IVS overlay is adjusted only when it is enabled. When either flag is
                    // set, private data rendering is called with false; otherwise `SetIVS` is
                    // reapplied.
                    if (!isIVSEnable) return;

                    if (isReverse | isDigitalZoom)
                    {
                        RenderPrivateData(sdkport, false);
                        return;
                    }

                    if (isReverse == false)
                    {
                        SetIVS(component);
                        return;
                    }

                    if (isDigitalZoom == false)
                    {
                        SetIVS(component);
                        return;
                    }
                }
                else
                {
                    var endTime = currentRecord.EndTime;
                    var channel = currentConnection.Channel;
                    var loginId = channel.Device.LoginId;

                    // A port with no registered handler falls back to `IntPtr.Zero`.
                    if (!_handlers.TryGetValue(sdkport, out var handler))
                        handler = IntPtr.Zero;

                    // A paused record is restarted only when auto-play was requested. In this
                    // branch there is no PlaySDK seek.
                    if (currentRecord.IsPaused && isAutoPlay)
                        ResumePlayback(sdkport);

                    // Snaps the target to a time the record holds for this stream type, and that
                    // snapped time is what gets stored below.
                    playbackTime = currentRecord.GetNextTimeClosestTo(playbackTime, currentVisualization.StreamType);

                    // Waited on, so the record and status are updated before the method ends. This
                    // marks the component as Playing and not paused even when `isAutoPlay` is
                    // false, and it clears digital zoom if zoom was on.
                    ParallelHelper.InvokeAsync(() =>
                    {// Refresh
                        component.CurrentRecord.CurrentTime = playbackTime;
                        component.CurrentRecord.LastResumeTime = playbackTime;
                        component.CurrentData.Rendering = false;

                        component.CurrentVisualization.Status = ComponentStatus.Playing;
                        component.CurrentRecord.IsPaused = false;

                        if (isDigitalZoom)
                        {
                            component.CurrentVisualization.ResetZoomDigital();
                        }
                    })
                        .Wait();

                    return;
                }
            });
        }

        /// <summary>
        /// Restarts a component's stream. It pauses the player found by `component.CurrentId`,
        /// resets the player at `sdkPort`, and captures the noise-reduction, fisheye and PTZ
        /// settings before queuing a new connection. The reconnect uses the port held in
        /// `CurrentConnection`, not the `sdkPort` argument. Always returns true, because the
        /// connection itself is only queued.
        /// </summary>
        public bool StartStreaming(int sdkPort, IVideoGridItem component)
        {
            PausePlayback(component.CurrentId);
            ResetPlayer(sdkPort);

            // Read outside the delegates and written back in both of them, so the aspect ratio
            // stays the same through the restart.
            var aspectRatio = component.AspectRatio;

            var isNoiseReduction = false; var noiseReductionValue = 0.0;
            var isFisheye = false; var isFisheyeActive = false; var fisheyePosition = FisheyePosition.Normal; var fisheyeVisualization = FisheyeVisualization.Default;
            var isPTZActive = false; var isPTZ = false;

            // Captures the settings before digital zoom is reset. The second delegate writes the
            // same values back, so the settings survive only if this delegate runs first.
            ParallelHelper.Post(() =>
            {
                component.AspectRatio = aspectRatio;

                isNoiseReduction = component.CurrentVisualization.IsNoiseReduction;
                noiseReductionValue = component.CurrentVisualization.NoiseReductionValue;
                isFisheye = component.CurrentVisualization.IsFisheye;
                isFisheyeActive = component.CurrentVisualization.IsFisheyeActive;
                fisheyePosition = component.CurrentVisualization.FisheyePosition;
                fisheyeVisualization = component.CurrentVisualization.FisheyeVisualization;
                isPTZActive = component.CurrentVisualization.IsPTZActive;
                isPTZ = component.CurrentVisualization.IsPTZ;

                component.CurrentVisualization.ResetZoomDigital();
            });

            // These are read directly rather than through ParallelHelper.
            var channel = component.CurrentConnection.Channel;
            var type = component.CurrentVisualization.StreamType;
            var loginId = component.CurrentVisualization.Data.LoginID;
            var sdkport = component.CurrentConnection.SDKPort;

            ParallelHelper.Post(() =>
            {
                // NotAvailableAfterPaused is set here while the new connection is pending.
                component.CurrentVisualization.Status = ComponentStatus.NotAvailableAfterPaused;
                component.AspectRatio = aspectRatio;

                component.CurrentVisualization.IsPTZ = isPTZ;
                component.CurrentVisualization.IsPTZActive = isPTZActive;

                component.CurrentVisualization.IsNoiseReduction = isNoiseReduction;
                component.CurrentVisualization.NoiseReductionValue = noiseReductionValue;

                component.CurrentVisualization.IsFisheye = isFisheye;
                component.CurrentVisualization.IsFisheyeActive = isFisheyeActive;
                component.CurrentVisualization.FisheyePosition = fisheyePosition;
                component.CurrentVisualization.FisheyeVisualization = fisheyeVisualization;
            });

            QueueConnectionAsync(channel, sdkport, loginId, component, type, false, false, 0);

            return true;
        }

        /// <summary>
        /// If the fisheye feature is on and fisheye is active, the fisheye view is stopped first,
        /// using an option built from the current position and visualization. The player is then
        /// paused. A Connected component becomes NotAvailableAfterPaused and any other becomes
        /// Paused. The frame index is reset to 0 and the component is marked inactive.
        /// </summary>
        public void PausePlaybackForComponent(int sdkport, IVideoGridItem component)
        {
            if (Constants.Features.IsFisheye && component.CurrentVisualization.IsFisheyeActive)
            {
                XVR_FishEye_Option option = new()
                {
                    byViewNumber = 0,
                    byDefaultViewNumber = (byte)component.CurrentVisualization.FisheyeVisualization,
                    stuViewRect = GetFisheyePosition(component.CurrentVisualization.FisheyePosition)
                };

                StopFisheye(component.CurrentConnection.SDKPort, option);
            }

            PausePlayback(sdkport);

            ParallelHelper.Post(() =>
            {
                component.CurrentVisualization.Status = component.CurrentVisualization.Status == ComponentStatus.Connected ? ComponentStatus.NotAvailableAfterPaused : ComponentStatus.Paused;
                component.CurrentVisualization.CurrentIndex = 0;
                component.CurrentVisualization.Active = false;
            });
        }

        /// <summary>
        /// Fire-and-forget. `Parallel.ForEach` only spreads out the posting of work, and each
        /// `PLAY_Play` call runs inside its own posted delegate. Shared sound starts only when
        /// `PLAY_Play` returns true and the component has audio on.
        /// </summary>
        public void PlayComponents(IVideoGridItem[] components, bool isParallelForEach)
        {
            Task.Run(() =>
            {
                if (isParallelForEach)
                {
                    System.Threading.Tasks.Parallel.ForEach(components, component =>
                    {
                        ParallelHelper.Post(() =>
                        {
                            if (PlaySDKNative.PLAY_Play(component.CurrentConnection.SDKPort, component.Handler) && component.CurrentVisualization.IsPlayingAudio)
                            {
                                PlaySDKNative.PLAY_PlaySoundShare(component.CurrentConnection.SDKPort);
                            }
                        });
                    });
                    return;
                }

                foreach (var component in components)
                {
                    ParallelHelper.Post(() =>
                    {
                        if (PlaySDKNative.PLAY_Play(component.CurrentConnection.SDKPort, component.Handler) && component.CurrentVisualization.IsPlayingAudio)
                        {
                            PlaySDKNative.PLAY_PlaySoundShare(component.CurrentConnection.SDKPort);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Opens a live or recording stream on `sdkPort`. It stops any active fisheye view and
        /// starts the NetSDK real-play stream, then opens a PlaySDK stream and links the port to
        /// the component. It marks the component Playing and pushes `stream` to the component, its
        /// channel and its device. Returns false when `CLIENT_RealPlayEx` gives a zero handle. In
        /// that case `playError` is recorded but not returned, and the status set below stays at
        /// Connecting or NotAvailableAfterPaused.
        /// </summary>
        public bool Connect(Channel channel, int sdkPort, nint loginId, IVideoGridItem component, Models.Enums.StreamType stream, bool isRecording = false)
        {
            var isFishEyeActive = false;
            var position = FisheyePosition.Normal;
            var visualization = FisheyeVisualization.Default;
            var isPlayingAudio = false;
            var isPlayingAudioBidirectional = false;
            // Captured at entry and restored near the end through `channel.IsFisheye`.
            var isFisheye = channel.IsFisheye;
            nint playerHandle = IntPtr.Zero;
            var playError = 0;

            ParallelHelper.InvokeAsync(() =>
            {
                isFishEyeActive = Constants.Features.IsFisheye && component.CurrentVisualization.IsFisheyeActive;
                position = component.CurrentVisualization.FisheyePosition;
                visualization = component.CurrentVisualization.FisheyeVisualization;
            })
                .Wait();

            if (isFishEyeActive)
            {
                XVR_FishEye_Option option = new()
                {
                    byViewNumber = 0,
                    byDefaultViewNumber = (byte)visualization,
                    stuViewRect = GetFisheyePosition(position)
                };

                StopFisheye(component.CurrentConnection.SDKPort, option);
            }

            // Captures both audio flags before the stream changes. The bidirectional flag is read
            // later by the last delegate.
            ParallelHelper.Post(() =>
            {
                isPlayingAudio = component.CurrentVisualization.IsPlayingAudio;

                if (component.CurrentConnection.Channel is { } connectedChannel)
                {
                    isPlayingAudioBidirectional = connectedChannel.IsPlayingBidirectional;
                }

                component.CurrentVisualization.Status = component.CurrentVisualization.Status == ComponentStatus.Paused ? ComponentStatus.NotAvailableAfterPaused : ComponentStatus.Connecting;
                component.CurrentVisualization.Active = false;
            });

            // The native call runs on a pool thread, and the caller blocks on `Wait` until the
            // handle is known.
            Task.Run(() =>
            {
                playerHandle = NetSDKNative.CLIENT_RealPlayEx(loginId, channel.Index, IntPtr.Zero, (RealPlayType)stream);

                if (playerHandle == IntPtr.Zero)
                {
                    playError = NetSDKNative.LastErrorCode;
                }
            })
                .Wait();

            if (playerHandle == IntPtr.Zero)
            {
                return false;
            }

            ParallelHelper.InvokeAsync(() =>
            {
                PlayClient.SetStreamOpenMode(sdkPort, PLAY_MODE.STREAME_FILE);
                // Opens the port with a 2 * 1024 * 1024 = 2,097,152-byte stream buffer.
                PlaySDKNative.PLAY_OpenStream(sdkPort, IntPtr.Zero, 0, 2 * 1024 * 1024);
            })
                .Wait();

            ParallelHelper.Post(() =>
            {
                component.Connect(channel, sdkPort);
                LinkPortToDevice(sdkPort, component);

                component.CurrentVisualization.IsFisheye = channel.IsFisheye;
                component.CurrentVisualization.IsPTZ = channel.SupportsPtz;
            });

            ParallelHelper.Post(() =>
            {
                component.CurrentVisualization.Status = ComponentStatus.Playing;
                component.CurrentVisualization.Active = true;

                // `isRecording` chooses Playback, otherwise LiveView.
                component.CurrentVisualization.ViewType = isRecording ? ViewType.Playback : ViewType.LiveView;

                component.CurrentData.Rendering = false;
                component.CurrentVisualization.StreamType = stream;

                if (component.CurrentConnection.Channel is { } connectedChannel)
                {
                    connectedChannel.StreamType = stream;

                    if (connectedChannel.Device is { } connectedDevice)
                    {
                        connectedDevice.StreamType = stream;
                        connectedDevice.IsOnLiveView = true;
                    }
                }

                UpdateDataFlow(sdkPort, loginId, component, stream);
            });

            ParallelHelper.Post(() => channel.IsFisheye = isFisheye);

            // Two-way audio is restarted only if it was active on the connected channel before
            // this connect.
            ParallelHelper.Post(async () =>
            {
                if (isPlayingAudioBidirectional)
                {
                    await StartBidirectional(channel, true);
                }
            });

            return true;
        }

        /// <summary>
        /// Logs in every device that has `AutoConnect` set and is Offline. Each device runs in its
        /// own task, and `WhenAll` waits for all of them. Errors are handled per device, so one
        /// failure does not stop the others, and the method always returns true.
        /// </summary>
        public async Task<bool> Connect(ObservableCollection<Models.Device> devices)
        {
            await Task.WhenAll(devices.Select(device => Task.Run(async () =>
            {
                void handleError(Action action)
                {
                    ParallelHelper.Post(action);
                }

                if (device.AutoConnect && device.ConnectionType is Connection.Offline)
                {
                    try
                    {
                        // Introduce a delay based on the device index
                        Action action = () => device.ConnectionType = Connection.Offline;
                        ParallelHelper.Post(action);

                        await Task.Delay(1000 * devices.IndexOf(device));

                        var loginResults = await LoginDevice(device, true);

                        // A null result or zero login id sets the device Offline without showing a
                        // toast.
                        if ((loginResults?.LoginId ?? IntPtr.Zero) == IntPtr.Zero)
                        {
                            handleError(() => device.ConnectionType = Connection.Offline);
                        }
                    }
                    catch (InvalidDeviceException ex)
                    {
                        handleError(() =>
                        {
                            device.IsDeviceOnline = false;
                            device.ConnectionType = Connection.Offline;
                            device.ConnectionStatus = ConnectionStatus.DeviceOffline;
                        });

                        Log.Error(ex, "Error connecting to device: {0}", ex.Message);
                        _toastService.Show(Localizer.Instance["ErrorConnection"]);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Error connecting to device: {0}", ex.Message);
                        handleError(() => device.ConnectionType = Connection.Offline);

                        // Only code 19 on a `CouldNotConnectToDeviceException` shows the
                        // exception's own user message. Every other failure shows the generic
                        // localized error.
                        if (ex is CouldNotConnectToDeviceException { } exception && exception.ErrorCode == 19)
                        {
                            _toastService.Show(exception.UserFriendlyMessage);
                        }
                        else
                        {
                            _toastService.Show(Localizer.Instance["ErrorConnection"]);
                        }
                    }
                }
            })));

            return true;
        }

        /// <summary>
        /// Probes with `NETClient.RealPlay` that the channel can stream. On failure it returns a
        /// failed result that carries the NetSDK error code. On success the probe stream is stopped
        /// at once and a recording connection is queued for the current component with SDK port 0.
        /// The final `true` becomes a `Result&lt;Boolean&gt;` through an implicit conversion.
        /// </summary>
        public async Task<Result<Boolean>> StartRecord(Channel channel, nint loginId, Models.Enums.StreamType stream)
        {
            var sdkPort = 0;
            nint playerHandle = IntPtr.Zero;
            var playError = 0;

            await Task.Run(() =>
            {
                playerHandle = NETClient.RealPlay(loginId, channel.Index, IntPtr.Zero, (RealPlayType)stream);

                if (playerHandle == IntPtr.Zero)
                {
                    playError = NetSDKNative.LastErrorCode;
                }
            });

            if (playerHandle == IntPtr.Zero)
            {
                return Result<Boolean>.Failure(playError, playError);
            }

            NetSDKNative.CLIENT_StopRealPlayEx(playerHandle);

            var component = _componentService.CurrentComponent;

            QueueConnectionAsync(channel, sdkPort, loginId, component, stream, Constants.PlaySDK.record, Constants.PlaySDK.LogFile);
            // Reads `_componentService.CurrentComponent` again inside the delegate instead of
            // using the `component` captured above.
            ParallelHelper.Post(() => _componentService.CurrentComponent.CurrentVisualization.ViewType = ViewType.LiveView);

            return true;
        }
        #endregion
    }
}
