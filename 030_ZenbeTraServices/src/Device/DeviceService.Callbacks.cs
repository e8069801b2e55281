/*
 * Connects native callbacks from the camera network SDK and the play SDK to the app's video grid
 * components, and handles disconnection, reconnection timing, port linking and usage metrics.
 * Native callbacks look up a port or component for a handle in shared maps such as _sdkPorts,
 * _componentForPort and _connectedFisheye. They then either feed data to the play SDK or post UI
 * changes through ParallelHelper. EnqueueDisconnectionSignal drops repeated signals for the same
 * device id before taking a device offline. A channel timer queues devices for reconnection once a
 * single-view component has shown no signal for more than 30 seconds.
 */
using ConnectionStatus = ZenbeTra.Models.Enums.ConnectionStatus;
using ZenbeTra.Core.Extension;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Avalonia.Media.Imaging;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using DynamicData.Kernel;
using static ZenbeTra.Core.Constants;
using ZenbeTra.Core.Extension;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Dialogs;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Toast;
using ZenbeTra.Services.User;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ZenbeTra.Services.Device;

public partial class DeviceService : IDeviceService
{
    private bool GetFreePort(out int port)
    {
        // The lock makes the play SDK's free-port query run on one thread at a time.
        lock (_portLock)
            return PlaySDKNative.PLAY_GetFreePort(out port);
    }

    private async Task<bool> Reconnect(Models.Device device)
    {
        // If device info can't be read, ReTryReconnection decides the result. Otherwise a device
        // that Disconnect left Stopped goes back to Automatic and is marked online. Any exception
        // shows the localized play error toast on a background task and returns false.
        try
        {
            if (!GetDeviceInfo(device)) return await ReTryReconnection(device);
            if (device.ConnectionType == Connection.Stopped) device.ConnectionType = Connection.Automatic;
            device.IsDeviceOnline = true;
            return true;
        }
        catch (Exception)
        {
            _ = Task.Run((() => _toastService.Show(Localizer.Instance["ErrorPlay"])));
            return false;
        }
    }

    private async Task Disconnect(Models.Device device)
    {
        // The device is marked Reconnecting and offline before its channels are touched.
        device.ConnectionStatus = ConnectionStatus.Reconnecting;
        device.IsDeviceOnline = false;
        // The current ConnectionType is copied to LastConnectionType before it is set to
        // Stopped.
        device.LastConnectionType = device.ConnectionType;
        device.ConnectionType = Connection.Stopped;
        // This query is lazy. The ToList in the loop takes a snapshot of the channels that belong
        // to this exact device instance.
        IEnumerable<Channel> deviceChannels = _connectedChannels.Where((c => c.Device == device));
        try
        {
            // For each channel, the status goes to NoVideo, live view is cleared and its recording
            // ports are stopped. An InvalidOperationException anywhere in the loop ends it
            // silently, so any later channels are left unchanged.
            foreach (Channel channel in deviceChannels.ToList())
            {
                channel.Status = ComponentStatus.NoVideo;
                channel.IsOnLiveView = false;
                var recordingPortCount = channel.RecordingPorts?.Count() ?? 0;
                if (recordingPortCount > 0 && channel.RecordingPorts != null)
                    foreach (int port in channel.RecordingPorts)
                        if (!await StopRecording(port))
                            CancelRecording(port);

                // The component update is posted through ParallelHelper instead of running inline.
                // It finds the first component whose current connection uses this channel and does
                // nothing if there is none.
                ParallelHelper.Post((() =>
                {
                    IVideoGridItem? component = _componentForPort.Values
                        .FirstOrDefault((c => c.CurrentConnection.Channel == channel));
                    if (component == null) return;
                    component.CurrentVisualization.Status = ComponentStatus.NoVideo;
                    component.Refresh();
                }));
            }
        }
        catch (InvalidOperationException)
        {
        }
    }

    public void EnqueueDisconnectionSignal(Models.Device device)
    {
        // Entries are keyed by device Id and stay in _disconnectionDevices until
        // ProcessDisconnectionQueue removes them. Until then, further signals for that id return
        // here without starting another Disconnect.
        if (!_disconnectionDevices.TryAdd(device.Id, device)) return;
        _ = Task.Run((() => Disconnect(device)));
    }

