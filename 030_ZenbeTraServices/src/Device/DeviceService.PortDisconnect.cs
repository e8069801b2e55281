using Dahua.NetSDK;
using Dahua.PlaySDK;
using IBCS;
using VVEye.Libt2u;
using Microsoft.Win32;
using ZenbeTra.Core;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Size = System.Drawing.Size;

namespace ZenbeTra.Services.Device;

public partial class DeviceService : IDeviceService
{
#if OTHER_VERSION // another version's connect (alarm grid sessions, split-view distribution), called by nothing (README)
    /// <summary>
    /// Links a channel to an SDK port for live view or playback, and records the port and player
    /// handle in the lookup maps. Only one connect runs at a time; a caller waiting more than 30
    /// seconds gets a timeout result and no connection is attempted.
    /// </summary>
    public async Task<ChannelResult> Connect(IVideoGridItem component, Channel channel, IntPtr loginId,
        StreamType stream, int sdkPort, bool isRecording, DateTime currentTime, DateTime endTime, bool isReconect)
    {
        // The wait runs before the try block, so a timeout never reaches the finally that releases
        // the semaphore.
        if (!await _SemaphoreSlimTryConnectChannel.WaitAsync(30_000))
        {
            return new ChannelResult {GridIndex = component.Index, IsSuccess = false, Message = ErrorTranslationService.GetTranslation("TimeoutOnConnect")};
        }

        try
        {
            if (channel is null)
            {
                return new ChannelResult
                {
                    ChannelId = -1, Erro = -1, GridIndex = component.Index, IsSuccess = false, Message = "Channel is null"
                };
            }

            var isFishEyeActive = false;
            FisheyePosition position = FisheyePosition.Ground;
            FisheyeVisualization visualization = FisheyeVisualization.NORMAL;

            if (Constants.Features.IsFisheye)
            {
                // The read is awaited, so the connect call below sees the configured position,
                // visualization and state.
                await ParallelHelper.InvokeAsync(() =>
                {
                    position = component.CurrentVisualization!.Fisheye == null ? FisheyePosition.Ground : component.CurrentVisualization!.Fisheye!.Position;
                    visualization = component.CurrentVisualization!.Fisheye == null ? FisheyeVisualization.NORMAL : component.CurrentVisualization!.Fisheye!.Visualization;
                    isFishEyeActive = component.CurrentVisualization!.Fisheye != null && component.CurrentVisualization!.Fisheye!.IsActive;
                });
            }

            // On reconnect the old port is released and forgotten before a new one is requested,
            // so fisheye and component state are not carried over to the new port.
            if (isReconect)
            {
                ReleasePort(sdkPort);
                if (Constants.Features.IsFisheye)
                {
                    StopFisheye(sdkPort, true);
                }
                _componentForPort.TryRemove(sdkPort, out _);
                GetFreePort(out sdkPort);
            }

            var connectionResult = isRecording? ConnectPlayBackMode(position, visualization, loginId, channel, currentTime, endTime, sdkPort, stream, component) : ConnectRealPlayMode(position, visualization, channel, loginId, stream, sdkPort, component);
            // A failed connect is returned at once, unless this is a reconnect and a brother
            // channel exists whose device is online; in that case the code goes on to the
            // reconnect path.
            if (connectionResult is not null && connectionResult.IsSuccess is false && (isReconect is false || channel.Device.BrotherChannels is null || channel.Device.BrotherChannels.Device.IsOnline is false))
            {
                return connectionResult;
            }

            if (connectionResult is null)
            {
                 return new ChannelResult {ChannelId = channel!.Id, GridIndex = component.Index, Erro = NetSDKNative.LastErrorCode, IsSuccess = false,
                        Message = ErrorTranslationService.GetTranslation("CouldNotPlayChannel")};
            }

            // dont go on if we did not get a free port, we want to prevent playing a stream on active port 0
            if (sdkPort == 0)
            {
                component.Disconnect();
                Log.Error(new CouldNotPlayException(channel!, NetSDKNative.LastErrorCode), "Could not play channel {0} on {1} - No SDK Port Available.", channel!.Index, channel.Device.Serial);
                return new ChannelResult {ChannelId = channel!.Id, GridIndex = component.Index, Erro = NetSDKNative.LastErrorCode, IsSuccess = false, Message = ErrorTranslationService.GetTranslation("CouldNotPlayChannel")};
            }

            AlarmList? alarmList = null;
            SessionService sessionService = new SessionService();
            var device = channel.Device;
            if (device == null)
            {
                return new ChannelResult {ChannelId = channel.Id, GridIndex = component.Index, Erro = NetSDKNative.LastErrorCode, IsSuccess = false, Message = ErrorTranslationService.GetTranslation("CouldNotPlayChannel")};
            }

            // A disabled device is enabled again and bound to this login, and an alarm list for
            // the current session is queued so the grid can show the device.
            if (device.Enabled is false)
            {
                device.Enabled = true;
                device.LoginId = loginId;

                alarmList = new AlarmList
                {
                    Device = device,
                    SessionId = sessionService.CurrentSession.Id
                };
            }

            // macOS is given software decoding; other platforms ask for hardware decoding. Both
            // render with GL.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                PlaySDKNative.PLAY_SetEngine(sdkPort, DecodeType.SOFTDECODE, RenderType.RENDER_GL);
            }
            else
            {
                PlaySDKNative.PLAY_SetEngine(sdkPort, DecodeType.HARDDECODE, RenderType.RENDER_GL);
            }

            if (Constants.Features.IsIVS)
            {
                PlaySDKNative.PLAY_SetIVSCallBack(sdkPort, _ivsInfoCallback, 0);
            }

            // The callback is registered before the handle and port are stored in the maps below,
            // so data that arrives early may find no port for its handle.
            NetSDKNative.CLIENT_SetRealDataCallBackEx2(connectionResult.PlayerHandle, _realDataCallback, IntPtr.Zero, 1);

            if (isRecording)
            {
                _sdkPortsPlayback[connectionResult.PlayerHandle] = sdkPort;
            }

            // Two maps, port to handle and handle to port, are kept so that disconnect can look up
            // from either side. They must be added and removed together.
            _handlers[sdkPort] = connectionResult.PlayerHandle;
            _sdkPorts[connectionResult.PlayerHandle] = sdkPort;

            var visualizationSplit = component.CurrentVisualization?.Split;
            ChannelResult result;
            if (alarmList is not null)
            {
                await ParallelHelper.InvokeAsyncOnMac(() => EventGridDevices(alarmList));
            }

            // The component and channel are changed on the UI thread. Any exception is logged and
            // rethrown, which sends it to the outer catch.
            await ParallelHelper.InvokeAsync(() =>
            {
                try
                {
                    component.CurrentConnection.SDKPort = sdkPort;

                    // The check keeps a port from being listed twice on the same channel.
                    if (!channel.ConnectedPorts.Contains(sdkPort))
                    {
                        channel.ConnectedPorts.Add(sdkPort);
                    }

                    CaptureConfiguredImage(channel, sdkPort);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error configuring component connection on channel {0}", channel.Index);
                    throw;
                }
            });

            if (_connectedChannels.Contains(channel) is false)
            {
                AddConnectedChannels(channel);
            }

            Log.Info("Playing channel {0} on {1} - View Index {2} - SDK Port {3}", channel.Index,
                channel.Device.Serial,
                component.Index, sdkPort);

            component.CurrentConnection.IsConnected = true;

            if (visualizationSplit is not null)
            {
                // Sample ratios are split by the split count of the visualization, and then
                // applied per port.
                var arrayDistribution = ArrayHelpers.SplitArray(_videoSampleRatioForDistribution, visualizationSplit.Value);
                SetChannelDistribution(sdkPort, arrayDistribution);
            }

            _streamTypes[sdkPort] = stream;

            // Unrelated ports are closed only when the visualization has a split set.
            if (visualizationSplit is not null)
            {
                await ParallelHelper.InvokeAsyncOnMac(() => CloseUnrelatedSdkPorts(visualizationSplit!.Value, sdkPort));
            }

            // This check runs only after the port has been registered, so on a zero handle the map
            // entries stay and only the component is disconnected.
            if (connectionResult.PlayerHandle == IntPtr.Zero)
            {
                component.Disconnect();
                result = new ChannelResult
                {
                    ChannelId = channel.Id, GridIndex = component.Index, Erro = 1, IsSuccess = false, Message = ErrorTranslationService.GetTranslation("CouldNotPlayChannel")
                };
                return result;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error connecting to channel: {0}", ex.Message);
            if (ex.InnerException != null)
            {
                // A failed connect still adds the channel to the connected channels, and this
                // happens on both failure branches.
                AddConnectedChannels(channel);
                return new ChannelResult {ChannelId = channel.Id, GridIndex = component.Index, Erro = 1, IsSuccess = false, Message = ErrorTranslationService.GetTranslation("CouldNotPlayChannel")};
            }

            AddConnectedChannels(channel);
            return new ChannelResult {ChannelId = channel.Id, GridIndex = component.Index, Erro = 1, IsSuccess = false, Message = ex.Message};
        }
        finally
        {
            // The semaphore is released only when it is taken, so an early return made before the
            // wait succeeded does not over-release it.
            if (_SemaphoreSlimTryConnectChannel.CurrentCount < 1) _SemaphoreSlimTryConnectChannel.Release();
        }

        return new ChannelResult {ChannelId = channel.Id, GridIndex = component.Index, Erro = 0, IsSuccess = true, Message = "Success"};
    }
#endif

