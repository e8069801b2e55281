using Avalonia.Threading;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using JetBrains.Annotations;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Analytics.Enum;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Tunneling.Exceptions;

namespace ZenbeTra.Services.Device;

public partial class DeviceService : IDeviceService
{
    [UsedImplicitly]
    public async Task<DeviceInfoResult> GetInfo(Models.Device device, bool keepOnline)
    {
        Log.Info(
            "Obtaining info for {0}",
            device.Address ?? device.Serial
        );

        nint loginId = nint.Zero;
        try
        {
            DeviceResult loginResult = await LoginDevice(device, false);
            loginId = loginResult != null ? loginResult.LoginId : IntPtr.Zero;
            // A null login result also reaches this branch and is reported as a failure.
            if (loginId == IntPtr.Zero)
            {
                Log.Error(
                    loginResult?.Message,
                    "Error obtaining device info: {0}",
                    loginResult?.Erro
                );

                return new DeviceInfoResult
                {
                    Device = null,
                    Erro = loginResult?.Erro ?? default,
                    Message = loginResult?.Message,
                    IsSuccess = loginResult?.IsSuccess ?? false,
                    LoginId = IntPtr.Zero
                };
            }
        }
        catch (CouldNotConnectToDeviceException ex)
        {
            Log.Error(
                ex,
                "Error obtaining device info: {0}",
                ex.Message
            );

            loginId = nint.Zero;

            throw;
        }
        catch (FailedTunnelException ex)
        {
            Log.Error(
                ex,
                "Error obtaining device info: {0}",
                ex.Message
            );

            loginId = nint.Zero;
        }

        // A FailedTunnelException is swallowed, so UpdateDevice still runs with a zero login
        // handle; CouldNotConnectToDeviceException is rethrown instead.
        try
        {
            device = UpdateDevice(device, loginId).Item2;
        }
        catch (InvalidDeviceException ex)
        {
            Log.Error(
                    ex,
                    "GetInfo",
                    ex.Message
                );

            return new DeviceInfoResult
            {
                Device = device,
                LoginId = device.LoginId,
                Erro = ex.ErrorCode,
                IsSuccess = false,
                Message = ex.UserFriendlyMessage
            };
        }
        catch (CouldNotConnectToDeviceException ex)
        {
            return new DeviceInfoResult
            {
                Device = device,
                LoginId = device.LoginId,
                Erro = ex.ErrorCode,
                IsSuccess = false,
                Message = ex.UserFriendlyMessage
            };
        }

        // The session opened for this query is closed unless the caller wants the device kept
        // signed in.
        if (!keepOnline)
            await LogoutDevice(device);

        // Erro is -1 on success; the failure paths carry the exception's error code.
        return new DeviceInfoResult
        {
            Device = device,
            LoginId = device.LoginId,
            Erro = -1,
            IsSuccess = true,
            Message = "Success"
        };
    }