    private async Task ProcessDisconnectionQueue()
    {
        // The semaphore lets only one caller drain the queue at a time, and the finally block
        // always releases it.
        await _disconnectionSemaphore.WaitAsync();
        try
        {
            // The outer while loop checks the count again after each pass. Devices added while a
            // pass runs are disconnected before the semaphore is released.
            while (_disconnectionDevices.Count() > 0)
                foreach (var keyValuePair in _disconnectionDevices)
                {
                    // If another thread removed the entry first, device is null and the entry is
                    // skipped.
                    _disconnectionDevices.TryRemove(keyValuePair.Key, out Models.Device? device);
                    if (device != null)
                    {
                        Console.WriteLine("Processando desconexão: " + device.Id);
                        await Disconnect(device);
                    }
                }
        }
        finally
        {
            _disconnectionSemaphore.Release();
        }
    }

    public void SearchRoguePorts()
    {
        // A port is rogue when its key differs from the SDKPort of the component it maps to.
        // Playback components are excluded. For example, key 5 mapped to a component whose SDKPort
        // is 7 leads to StopChannel(5, true).
        KeyValuePair<int, IVideoGridItem>[] roguePorts = _componentForPort
            .Where((pair => pair.Key != pair.Value.CurrentConnection.SDKPort && pair.Value.ViewType != ViewType.Playback)).ToArray();
        if (!roguePorts.Any()) return;
        Log.Warning("Found {0} ports that didn't fit their components. Closing channels.", roguePorts.Count());
        foreach (KeyValuePair<int, IVideoGridItem>  keyValuePair in roguePorts)
            StopChannel(keyValuePair.Key, true);
    }

    private bool CanProceed(nint deviceId)
    {
        // This is a per-device throttle with a 2000 ms window. The timestamp changes only when a
        // call is accepted. For calls at 0, 1500 and 2100 ms, the call at 0 passes, 1500 fails
        // because the stored time stays 0, and 2100 passes.
        DateTime utcNow = DateTime.UtcNow;
        if (_lastCallTimes.TryGetValue(deviceId, out DateTime lastCallTime))
        {
            double totalMilliseconds = (utcNow - lastCallTime).TotalMilliseconds;
            if (totalMilliseconds < 2000.0)
                return false;
        }

        _lastCallTimes[deviceId] = utcNow;
        return true;
    }

    private void ShowToastDisconnect(Models.Device device)
    {
        // Because of short-circuit evaluation, CanProceed runs only for devices still online. An
        // offline device therefore never uses up the throttle window, which is keyed by
        // LoginIdValid.
        if (!device.IsDeviceOnline || !CanProceed(device.LoginIdValid)) return;
        _ = Task.Run((() => _toastService.Show(string.Format(Localizer.Instance["DeviceDisconnected"], device?.Name))));
    }

    private void OnSnapshot(nint lLoginID, nint pBuf, uint RevLen, uint EncodeType, uint CmdSerial,
        nint dwUser)
    {
        // CmdSerial selects the pending request in _snapshotCallbacks. Serials with no pending
        // request are ignored.
        if (!_snapshotCallbacks.ContainsKey(CmdSerial)) return;
        var byteCount = (int)RevLen;
        var snapshotBytes = new byte[byteCount];
        // RevLen bytes are copied from the native buffer into a managed array. The stream is
        // disposed when the method returns, so SnapshotImage has to finish reading it in its
        // constructor.
        Marshal.Copy(pBuf, snapshotBytes, 0, byteCount);
        using var ms = new MemoryStream(snapshotBytes);
        IImage? image = new SnapshotImage(ms);
        _snapshotCallbacks[CmdSerial].Item2(image);
        // Removing the entry after the call means each serial's callback runs once.
        _snapshotCallbacks.Remove(CmdSerial);
    }

