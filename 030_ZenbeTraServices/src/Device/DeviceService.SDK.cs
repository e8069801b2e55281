/*
 * Connects a channel's live or recorded video to a PlaySDK decode port, sets up fisheye dewarping
 * on a port, and keeps the view and streaming flags in line with that state. ConnectDeviceAsync
 * either reuses a port, tearing down what was on it, or takes a free one. It then starts real play
 * or time-based playback over NetSDK, wires the data and IVS callbacks, opens and plays the
 * stream, and only on success records the handle-to-port mappings in _handlers, _sdkPorts and
 * _sdkPortsPlayback. SetStreamingState empties those same maps and _panelHandles when no streams
 * remain. StartFisheyeAsync merges the chosen mount and mode into per-port parameters cached in
 * _connectedFisheye, then refreshes warp and draw state on the UI thread.
 */
using ICSharpCode.SharpZipLib.Zip;
using Avalonia;
using Avalonia.Threading;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using ZenbeTra.Core;
using static ZenbeTra.Core.Constants;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Tunneling.Exceptions;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace ZenbeTra.Services.Device
{
    public partial class DeviceService
    {
        #region Methods
        /// <summary>
        /// Changes the stream type on the specified channel
        /// </summary>
        /// <param name="sdkport">The session sdkport.</param>
        /// <param name="type">The type.</param>
        /// <param name="aspectRatio">The aspect ratio.</param>
        /// <returns></returns>
        [Obsolete("Hier kann nichts mehr geändert werden.")]
        public async Task<bool> ChangeStreamTypeAsync(int sdkport, StreamType type, AspectRatio aspectRatio)
        {
            // Resolves the channel bound to the play port; an unknown port ends the call with
            // false before any device or stream is touched.
            var channel = GetChannel(sdkport);
            if (channel == null)
            {
                Log.Error("Could not find a channel for SDKPort {0}", sdkport);
                return false;
            }

            Log.Info("Changing Stream type on channel {0} on {1} to {2}", channel.Index, channel.Device?.Serial, type == StreamType.Main ? "Main" : "Extra");
            var client = channel.Device;
            if (!GetDeviceInfo(client))
                return false;

            var channelView = channel.Index;
            IntPtr loginId = IntPtr.Zero;
            try
            {
                // An online device reuses its existing login handle; otherwise a fresh login is
                // attempted, and a null device becomes IntPtr.Zero so the single check below
                // handles both failures.
                if (client.IsDeviceOnline)
                {
                    loginId = client.LoginId;
                }
                else
                {
                    var device = await LoginDevice(client, true);
                    loginId = device != null ? device.LoginId : IntPtr.Zero;
                }
            }
            catch (FailedTunnelException exc)
            {
                // A tunnel failure is wrapped with the SDK's last error code and logged, and the
                // method returns false instead of rethrowing.
                var loginException = new CouldNotConnectToDeviceException(client, NetSDKNative.LastErrorCode, exc);
                Log.Error(loginException, "Could not connect to device {0} on {1}", channel.Index, channel.Device?.Serial);
                return false;
            }

            if (loginId == IntPtr.Zero)
            {
                var loginException = new CouldNotConnectToDeviceException(client, NetSDKNative.LastErrorCode, null);
                Log.Error(loginException, "Could not connect to device {0} on {1}", channel.Index, channel.Device?.Serial);
                return false;
            }
            // These locals start false or at default and are not changed later in the method, so
            // the enhance call at the end receives -1.
            var isNoiseReduction = false;
            double noiseReductionValue = 0;

            var isFisheye = false;
            var isFisheyeActive = false;
            var fisheyePosition = default(FisheyePosition);
            var fisheyeVisualization = FisheyeVisualization.Original;

            var isPTZActive = false;
            var isPTZ = false;

            // Without a grid component for the port there is nothing to render into, so the call
            // stops here with false.
            var component = _componentService.GetComponentForPort(sdkport);
            if (component == null)
            {
                Log.Error("Component with port {0} not found.", sdkport);
                return false;
            }
            try
            {
                await ParallelHelper.InvokeAsync(() =>
                {
                });
            }
            catch (Exception e)
            {
                Log.Error("Device stream error {0}", e.Message);
            }

            if (component == null)
            {
                if (_componentSemaphore.WaitOne(0))
                    _componentSemaphore.Release();
                var exception = new NoViewsAvailableException(null);
                Log.Error(exception, "Could not get view for SDK Port {2} -> Channel {0} on {1}", channel.Index, channel.Device?.Serial, sdkport);
                throw exception;
            }


            // Fisheye is stopped only when the feature is enabled and the device supports it, and
            // this happens before the channel is disconnected.
            if (Features.IsFisheye && client.SupportsFisheye)
            {
                StopFisheye(sdkport, false);
            }
            await TryDisconnectChannelAsync(sdkport, false);

            // Post queues the close and cancel without waiting, so they may run after the lines
            // below have already executed.
            ParallelHelper.Post(() =>
            {
                PlaySDKNative.PLAY_CloseStream(sdkport);
                PlaySdk.CancelBackgroundThread();
            });

            await Task.Run(() =>
            {
                Log.Debug("_panelHandles Add => {0}", sdkport);
                // The port is registered with a zero handle; SetStreamingState clears these
                // entries once no streams are connected.
                _panelHandles.Add(sdkport, IntPtr.Zero);
            });

            // The cast truncates: noise reduction on with a value of 3.7 would pass 3, while noise
            // reduction off passes -1.
            SetSEnhanceMode(sdkport, isNoiseReduction ? (int)noiseReductionValue : -1);
            SetIVS(component);

            return true;
        }

        /// <summary>
        /// Connects the devices.
        /// </summary>
        /// <param name="loginId">The login id.</param>
        /// <param name="channel">the base channel offset</param>
        /// <param name="stream">the stream 0 Main 1 Extra</param>
        /// <param name="sdkPort">The sdk port.</param>
        /// <param name="renderHandle">The panel handle.</param>
        /// <param name="isRecording">if set to <c>true</c> if is recording.</param>
        /// <returns>connection result</returns>
        public async Task<SdkConnectionResult> ConnectDeviceAsync(IntPtr loginId, Channel channel, StreamType stream, int sdkPort, IntPtr renderHandle, bool isRecording)
        {
            // The result starts out as a failure but already carries the stream type and recording
            // flag, so every early return reports them.
            var result = new SdkConnectionResult
            {
                Success = false,
                ErrorCode = 0,
                Stream = stream,
                IsRecording = isRecording,
            };

            // A non-zero port is reused: playback is stopped, the stream is closed and its buffer
            // reset, and any previous network handle is stopped and removed from both mapping
            // directions before a 100 ms pause.
            if (sdkPort != 0)
            {
                PlaySDKNative.PLAY_Stop(sdkPort);
                PlaySDKNative.PLAY_CloseStream(sdkPort);
                PlaySDKNative.PLAY_ResetBuffer(sdkPort, 0);
                if (_handlers.TryGetValue(sdkPort, out var handler))
                {
                    NetSDKNative.CLIENT_StopRealPlayEx(handler);
                    _handlers.TryRemove(sdkPort, out _);
                    _sdkPorts.TryRemove(handler, out var port);
                }
                await Task.Delay(100);
            }
            else
            {
                // Port 0 means allocate one; if GetFreePort still yields 0, the NetSDK error code
                // is returned with the failed result.
                GetFreePort(out sdkPort);
                if (sdkPort == 0)
                {
                    result.ErrorCode = NetSDKNative.LastErrorCode;
                    return result;
                }
            }
            var playerHandle = IntPtr.Zero;
            var playError = 0;
            if (isRecording)
            {
                // The channel's recordings are played over the period last asked for this login
                // (today until now when none was).
                var times = _playbackTimes.TryGetValue(loginId, out var t) ? t : (DateTime.Today, DateTime.Now);
                // Both ends of the period are converted to the NetSDK time struct, because the
                // playback call takes them by reference.
                var startTime = BuildNetSdkTime(times.Item1);
                var endTime = BuildNetSdkTime(times.Item2);
                playerHandle = NetSDKNative.CLIENT_PlayBackByTimeEx(loginId, channel.Index, ref startTime, ref endTime, IntPtr.Zero,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

                if (playerHandle == IntPtr.Zero)
                    playError = NetSDKNative.LastErrorCode;
            }
            else
            {
                // The enum value of stream is passed through as RealPlayType, so the numeric
                // values of StreamType must match what the SDK expects.
                await ParallelHelper.InvokeAsyncOnMac(() =>
                {
                    playerHandle = NetSDKNative.CLIENT_RealPlayEx(loginId, channel.Index, IntPtr.Zero, (RealPlayType)stream);

                    // The error code is read inside the delegate, right after the failing call, so
                    // that later SDK calls cannot overwrite it.
                    if (playerHandle == IntPtr.Zero)
                        playError = NetSDKNative.LastErrorCode;
                });
            }
            if (playerHandle == IntPtr.Zero)
            {
                result.ErrorCode = playError;
                return result;
            }

            // Raw stream data and PCM audio for this handle are delivered to _realDataCallback.
            NETClient.SetRealDataCallBack(playerHandle, _realDataCallback, IntPtr.Zero, EM_REALDATA_FLAG.RAW_DATA | EM_REALDATA_FLAG.PCM_AUDIO_DATA);

            // macOS uses software decoding and other platforms use DirectSoft; both render through
            // OpenGL.
            if(OperatingSystem.IsMacOS())
                PlaySDKNative.PLAY_SetEngine(sdkPort, DecodeType.Software, RenderType.OpenGL);
            else
                PlaySDKNative.PLAY_SetEngine(sdkPort, DecodeType.DirectSoft, RenderType.OpenGL);

            if (Features.IsIVS)
            {
                PlaySDKNative.PLAY_SetIVSCallBack(sdkPort, _ivsInfoCallback, 0);
            }

            var openMode = PlayClient.SetStreamOpenMode(sdkPort, PLAY_MODE.PLAY_MODE_REALTIME);
            // The stream buffer is 2 * 1024 * 1024 = 2,097,152 bytes.
            var streamOpened = PlaySDKNative.PLAY_OpenStream(sdkPort, IntPtr.Zero, 0, 2 * 1024 * 1024);

            // If either the open mode or the stream open fails, the network session is stopped
            // with the stop call matching its kind (playback or real play); no mapping has been
            // recorded yet, so nothing needs removing.
            if (!openMode || !streamOpened)
            {
                result.ErrorCode = PlaySDKNative.PLAY_GetLastErrorEx();
                _ = isRecording ? NetSDKNative.CLIENT_StopPlayBack(playerHandle) : NetSDKNative.CLIENT_StopRealPlayEx(playerHandle);
                return result;
            }
            var playStarted = false;
            await ParallelHelper.InvokeAsyncOnMac(() =>
            {
                // Only Windows hands the render panel handle to PLAY_Play; other platforms pass
                // IntPtr.Zero as the window.
                if (OperatingSystem.IsWindows())
                {
                    playStarted = PlaySDKNative.PLAY_Play(sdkPort, renderHandle);
                }
                else
                {
                    playStarted = PlaySDKNative.PLAY_Play(sdkPort, IntPtr.Zero);
                }
            });

            // A failed start also closes the stream opened above, in addition to stopping the
            // network session.
            if (!playStarted)
            {
                result.ErrorCode = PlaySDKNative.PLAY_GetLastErrorEx();
                _ = isRecording ? NetSDKNative.CLIENT_StopPlayBack(playerHandle) : NetSDKNative.CLIENT_StopRealPlayEx(playerHandle);
                PlaySDKNative.PLAY_CloseStream(sdkPort);
                return result;
            }

            // The mappings are written only after everything has succeeded; _sdkPortsPlayback
            // holds handles from recordings only.
            _handlers[sdkPort] = playerHandle;
            _sdkPorts[playerHandle] = sdkPort;
            if (isRecording)
                _sdkPortsPlayback[playerHandle] = sdkPort;

            result.Success = true;
            result.SdkPort = sdkPort;
            result.PlayerHandle = playerHandle;
            result.IsFisheye = IsFisheye(channel);
            result.SupportsPtz = channel.SupportsPtz;

            return result;
        }

        /// <summary>
        /// Activates the fisheye
        /// </summary>
        /// <param name="sdkPort">The port index.</param>
        /// <param name="visualization">The fisheye visualization type.</param>
        /// <param name="position">The fisheye position.</param>
        public async Task StartFisheyeAsync(int sdkPort, FisheyeVisualization visualization, FisheyePosition position)
        {

            // positions which contains wall isn't available for ceiling or floor
            if (sdkPort == 0) return;
            // The check is a case-insensitive search for "wall" in the enum name; for example, a
            // Wall mount with Original becomes Wall2C.
            if (position == FisheyePosition.Wall && !visualization.ToString().ToLower().Contains("wall"))
            {
                visualization = FisheyeVisualization.Wall2C;
            }
            if (position == FisheyePosition.Ceiling || position == FisheyePosition.Floor)
            {
                // Ceiling and floor mounts given a wall-named mode are set to Original.
                if (visualization.ToString().ToLower().Contains("wall"))
                {
                    visualization = FisheyeVisualization.Original;
                }
            }
            var isValid = false;

            var comp = _componentService.GetComponentForPort(sdkPort);

            // The parameter struct is built on the UI thread at background priority and awaited
            // before use.
            var parameters = await Dispatcher.UIThread.InvokeAsync(() => CreateFisheyeParameters(sdkPort, visualization), DispatcherPriority.Background);
            var connected = new FISHEYE_OPTPARAM();
            // Per-port parameters are reused when cached; on the first call the struct is default,
            // so origin, radius and stream size are copied below as zeros.
            if (_connectedFisheye.ContainsKey(sdkPort))
                connected = _connectedFisheye[sdkPort];

            // Only mount and calibration mode come from the arguments; origin, radius and stream
            // size are carried over from the cached struct into the fresh parameters.
            connected.mainMountMode = position;
            connected.mainCalibrateMode = visualization;

            parameters.originX = connected.originX;
            parameters.originY = connected.originY;
            parameters.radius = connected.radius;
            parameters.mainStreamSize.w = connected.mainStreamSize.w;
            parameters.mainStreamSize.h = connected.mainStreamSize.h;
            parameters.mainMountMode = connected.mainMountMode;
            parameters.mainCalibrateMode = connected.mainCalibrateMode;

            // GET_PARAM lets PlaySDK fill the struct; a failure is only logged, and the struct is
            // cached and used either way.
            if (!PlaySDKNative.PLAY_OptFisheyeParams(sdkPort, FISHEYE_OPERATETYPE.GET_PARAM, ref parameters))
            {
                var errorCode = PlaySDKNative.LastErrorCode;
                var exception = new FisheyeException(errorCode, null);
                Log.Error(@"PLAY_OptFisheyeParams: {0}", errorCode);
            }
            _connectedFisheye[sdkPort] = parameters;

            // The null checks run through ParallelHelper, and the component is updated and digital
            // zoom reset only when both the component and its visualization exist.
            await ParallelHelper.InvokeAsync(() => isValid = comp != null && comp.CurrentVisualization != null);

            if (isValid)
            {
                await ParallelHelper.InvokeAsync(() =>
                {
                    comp.CurrentVisualization.FisheyeVisualization = visualization;
                    comp.CurrentVisualization.FisheyePosition = position;
                });

                await ParallelHelper.InvokeAsync(() => ResetDigitalZoom(sdkPort), DispatcherPriority.Background);
            }

            // Warp data is reset before the draw callback is created, and both run on the UI
            // thread at background priority.
            await Dispatcher.UIThread.InvokeAsync(() => ResetWarpData(sdkPort, visualization), DispatcherPriority.Background);

            await Dispatcher.UIThread.InvokeAsync(() => CreateDrawCallback(sdkPort, visualization), DispatcherPriority.Background);
        }

        /// <summary>
        /// Starts the fisheye.
        /// </summary>
        /// <param name="sdkPort">The port.</param>
        /// <param name="visualization">The fisheye visualization type.</param>
        /// <param name="position">The fisheye position.</param>
        /// <param name="component">The component showing the stream.</param>
        /// <returns></returns>
        public async Task StartFisheyeAsync(int sdkPort, FisheyeVisualization visualization, FisheyePosition position, IVideoGridItem component)
        {
            var parameters = CreateFisheyeParameters(sdkPort, visualization);
            // A failed start is logged only; the component below is still marked as
            // fisheye-active.
            if (!PlaySDKNative.PLAY_StartFisheye(sdkPort))
            {
                var errorCode = PlaySDKNative.LastErrorCode;
                var exception = new FisheyeException(errorCode, null);
                Log.Error(exception, @"Error while Starting Fisheye: {0}", errorCode);
            }

            // component and its CurrentVisualization must be non-null here, because they are
            // dereferenced without checks.
            component.CurrentVisualization.FisheyePosition = position;
            component.CurrentVisualization.FisheyeVisualization = visualization;
            component.CurrentVisualization.IsFisheyeActive = true;

            component.CurrentVisualization.IsExpanderFisheye = true;
            component.CurrentVisualization.IsFisheyeActive = true;

            // When IVS is on, it is switched off together with its rule, motion detection and
            // alarm flags, and private-data rendering on the port is disabled.
            if (component.CurrentVisualization.IsIVSEnable)
            {
                component.CurrentVisualization.IsIVSEnable = false;
                component.CurrentVisualization.IsIVSRuleEnable = false;
                component.CurrentVisualization.IsIVSMotionDetectionEnable = false;
                component.CurrentVisualization.IsIVSAlarmEventEnable = false;
                RenderPrivateData(sdkPort, false);
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps the two booleans onto tri-state flags that are only ever set to true or null, and
        /// recording takes precedence over the main window. For example, connected and recording
        /// gives MainWindow null, Record true and Video true; neither gives all three null.
        /// IsPlaying is set true whenever a visualization exists.
        /// </summary>
        private void SetButtonImageStream(IVideoGridItem comp, bool isConnected, bool isRecording)
        {
            if (comp != null)
            {
                if (comp != null && comp.CurrentVisualization != null)
                {
                    #region MainBorder connected?
                    if (isConnected == true)
                    {
                        comp.CurrentVisualization.IsPlayingMainWindow = true;
                        comp.CurrentVisualization.IsPlayingRecord = null;
                    }
                    else
                    {
                        comp.CurrentVisualization.IsPlayingMainWindow = null;
                    }
                    #endregion

                    #region MainBorder recorded?
                    if (isRecording == true)
                    {
                        comp.CurrentVisualization.IsPlayingMainWindow = null;
                        comp.CurrentVisualization.IsPlayingRecord = true;
                    }
                    else
                    {
                        comp.CurrentVisualization.IsPlayingRecord = null;
                    }

                    if (comp.CurrentVisualization.IsPlayingMainWindow == null && comp.CurrentVisualization.IsPlayingRecord == null)
                        comp.CurrentVisualization.IsPlayingVideo = null;
                    else
                        comp.CurrentVisualization.IsPlayingVideo = true;
                    #endregion

                    comp.CurrentVisualization.IsPlaying = true;
                }
            }
        }

        private void SetButtonImageStreamBidirectional(Channel channel)
        {
            // The first match by device id across any view type gets the device-level
            // bidirectional flag.
            IVideoGridItem comp = _componentService.GetAllComponents().Where(c => c.CurrentConnection?.Channel.DeviceId == channel?.DeviceId).FirstOrDefault();

            if (comp is not null)
            {
                comp.CurrentVisualization.IsPlayingBidirectional = true;
                comp.CurrentConnection.Channel.Device.IsPlayingBidirectional = true;
            }

            // The first single-view component showing this exact channel gets the channel-level
            // flag.
            IVideoGridItem comp2 = _componentService.GetAllComponents().Where(c => c.CurrentConnection?.Channel.Id == channel.Id && c.ViewType == ViewType.Single).FirstOrDefault();
            if (comp2 is not null)
            {
                comp2.CurrentVisualization.IsPlayingBidirectional = true;
                comp2.CurrentConnection.Channel.IsPlayingBidirectional = true;
            }
        }

        /// <summary>
        /// Sets StreamingState from _connectedStreams. With setNonStreaming and zero streams, it
        /// clears the handle, port and panel maps and returns. Otherwise nothing changes when
        /// exactly one stream is connected and streaming is 0. With streams present, or with
        /// ignoreState, a false state becomes true; a true state becomes false only when the count
        /// is zero. For example, a count of 2 with the state false sets true, and a count of 0 with
        /// ignoreState and the state true sets false.
        /// </summary>
        private void SetStreamingState(int streaming, bool setNonStreaming, bool ignoreState = false)
        {
            ZenbeTra.Logging.Log.Debug("SetStreamingState {0} -> {1} streams", streaming, _connectedStreams);

            if (setNonStreaming && _connectedStreams == 0)
            {
                ZenbeTra.Logging.Log.Debug("SetStreamingState non streaming");
                _handlers.Clear();
                _sdkPorts.Clear();

                ZenbeTra.Logging.Log.Debug("_panelHandles Clear");
                _panelHandles.Clear();

                return;
            }
            if (!(_connectedStreams == 1 & streaming == 0))
            {
                if (_connectedStreams > 0 || ignoreState)
                {
                    if (!StreamingState)
                    {
                        ZenbeTra.Logging.Log.Debug("SetStreamingState state true");
                        StreamingState = true;
                    }
                    else
                    {
                        if(_connectedStreams == 0)
                        {
                            ZenbeTra.Logging.Log.Debug("SetStreamingState state false");
                            StreamingState = false;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