    [UsedImplicitly]
    public async Task LogoutDevice(Models.Device device)
    {
        if (device.LoginId != IntPtr.Zero)
        {
            Log.Info(
                "Device Logout - Serial Number {0}",
                device.Serial
            );

            _analyticsService.AddDisconnection(
                device.ConnectionType, 
                DisconnectionType.User
            );

            _deviceInfo.TryRemove(device.LoginId, out _);

            _connectedDevices.Remove(device);

            // The matching channels are copied to an array first so sessions end and ports are
            // released for the same fixed set.
            Channel[] channels = _connectedChannels
                .Where(c => c.Device.LoginId.Equals(device.LoginId))
                .ToArray();
            for (int i = 0; i < channels.Length; i++)
            {
                _videoSessionTracker.EndSession(
                    channels[i].Id.ToString()
                );
            }

            device.RecordingSelected = false;

            foreach (var channel in channels)
            {
                channel.RecordingSelected = false;
                int[] connectedPorts = channel.ConnectedPorts.ToArray();

                for (int j = 0; j < connectedPorts.Length; j++)
                {
                    var port = connectedPorts[j];
                    var component = _componentService.GetComponentForPort(port);

                    // Each port's stream is released on a posted work item, so the method moves on
                    // to logout without waiting for it.
                    ParallelHelper.Post(() => ProcessStreamInComponent(device, component, port));
                }
            }

            // Audio and streams are stopped before CLIENT_Logout, while the login handle is still
            // valid.
            StopAudioBidirectional(device, true);

            NetSDKNative.CLIENT_Logout(device.LoginId);

            // A direct P2P connection also owns a local tunnel port, which is closed only after
            // the SDK logout.
            if (device.ConnectionType == Connection.DirectP2P)
            {
                await CloseTunnelPortP2P(device);
            }

            // Zeroing the handle last means a second call skips the whole block, and teardown
            // above still sees the old handle.
            device.LoginId = nint.Zero;
            device.ConnectionType = Connection.NULL;
        }
    }

#if OTHER_VERSION // needs an image processing service the class lacks; nothing calls it (README)
    [UsedImplicitly]
    public async Task SetFishEyeParameters(
        int sdkPort,
        FisheyeVisualization visualization,
        FisheyePosition position = FisheyePosition.FisheyeCeiling
    )
    {
        // Port 0 is treated as no open play port, so nothing is set.
        if (sdkPort == 0)
            return;

        // A wall mount keeps only wall views; any other view falls back to FisheyeWall1O.
        if (position == FisheyePosition.FisheyeWall && !visualization.ToString().ToLower().Contains("wall"))
            visualization = FisheyeVisualization.FisheyeWall1O;

        // Ceiling and ground mounts reject wall views and set Original instead.
        if ((position == FisheyePosition.FisheyeCeiling || position == FisheyePosition.FisheyeGround) &&
            visualization.ToString().ToLower().Contains("wall"))
            visualization = FisheyeVisualization.Original;

        DispatcherPriority DispatcherPriority = DispatcherPriority.Render;

        var component = _componentService.GetComponentForPort(sdkPort);
        if (component == null)
        {
            Log.Error("Could not find component for SDK port.");
            return;
        }

        CreateSetFishEyeInfoCallBack(sdkPort);

        FISHEYE_OPTPARAM fisheyeParam = default;
        fisheyeParam.mainMountMode = position;
        fisheyeParam.mainCalibrateMode = visualization;

        // The distortion window is set up only the first time a port is seen; later calls start
        // from the stored parameters.
        if (!_connectedFisheye.ContainsKey(sdkPort))
        {
            await Dispatcher.UIThread.InvokeAsync(() => _imageProcessingService.SetDistortionWindowAsync(position),
                DispatcherPriority);
        }
        else
        {
            // The stored struct is reused, with the requested position and view applied to it.
            _connectedFisheye.TryGetValue(sdkPort, out fisheyeParam);
            fisheyeParam.mainMountMode = position;
            fisheyeParam.mainCalibrateMode = visualization;
        }

        // Both tune calls run on the UI thread at Render priority and are awaited in order.
        await Dispatcher.UIThread.InvokeAsync(() => _imageProcessingService.SetPreciseFisheyeTunePosition(
            position,
            visualization),
        DispatcherPriority);
        await Dispatcher.UIThread.InvokeAsync(() => _imageProcessingService.SetWallCalibrateMode(
            position,
            visualization),
        DispatcherPriority);

        CreateDrawCallback(sdkPort, visualization);

        // The port is recorded only after the callbacks and UI setup, so a failure before this
        // point leaves it unregistered.
        if (!_connectedFisheye.ContainsKey(sdkPort))
            _connectedFisheye.TryAdd(sdkPort, fisheyeParam);

        // The digital zoom is reset before the new dewarp mode is applied.
        ResetDigitalZoom(sdkPort);

        var isSuccessful = PlaySDKNative.PLAY_OptFisheyeParams(sdkPort, FISHEYE_OPERATETYPE.FISHEYE_SET, ref fisheyeParam);
        // On failure the PlaySDK error code is logged and raised as a FisheyeException.
        if (!isSuccessful)
        {
            var error = PlaySDKNative.LastErrorCode;
            var fisheyeException = new FisheyeException(error, null);

            Log.Error("Error while Setting Fisheye Parameters: {0}", error);
            throw fisheyeException;
        }
    }
#endif
}