    private void OnRealData(nint lRealHandle, uint dwDataType, nint pBuffer, uint dwBufSize, nint param,
        nint dwUser)
    {
        // Only data type 0 with a non-empty buffer, for a handle present in _sdkPorts, is passed
        // on to the play SDK.
        if (dwDataType != 0U || dwBufSize <= 0U || !_sdkPorts.ContainsKey(lRealHandle)) return;
        try
        {
            var index = _sdkPorts[lRealHandle];
            // PlayControl is called before the attempt check, so a buffer the SDK keeps refusing
            // gets 32 calls with 31 sleeps of 2 ms, about 62 ms in total. After that it is dropped
            // without logging.
            for (var attempt = 0; !PlayClient.PlayControl(PLAY_COMMAND.INPUTDATA, index, pBuffer, dwBufSize) && attempt <= 30; ++attempt)
                Thread.Sleep(2);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Crashed while updating Real Data");
        }
    }

    private void OnDownloadPos(nint lPlayHandle, uint dwTotalSize, uint dwDownLoadSize,
        nint dwUser)
    {
    }

    private void OnIvsData(nint pIVSBuf, long nIVSType, long nIVSBufLen, long nFrameSeq, nint pReserved,
        nint pUserData)
    {
        switch (nIVSType)
        {
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 10:
                break;
            case 11:
                break;
            case 12:
                break;
            case 13:
                break;
            case 14:
                break;
            case 15:
                break;
            case 16:
                break;
            case 17:
                break;
            case 18:
                break;
            case 19:
                break;
            case 20:
                break;
            case 21:
                break;
            case 22:
                break;
            case 23:
                break;
            case 24:
                break;
        }
    }

    private int OnData(nint lRealHandle, uint dwDataType, nint pBuffer, uint dwBufSize,
        nint intPtr)
    {
        // Unlike OnRealData, this retries with no limit, every 100 ms, until the play SDK takes
        // the buffer or the handle leaves _sdkPorts. The lock is released during each sleep so
        // other threads can remove the handle and end the loop. The method returns 1 in every
        // case.
        if (dwDataType == 0U)
        {
            var done = false;
            while (!done)
            {
                lock (_playLock)
                {
                    if (_sdkPorts.TryGetValue(lRealHandle, out int port))
                        done = PlayClient.PlayControl(PLAY_COMMAND.INPUTDATA, port, pBuffer, dwBufSize);
                    else
                        done = true;
                }

                if (!done)
                    Thread.Sleep(100);
            }
        }

        return 1;
    }

    private void OnDraw(int nPort, nint hDc, int nUser)
    {
        // Drawing runs only with a real device context, the DWarping feature enabled and an entry
        // for this port in _connectedFisheye. Any exception, including a failed lookup in
        // _fisheyeDrawingData, is logged under the method name.
        if (hDc == IntPtr.Zero || !Features.DWarping) return;
        try
        {
            if (!_connectedFisheye.ContainsKey(nPort)) return;
            FisheyeDrawingData fisheyeDrawingData = _fisheyeDrawingData[nPort];
            if (fisheyeDrawingData == null) return;
            DrawFisheyeRegion(hDc, new FISHEYE_OPTPARAM(), fisheyeDrawingData);
        }
        catch (Exception ex)
        {
            Log.Error(ex, nameof(OnDraw));
        }
    }

    public void OnEncodeChange(int nPort, nint pUserData)
    {
    }

    public void OnFileRefDone(int nPort, bool bIndexCreated, int nUser)
    {
    }

    private void OnEndFile(int nPort, int nUser)
    {
        // The current record of the component on this port is flagged as end-of-file on posted
        // work. Nothing happens if the port is unmapped or the component has no record.
        if (!_componentForPort.TryGetValue(nPort, out IVideoGridItem? byPort)) return;
        ParallelHelper.Post((() =>
        {
            var currentRecord = byPort?.CurrentRecord;
            if (currentRecord == null) return;
            currentRecord.IsEndFile = true;
        }));
    }