    /// <summary>
    /// Stops whatever runs on the port (live view, playback, recording, download, fisheye), then
    /// clears the port's map entries. Port 0 is never handled. Any exception is logged, not thrown.
    /// </summary>
    public async Task DisconnectFromSdkPortAsync(int sdkport, bool resetComponent = false)
    {
        try
        {
            if (sdkport == 0)
            {
                return;
            }

            var component = _componentService.GetComponentForPort(sdkport);
            // When no component owns the port, the decoder is still stopped if a handle maps to
            // it, and any link left over from _componentForPort is removed.
            if (component is null)
            {
                Log.Error($"Component not found for SDK port {sdkport}.");
                if (_sdkPorts.Values.Contains(sdkport))
                {
                    PlaySDKNative.PLAY_Stop(sdkport);
                    PlaySDKNative.PLAY_CloseStream(sdkport);
                }

                if (_componentForPort.TryGetValue(sdkport, out var componentToUnlink))
                {
                    UnlinkPortFromDevice(componentToUnlink.CurrentConnection.SDKPort, componentToUnlink);
                }

                return;
            }

            // A disconnected component is skipped, so calling disconnect twice does nothing.
            if (component.CurrentVisualization?.Status is ComponentStatus.Disconnected)
            {
                return;
            }

            if (component.CurrentVisualization?.IsRecording is true)
            {
                await StopRecording(sdkport);
            }

            if (resetComponent && component.ViewType == ViewType.RealPlay)
            {
                if (component.CurrentConnection.Channel.IsPlayingBidirectional)
                {
                    StopAudioBidirectionalChannel(sdkport, resetComponent);
                }
            }

            DeleteSetFishEyeInfoCallBack(sdkport);

            var channel = _connectedChannels.FirstOrDefault(c => c.ConnectedPorts.Contains(sdkport));
            if (channel is not null)
            {
                Log.Info($"Disconnecting channel {channel.Index} on {channel.Device?.Serial}");
            }
            else
            {
                Log.Info($"Disconnecting SDK Port {sdkport} (no channel linked)");
            }

            if (_connectedFisheye.ContainsKey(sdkport))
            {
                StopFisheye(sdkport, true);
            }

            if (_handlers.TryGetValue(sdkport, out var playerHandle))
            {
                if (component.CurrentVisualization?.IsRecording == true)
                {
                    await StopRecording(sdkport);
                }

                var disconnectSuccess = false;
                var stopSuccess = false;
                var closeSuccess = false;

                // Teardown goes from network to decoder: the NetSDK session stops first, then the
                // PlaySDK port stops and its stream closes. A playback session is unpaused before
                // it is stopped.
                if (component.ViewType == ViewType.RealPlay)
                {
                    disconnectSuccess = NetSDKNative.CLIENT_StopRealPlayEx(playerHandle);
                    stopSuccess = PlaySDKNative.PLAY_Stop(sdkport);
                    closeSuccess = PlaySDKNative.PLAY_CloseStream(sdkport);
                }
                else if (component.ViewType == ViewType.Playback)
                {
                    NetSDKNative.CLIENT_PausePlayBack(playerHandle, false);
                    PlaySDKNative.PLAY_Pause(sdkport, 0);
                    disconnectSuccess = NetSDKNative.CLIENT_StopPlayBack(playerHandle);
                    stopSuccess = PlaySDKNative.PLAY_Stop(sdkport);
                    closeSuccess = PlaySDKNative.PLAY_CloseStream(sdkport);
                    PlayClient.PlayControl(PLAY_COMMAND.PLAY_AUXCONTROL_DEL_ALL_FISHEYE, sdkport);
                }

                // These failures are only logged, and the cleanup below always runs.
                if (!disconnectSuccess)
                {
                    Log.Warning($"Failed to stop NetSDK playback on channel {channel?.Index}");
                }

                if (!stopSuccess)
                {
                    int lastError = PlaySDKNative.PLAY_GetLastErrorEx();
                    Log.Warning($"PLAY_Stop failed on port {sdkport}, error={lastError}");
                }

                if (!closeSuccess)
                {
                    int lastError = PlaySDKNative.PLAY_GetLastErrorEx();
                    Log.Warning($"PLAY_CloseStream failed on port {sdkport}, error={lastError}");
                }

                // The channel leaves the connected set once it has no ports left.
                channel?.ConnectedPorts.Remove(sdkport);
                if (channel?.ConnectedPorts.Count == 0)
                {
                    _connectedChannels.Remove(channel);
                }

                // Entries are removed from both directions of the port and handle maps, matching
                // what Connect added.
                _sdkPortsPlayback.TryRemove(playerHandle, out _);
                _handlers.TryRemove(sdkport, out _);
                _sdkPorts.TryRemove(playerHandle, out _);
                UnlinkPortFromDevice(sdkport, component);
                component.Disconnect();
            }
            else
            {
                // With no handle stored, the decoder is still stopped, and the channel's video
                // session is ended and removed.
                PlaySDKNative.PLAY_Stop(sdkport);
                PlaySDKNative.PLAY_CloseStream(sdkport);
                if (channel is not null)
                {
                    _videoSessionTracker.EndSession(channel.Id.ToString());
                    _videoSessionTracker.RemoveSession(channel.Id.ToString());
                    Log.Warning("Failed to close stream on {1} - {0}", channel.Index, channel.Device?.Serial);
                }
            }

            if (component?.ViewType == ViewType.DownloadFileOnly)
            {
                PlaySDKNative.PLAY_CloseFile(sdkport);
            }

            // With resetComponent the component is cleared and unlinked; without it the component
            // is only paused, so it can be reconnected.
            if (resetComponent)
            {
                component?.Disconnect();
                UnlinkPortFromDevice(sdkport, component);
            }
            else
            {
                component?.Pause();
            }

            if (_sdkPortForDownloads.ContainsKey(sdkport))
            {
                await StopDownload(sdkport);
            }

            // This will fire a event to update the AudioPlayers list
            ParallelHelper.Post(() => { _AudioService.AddAudioPlayer(sdkport); });
        }
        catch (Exception ex)
        {
            string error = ErrorTranslationService.GetTranslation("ErrorDuringSdkPortDisconnect");
            string message = ex.Message ?? string.Empty;
            Log.Error(ex, "{0} {1}", error!, message);

            // After a failure, audio players are still refreshed for the live-view cells that were
            // bound to this port.
            foreach (Component.IVideoGridItem gridItem in _componentService.GetCurrentGrid().Children)
            {
                if (gridItem.ViewType == ViewType.RealPlay &&
                    gridItem.CurrentConnection.SDKPort == sdkport)
                {
                    // This will fire a event to update the AudioPlayers list
                    ParallelHelper.Post(() => { _AudioService.AddAudioPlayer(sdkport); });
                }
            }
        }
    }
}