    private void OnSetFishEye(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY,
        uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData)
    {
        // Only a component already flagged as fisheye and fisheye-active is updated. A radius of 0
        // then clears IsFisheye and stops the update.
        ParallelHelper.Post((() =>
        {
            IVideoGridItem videoGridItem = _componentService.GetComponentForPort(nPort);
            if (videoGridItem == null || !videoGridItem.CurrentVisualization.IsFisheye ||
                !videoGridItem.CurrentVisualization.IsFisheyeActive)
                return;

            videoGridItem.CurrentVisualization.IsFisheye = wRadius > 0;
            if (!videoGridItem.CurrentVisualization.IsFisheye ||
                !videoGridItem.CurrentVisualization.IsFisheyeActive) return;

            // New values are merged into the stored parameters for the port, or into a default set
            // on first use. The result is saved back before it is applied through the play SDK.
            FISHEYE_OPTPARAM optParam = !_connectedFisheye.ContainsKey(nPort)
                ? new FISHEYE_OPTPARAM()
                : _connectedFisheye[nPort];
            optParam = SetParameters(wRadius, wCircleX, wCircleY, widthRatio, heightRatio, optParam);
            _connectedFisheye[nPort] = optParam;
            PlaySDKNative.PLAY_OptFisheyeParams(nPort, FISHEYE_OPERATETYPE.SET_PARAMS, ref optParam);
        }));
    }

    private static FISHEYE_OPTPARAM SetParameters(ushort wRadius, ushort wCircleX, ushort wCircleY,
        uint widthRatio, uint heightRatio, FISHEYE_OPTPARAM optParam)
    {
        // The update applies only if all three new values are nonzero and each one differs from
        // the stored value. With a stored origin of (100,100), radius 50, and new values of
        // (100,120,60), originX matches, so nothing changes. That includes the stream size, which
        // is updated only inside this branch.
        if (wCircleX > 0 && wCircleY > 0 && wRadius > 0 && optParam.originX != wCircleX &&
            optParam.originY != wCircleY && optParam.radius != wRadius)
        {
            optParam.originX = wCircleX;
            optParam.originY = wCircleY;
            optParam.radius = wRadius;
            if (optParam.mainStreamSize.w != widthRatio || optParam.mainStreamSize.h != heightRatio)
            {
                optParam.mainStreamSize.w = (int)widthRatio;
                optParam.mainStreamSize.h = (int)heightRatio;
            }
        }

        return optParam;
    }

    public bool SetVideoEffect(int sdkPort, VisualEffect visualEffect)
    {
        if (visualEffect == null) return false;
        // ConvertRange maps each 0–100 UI value into the play SDK's 0–128 color range.
        COLOR_STRUCT data = new COLOR_STRUCT
        {
            pBrightness = visualEffect.Brightness.ConvertRange(0, 100, 0, 128),
            pContrast = visualEffect.Contrast.ConvertRange(0, 100, 0, 128),
            pHue = visualEffect.Hue.ConvertRange(0, 100, 0, 128),
            pSaturation = visualEffect.Saturation.ConvertRange(0, 100, 0, 128)
        };
        if (PlayClient.PlayControl(PLAY_COMMAND.SETCOLOR, sdkPort, 0U, ref data)) return true;
        Log.Warning("Unable to set video settings on port {0}.", sdkPort);
        return false;
    }

    public VisualEffect GetVideoEffect(int sdkPort)
    {
        VisualEffect visualEffect = new VisualEffect();
        COLOR_STRUCT data = new COLOR_STRUCT();
        // When the read fails, a warning is logged and the newly built VisualEffect is returned.
        // Only a successful read converts the four values back from 0–128 to 0–100.
        if (!PlayClient.PlayControl(PLAY_COMMAND.GETCOLOR, sdkPort, 0U, ref data))
        {
            Log.Warning("Unable to get video settings on port {0}.", sdkPort);
            data.pHue = 64;
            data.pSaturation = 64;
            data.pContrast = 64;
            data.pBrightness = 64;
        }
        else
        {
            visualEffect.Hue = data.pHue.ConvertRange(0, 128, 0, 100);
            visualEffect.Saturation = data.pSaturation.ConvertRange(0, 128, 0, 100);
            visualEffect.Contrast = data.pContrast.ConvertRange(0, 128, 0, 100);
            visualEffect.Brightness = data.pBrightness.ConvertRange(0, 128, 0, 100);
        }

        return visualEffect;
    }

    public void Cleanup()
    {
        // Every playback session is paused on both the network side and the play side before
        // CLIENT_Cleanup shuts down the network SDK.
        foreach (KeyValuePair<nint, int> sdkPortsPlayback in _sdkPortsPlayback)
        {
            NetSDKNative.CLIENT_PausePlayBack(sdkPortsPlayback.Key, false);
            PlaySDKNative.PLAY_Pause(sdkPortsPlayback.Value, 0U);
        }

        NetSDKNative.CLIENT_Cleanup();
    }

    public NetworkStats GetNetworkStats(int sdkport, IntPtr loginId)
    {
        // Returns null when the port has no live handle. Returns zero stats when the handle or
        // login is zero. Otherwise it returns the picture size and flux, each clamped so negative
        // SDK values become 0.
        if (!_handlers.ContainsKey(sdkport)) return null;
        IntPtr realHandle = _handlers[sdkport];
        if (realHandle == IntPtr.Zero || loginId == IntPtr.Zero) return new NetworkStats(0, 0, 0L);
        int hor = 0;
        int ver = 0;
        PlaySDKNative.PLAY_GetPictureSize(sdkport, ref hor, ref ver);
        long stat = NetSDKNative.CLIENT_GetStatiscFlux(loginId, realHandle);
        return new NetworkStats(Math.Max(0, hor), Math.Max(0, ver), Math.Max(0L, stat));
    }

    public void LinkPortToDevice(int sdkport, IVideoGridItem component)
    {
        if (_componentForPort.ContainsKey(sdkport))
        {
            // Linking the same component again does nothing. If another component holds this port
            // and that component's own SDKPort is different, its channel is stopped and the entry
            // is removed so TryAdd can succeed. For example, port 3 held by a component on port 8
            // leads to StopChannel(8, true) and then the new link. If the existing component's
            // SDKPort equals sdkport, TryAdd fails and the existing mapping stays.
            if (_componentForPort[sdkport] == component) return;
            int componentPort = _componentForPort[sdkport].CurrentConnection.SDKPort;
            if (componentPort != sdkport)
            {
                Log.Warning("Linking port: Component was already connected to port {0}", componentPort);
                StopChannel(componentPort, true);
                _componentForPort.TryRemove(sdkport, out IVideoGridItem? _);
            }
        }

        _componentForPort.TryAdd(sdkport, component);
    }

    public void UnlinkPortFromDevice(int sdkport, IVideoGridItem component)
    {
        if (_componentForPort == null || !_componentForPort.ContainsKey(sdkport)) return;
        // The mapping is removed only when the mapped component's SDKPort matches sdkport or is 0
        // or less. On a mismatch, a warning is logged and the mapping stays.
        int componentPort = _componentForPort.Where((c => c.Key == sdkport)).Select((c => c.Value.CurrentConnection.SDKPort)).FirstOrDefault();
        if (componentPort > 0 && componentPort != sdkport)
        {
            Log.Warning("Trying to unlink port: Expected port {0} was different from component port {1}", sdkport, componentPort);
        }
        else
        {
            if (_componentForPort == null || !_componentForPort.ContainsKey(sdkport)) return;
            _componentForPort.TryRemove(sdkport, out IVideoGridItem? _);
        }
    }

    private void OnTimerElapsedTimeRelayMetrics(object sender, ElapsedEventArgs e)
    {
        Log.Info("Envio de metricas Hora : " + DateTime.UtcNow);
        SendMetrics();
    }

    public void FinalizeAllSessionsAndSendReport()
    {
        // All sessions are ended first so sessions still open count as closed in this report.
        _videoSessionTracker.EndAllSessions();
        SendMetrics();
    }
    private void SendMetrics()
    {
        // Order of steps: rate-limit gate, close expired sessions, update P2P sessions, reset and
        // return if nothing closed, compute totals, then send. Metrics are reset only after a send
        // to a current user whose type isn't Null and who has settings, so without such a user
        // they carry over to the next run. ReleaseSending runs in finally on every path, including
        // the rate-limited return.
        try
        {
            if (!_videoSessionTracker.CanSend)
            {
                Log.Info("Rate limit aplicado");
                return;
            }

            _videoSessionTracker.CloseExpiredSessions();

            _videoSessionTracker.UpdateP2PSessions();
            if (!_videoSessionTracker.HasClosedSession)
            {
                Log.Info("Nenhuma sessão de vídeo aberta");
                _videoSessionTracker.ResetMetrics();
                return;
            }

            _videoSessionTracker.CalculateTotalCompletedSessions();
            VideoUsageTelemetry? videoUsageTelemetry = _videoSessionTracker.SendMetricsAsync();

            if (videoUsageTelemetry != null)
            {
                if (_userService.GetCurrentUser() is { } user &&
                    user.Type != UserType.Null && user.Settings != null &&
                    user.Settings.Language.ToString() is not null)
                {
                    _analyticsService.SendTimeRelayOrP2pInfo(user.Type.ToString(),
                        user.Settings.Language.ToString(), videoUsageTelemetry);

                    _videoSessionTracker.ResetMetrics();
                }
            }
        }
        catch (Exception ex) 
        {
            Log.Error(ex, ex.Message);
        }
        finally
        {
            _videoSessionTracker.ReleaseSending();
        }
    }

    private async void OnTimerElapsedChannel(object sender, ElapsedEventArgs e)
    {
        try
        {
            // The work runs through ParallelHelper.InvokeAsync. Because this is an async void
            // timer handler, exceptions are caught and logged here.
            await ParallelHelper.InvokeAsync((() =>
            {
                List<IVideoGridItem> list = _componentService.GetAllComponentsConcurrent().ToList();
                // Non-search components showing NoSignal while disconnected have their channel
                // timestamp dropped.
                foreach (IVideoGridItem component in _componentService.GetAllComponents()
                             .Where((c => c.ViewType != ViewType.Search))
                             .ToList())
                {
                    if (component.CurrentVisualization.Status != ComponentStatus.NoSignal) continue;
                    Channel channel = component.CurrentConnection.Channel;
                    if (channel != null && !component.CurrentConnection.IsConnected)
                        _timeStatusChannel.RemoveIfContained(channel.Id.ToString());
                }

                foreach (IVideoGridItem gridItem in list)
                {
                    Channel channel = gridItem.CurrentConnection.Channel;
                    if (channel == null) continue;
                    // Connected components are skipped only while the reconnection queue is empty.
                    // Only Single-view components of a known connected device are timed.
                    if (gridItem.CurrentConnection.IsConnected && _reconnectionDevices.Count == 0) continue;
                    string deviceId = channel.DeviceId;
                    int id = channel.Id;
                    Models.Device? device =
                        _connectedDevices.Find((c => c.Id == deviceId));
                    if (device == null || gridItem.CurrentVisualization.ViewType !=
                        ViewType.Single)
                        continue;
                    DateTime timeStamp;
                    // The first time a channel is seen, its timestamp is recorded. If it is first
                    // seen at t=0 s and the timer fires again at t=31 s, 31 > 30, so the timestamp
                    // is removed and the device is queued unless a device with the same Serial is
                    // already queued. A later tick starts timing again.
                    if (!_timeStatusChannel.TryGetValue(id.ToString(), out timeStamp))
                    {
                        _timeStatusChannel[id.ToString()] = DateTime.Now;
                        continue;
                    }

                    double totalSeconds = (DateTime.Now - timeStamp).TotalSeconds;
                    // Tempo sem sinal passa 30s adiciona na lista de reconexão
                    if (!(totalSeconds > 30.0) ||
                        !_timeStatusChannel.Remove(id.ToString(), out DateTime _) ||
                        !_reconnectionDevices.All((d => d.Serial != device.Serial))) continue;
                    _reconnectionDevices.Enqueue(device);
                }
            }));
            // ProcessReconnectionQueue starts on a background task only when at least one device
            // is waiting.
            if (_reconnectionDevices.Count <= 0) return;
            _ = Task.Run((async () => await ProcessReconnectionQueue()));
        }
        catch (Exception ex)
        {
            Log.Error("Reconnection Process", ex.Message);
        }
    }
}
