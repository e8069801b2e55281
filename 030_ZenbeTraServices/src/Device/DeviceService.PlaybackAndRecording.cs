using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.Graphics.Platform;
using IImage = Microsoft.Maui.Graphics.IImage;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using Newtonsoft.Json;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Toast;
using ZenbeTra.Services.User;
using ZenbeTra.WebRecording;
using VVEye.Libt2u;
using static Dahua.PlaySDK.PlaySDKNative;
using ChannelInfoDto = ZenbeTra.Web.DTO.ChannelInfoDto;
using DeviceInfoDto = ZenbeTra.Web.DTO.DeviceInfoDto;
using Timer = System.Timers.Timer;

namespace ZenbeTra.Services.Device;

public partial class DeviceService : IDeviceService
{
        /// <summary>
        /// Runs on each timer tick. Copies per-port network stats into each active component and,
        /// on the first tick that shows a decoded frame, moves the tile to Connected. Any exception
        /// is logged and swallowed, so one bad component stops the rest of this tick but not later
        /// ticks.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                // ToList takes a snapshot, so components added or removed while the loop runs do
                // not change the collection being enumerated.
                foreach (var component in _componentService.GetAllActiveComponents().ToList())
                {
                    if (component.ViewType == ViewType.Event) //Skips the video event, because it doesn't have a live view
                    {
                        continue;
                    }

                    if (component.CurrentConnection?.Channel?.Device != null)
                    {
                        // A missing connection falls back to port 0 and login 0. GetNetworkStats
                        // is expected to return null for these, and the loop then skips the
                        // component.
                        int sdkPort = component.CurrentConnection?.SDKPort ?? 0;
                        nint loginId = component.CurrentConnection?.Channel?.Device?.LoginId ?? 0;
                        
                        NetworkStats networkStats = GetNetworkStats(sdkPort, loginId);
                        // A null result means no stats for this port yet. The component keeps its
                        // previous BaudRate, Width and Height.
                        if (networkStats == null)
                        {
                            continue;
                        }
                        
                        component.CurrentData.BaudRate = networkStats.BaudRate;
                        component.CurrentData.Width = networkStats.Width;
                        component.CurrentData.Height = networkStats.Height;
                        // Width greater than zero is taken as proof that video is arriving. The
                        // Rendering flag makes the block below run only once per connection: it is
                        // set to true inside the posted action, and every later tick skips it
                        // until something else clears the flag.
                        if (networkStats.Width > 0 && !component.CurrentData.Rendering)
                        {
                            // The state change runs on the UI dispatcher at MaxValue priority
                            // because it changes bound visualization properties.
                            ParallelHelper.Post(() =>
                            {
                                // The tile may have been closed between the tick and this
                                // dispatch. In that case nothing changes, and Rendering also stays
                                // false.
                                if (!component.CurrentVisualization.Active)
                                {
                                    return;
                                }

                                // The tile is promoted to Connected only from Connecting or
                                // Disconnected, so any other status already set on the tile is not
                                // overwritten.
                                if (component.CurrentVisualization.Status != ComponentStatus.Connecting && component.CurrentVisualization.Status != ComponentStatus.Disconnected)
                                {
                                    return;
                                }

                                component.CurrentVisualization.Status = ComponentStatus.Connected;

                                // Session tracking is posted separately, so it runs after the
                                // status change. P2P passes true and St2 passes false. Any other
                                // connection type starts no session.
                                ParallelHelper.Post(() =>
                                {
                                    if (component.CurrentConnection.Channel.Device.ConnectionType == Connection.P2P)
                                    {
                                        _videoSessionTracker.StartSession(component.CurrentConnection.Channel.Id.ToString(),true);
                                    }

                                    if (component.CurrentConnection.Channel.Device.ConnectionType == Connection.St2)
                                    {
                                        _videoSessionTracker.StartSession(component.CurrentConnection.Channel.Id.ToString(), false);
                                    }
                                });

                                // Rendering is set only after the status and guard checks have
                                // passed. If a guard returned early, a later tick tries again.
                                component.CurrentData.Rendering = true;

                                if (component.ViewType == ViewType.LiveView && component.CurrentConnection?.Channel != null)
                                {
                                    component.CurrentConnection.Channel.IsOnLiveView = true;
                                }else if (component.ViewType == ViewType.Record && component.CurrentConnection?.Channel != null)
                                {
                                    component.CurrentConnection.Channel.IsOnRecordView = true;
                                }
                                // calc the new aspect ratio
                                double aspectRatio = (double)component.CurrentData.Width /
                                                     component.CurrentData.Height;

                                // The native ratio is width / height from the stats. For example,
                                // 1920 / 1080 gives about 1.777 and 704 / 576 gives about 1.222. A
                                // Height of 0 with Width > 0 gives Infinity, not an exception,
                                // because this is double division.
                                component.CurrentVisualization.NativeAspectRatio = aspectRatio;
                                if (component.AspectRatio == AspectRatio.Nativo169)
                                {
                                    // Nativo169 replaces the measured ratio with the fixed value
                                    // 1.4666.
                                    component.CurrentVisualization.NativeAspectRatio = 1.4666;
                                }

                                // Automatico is resolved once, from the user's VideoProportion
                                // setting: Normal maps to Nativo43 and anything else maps to
                                // Nativo169. After this the tile no longer reads as Automatico.
                                // .Result blocks the UI thread until the settings task completes.
                                if (component.AspectRatio == AspectRatio.Automatico)
                                {
                                    component.AspectRatio =
                                        _userService.GetSettings().Result.VideoProportion ==
                                        VideoProportion.Normal
                                            ? AspectRatio.Nativo43
                                            : AspectRatio.Nativo169;
                                }
                            }, DispatcherPriority.MaxValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An unknown error occurred while trying to update the components' data.");
            }
        }

        public bool SnapPicture(Channel channel, Action<IImage> callback)
        {
            // Each request gets a new serial, and the pair (channel, callback) is stored under it.
            // The snapshot handler uses CmdSerial to find which callback the returned picture
            // belongs to, so serials must not repeat while a request is pending.
            var currentSerial = ++this._snapshotSerial;
            var snapParams = new NET_SNAP_PARAMS
                {
                    Channel = channel.Index,
                    Quality = 4, // hight
                    ImageSize = 0, // QCIF, AUTO_ADJUST
                    mode = 0, // request frame
                    InterSnap = 0, // Image interval, 0: continuously snapshot 1: interval 2s snapshot
                    CmdSerial = currentSerial
                }
                ;
            // The callback is registered before the SDK call so that a fast reply can still find
            // its entry.
            _snapshotCallbacks.Add(currentSerial, (channel, callback));
            // The return value of the SDK call is ignored, and this method always returns true. A
            // request the device never answers leaves its entry in _snapshotCallbacks.
            NetSDKNative.CLIENT_SnapPictureEx(channel.Device.LoginId, ref snapParams, nint.Zero);
          
            return true;
        }

        /// <summary>
        /// Takes a local snapshot of what the PlaySDK port is currently showing, writing it to
        /// path. The last argument selects the image format passed to PLAY_CatchPicEx.
        /// </summary>
        public bool SnapPicture(int sdkport, string path)
        {
            return PLAY_CatchPicEx(sdkport, path, 1);
        }

        /// <summary>
        /// Starts saving the raw stream of an already connected port to path. Returns false for
        /// port 0, or for a port that no connected channel owns.
        /// </summary>
        public async Task<bool> StartRecording(int sdkPort,
            string
                path)
        {
            return await Task.Run(() =>
            {
                if (sdkPort == 0)
                {
                    return false;
                }

                // Only the first channel that lists this port in ConnectedPorts is used.
                var channel = _connectedChannels.FirstOrDefault(c => c.ConnectedPorts.Contains(sdkPort));
                if (channel == null)
                {
                    return false;
                }

                Log.Info("Starting Record channel {0} on Device {1}", channel.Index, channel.Device.Serial);

                // _handlers must hold an entry for sdkPort, otherwise the indexer throws inside
                // the task.
                bool success = NetSDKNative.CLIENT_SaveRealData(_handlers[sdkPort]
                    ,
                    path); // we need to use the SDK handler, because the video can be played through PlaySDK or GetNextHandler
                if (success)
                {
                    // The tile flag is set on the UI dispatcher. The channel bookkeeping is set
                    // right away on the worker thread, so the two can briefly differ.
                    ParallelHelper.Post(() =>
                    {
                        var component = _componentService.GetComponentForPort(sdkPort);
                        component.CurrentVisualization.IsRecording = true;
                    });
                    channel.IsRecording = true;
                    // RecordingPorts lets several tiles record the same channel. The channel
                    // counts as recording while at least one port is listed.
                    channel.RecordingPorts.Add(sdkPort);
                }

                return success;
            });
        }

        /// <summary>
        /// Stops a recording started by StartRecording. The channel is looked up by RecordingPorts,
        /// not ConnectedPorts, so a port that was never recorded returns false.
        /// </summary>
        public async Task<bool> StopRecording(int sdkPort)
        {
            return await Task.Run(() =>
            {
                if (sdkPort == 0)
                {
                    return false;
                }

                var channel = _connectedChannels.FirstOrDefault(c => c.RecordingPorts.Contains(sdkPort));
                if (channel == null)
                {
                    return false;
                }

                Log.Info("Stopping Record channel {0} on Device {1}", channel.Index, channel.Device.Serial);
                bool success = NetSDKNative.CLIENT_StopSaveRealData(_handlers[sdkPort]);
                if (success)
                {
                    ParallelHelper.Post(() =>
                    {
                        var component = _componentService.GetComponentForPort(sdkPort);
                        // The tile may already be gone by the time this runs, so it is
                        // null-checked here, unlike in StartRecording.
                        if (component?.CurrentVisualization != null)
                        {
                            component.CurrentVisualization.IsRecording = false;
                        }
                    });
                    channel.RecordingPorts.Remove(sdkPort);
                    // IsRecording is recomputed from the remaining ports. For example, with ports
                    // 3 and 5 recording, stopping 3 leaves one port and the channel still shows as
                    // recording.
                    channel.IsRecording = channel.RecordingPorts.Count > 0;
                }

                return success;
            });
        }

        /// <summary>
        /// Clears only the recording bookkeeping for the port. No SDK call is made here. This is
        /// used after the SDK stop has failed.
        /// </summary>
        public void CancelRecording(int sdkPort)
        {
            if (sdkPort == 0)
            {
                return;
            }

            var channel = _connectedChannels.FirstOrDefault(c => c.RecordingPorts.Contains(sdkPort));
            if (channel == null)
            {
                return;
            }

            // Posted to the dispatcher, so the removal happens after this method returns.
            ParallelHelper.Post(() =>
            {
                channel.RecordingPorts.Remove(sdkPort);
                channel.IsRecording = channel.RecordingPorts.Count > 0;
            });
        }
        
        
        /// <summary>
        /// Converts a recorded file by feeding it through a PlaySDK port that records to
        /// destinationPath in the given format. Returns 0 on failure or when the conversion was not
        /// started, 1 when the whole file was converted, and 2 when StopConvertFile cancelled it.
        /// Only one conversion runs at a time: the instance-wide _isConverting and _sourceFile
        /// block a second call.
        /// </summary>
        public async Task<int> ConvertFile(int sdkport, string sourcePath, string destinationPath, FileFormat format, Action<double> onProgress = null, Subject<double> subject = null)
        {
            if (_isConverting || _sourceFile != null)
            {
                return 0;
            }
            _isStopConvertFile = false;
            _isConverting = true;
            _destinationPath = destinationPath;
            _sdkPortConvertFile = 0;
            
            // A new PlaySDK port is taken for the conversion. The map links the caller's sdkport
            // to it, so StopConvertFile and IsConvertingFile can find it.
            if (!GetFreePort(out _sdkPortConvertFile))
            {
                _isConverting = false;
                return 0;
            }
            _sdkPortsConvertFile[sdkport] = _sdkPortConvertFile;

            try
            {
                _sourceFile = File.OpenRead(sourcePath);
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "Could not open file: {0}", exception.Message);
                // On an open failure the map entry is undone, so IsConvertingFile reports false
                // again.
                _sourceFile?.Close();
                _sourceFile = null;
                _isConverting = false;
                _sdkPortsConvertFile.Remove(sdkport);
                return 0;
            }
            bool success = false;
            _progress = 0;
            // The stream is opened in file mode with a 0x200000-byte (2 MiB) buffer. Play must
            // succeed before recording can start. On macOS these calls run through
            // InvokeAsyncOnMac.
            await ParallelHelper.InvokeAsyncOnMac(() =>
            {
                PLAY_SetStreamOpenMode(_sdkPortConvertFile, (UInt32)StreamMode.STREAME_FILE);
                PLAY_OpenStream(_sdkPortConvertFile, nint.Zero, 0, 0x200000);
                success = PLAY_Play(_sdkPortConvertFile, nint.Zero);
            });
            if (!success)
            {
                Log.Warning("Error Converting File {0} - Code {1}", sourcePath,
                    PlaySDKNative.LastErrorCode);
                _isConverting = false;
                _sourceFile.Close();
                _sourceFile = null;
                _sdkPortsConvertFile.Remove(sdkport);
                return 0;
            }

            // A result of 0 means recording did not start. The stream that was already opened is
            // stopped and closed before returning.
            if (PLAY_StartDataRecordEx(_sdkPortConvertFile, destinationPath, (int)format, null, nint.Zero) == 0)
            {
                await ParallelHelper.InvokeAsyncOnMac(() =>
                {
                    PLAY_Stop(_sdkPortConvertFile);
                    PLAY_CloseStream(_sdkPortConvertFile);
                });
                _isConverting = false;
                _sourceFile.Close();
                _sourceFile = null;
                _sdkPortsConvertFile.Remove(sdkport);
                return 0;
            }
        
            double fileSize = _sourceFile.Length;
            byte[] buffer = new byte[8192];
            // A single unmanaged buffer of 8192 bytes is reused for every chunk. Each chunk is
            // copied into it before being passed to PLAY_InputData.
            nint bufferPtr = Marshal.AllocHGlobal(buffer.Length);
            double totalRead = 0;
        
            // The loop ends at end of file, or when StopConvertFile clears _isConverting.
            while (_isConverting)
            {
                int read = _sourceFile.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    break;
                }
                Marshal.Copy(buffer, 0, bufferPtr, read);
                // PLAY_InputData returns false while the port's buffer is full. The same chunk is
                // retried every 10 ms until it is accepted or the conversion is stopped.
                while (!PLAY_InputData(_sdkPortConvertFile, bufferPtr, (UInt32)read) && _isConverting && !_isStopConvertFile)
                {
                    Thread.Sleep(10);
                }
                totalRead += read;
                // percent is a fraction from 0 to 1, not from 0 to 100.
                double percent = totalRead / fileSize;

                // Progress is reported only after it has moved more than 5 points. For example, a
                // 100 MB file in 8 KB chunks gives about 20 updates instead of about 12,800. The
                // subject is fed on the UI thread; onProgress runs on the current thread.
                if (percent - _progress > 0.05)
                {
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        subject?.OnNext(percent);
                    }, DispatcherPriority.Background);
                    onProgress?.Invoke(percent);
                    _progress = percent;
                }
            }

            // A cancelled run returns here. StopConvertFile has already closed the file and
            // released the port.
            if (_isStopConvertFile)
            {
                return 2;
            }

            if (!_isConverting)
            {
                return 0;
            }
            // Waits until the decode buffer and the source buffer of the port are both empty.
            // Stopping earlier would cut off the end of the converted file.
            while (PLAY_GetBufferValue(_sdkPortConvertFile, 3) + PLAY_GetSourceBufferRemain(_sdkPortConvertFile) > 0)
            {
                Thread.Sleep(5);
            }
            _sourceFile.Close();
            _sourceFile = null;
            _sdkPortsConvertFile.Remove(sdkport);
            await ParallelHelper.InvokeAsyncOnMac(() =>
            {
                PLAY_StopDataRecord(_sdkPortConvertFile);
                PLAY_Stop(_sdkPortConvertFile);
                PLAY_CloseStream(_sdkPortConvertFile);
                ReleasePort(_sdkPortConvertFile);
            });
            _isConverting = false;
        
            return 1;
        }

        /// <summary>
        /// Cancels a running conversion and deletes its partial output. Returns false for port 0 or
        /// for a port with no conversion. The flags are set first, so the feed loop in ConvertFile
        /// exits with return code 2.
        /// </summary>
        public async Task<bool> StopConvertFile(int sdkport = 0)
        {
            if (sdkport == 0 || !_sdkPortsConvertFile.TryGetValue(sdkport, out var convertPort))
            {
                return false;
            }
            _isStopConvertFile = true;
            _isConverting = false;
            
            bool isCanceled = false;
            await ParallelHelper.InvokeAsyncOnMac(() =>
            {
                _sourceFile.Close();
                _sourceFile = null;
                // The && chain stops at the first SDK call that fails, so the later steps are
                // skipped and false is returned.
                isCanceled = PLAY_StopDataRecord(convertPort) && PLAY_Stop(convertPort) && PLAY_CloseStream(convertPort) && ReleasePort(convertPort);
                if (File.Exists(_destinationPath))
                {
                    File.Delete(_destinationPath);
                }
            });
            _sdkPortsConvertFile.Remove(sdkport);
            return isCanceled;
        }
        
        /// <summary>
        /// True only while ConvertFile has a map entry for this port.
        /// </summary>
        public bool IsConvertingFile(int sdkport = 0)
        {
            return sdkport != 0 && _sdkPortsConvertFile.TryGetValue(sdkport, out _);
        }

        /// <summary>
        /// Stops the recording on a port and renames the saved file. In path, the token "[replace]"
        /// becomes a 14-digit timestamp in the form yyyyMMddHHmmss. Both paths are relative to
        /// VideosPath.
        /// </summary>
        public async Task StopRecording(int sdkPort,
            string
                path)
        {
            // A failed stop shows an error toast and clears the bookkeeping with CancelRecording,
            // so the port is not left marked as recording.
            if (!await StopRecording(sdkPort))
            {
                _toastService.Show(string.Format(Localizer.Instance["File.NoNameNotSaved"]),
                    5,
                    MessageType.Error
                );
                CancelRecording(sdkPort);
                return;
            }
            // With no path there is nothing to rename and no success toast is shown.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            string old = path;
            string novo = path.Replace("[replace]", DateTime.Now.ToString("yyyyMMddHHmmss"));

            var settings = await _userService.GetSettings();
            // The separator is the one of the current platform.
            string origem = settings.VideosPath +
                         Path.DirectorySeparatorChar + old;
            string novonome = settings.VideosPath +
                         Path.DirectorySeparatorChar + novo;

            FileInfo arquivoVideo = new FileInfo(origem);

            // A failed move is only logged. The success toast is still shown.
            try
            {
                arquivoVideo.MoveTo(novonome);
                if (origem != novonome)
                {
                    File.Delete(origem);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "StopRecording", exception.Message);
            }

            _toastService.Show(
                string.Format(Localizer.Instance["File.NoNameSaved"]),
                5,
                MessageType.Success,
                () => { OpenFile(settings.VideosPath); }
            );
        }

        /// <summary>
        /// Opens a folder in the system file browser, creating it first if it does not exist.
        /// </summary>
        public void OpenFile(string fileName)
        {
            try
            {
                if (!Directory.Exists(fileName))
                {
                    Directory.CreateDirectory(fileName);
                }

                // On macOS, a path containing spaces goes straight to shell execute rather than
                // the plain Process.Start call.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) && fileName.Contains(" "))
                {
                    Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
                    return;
                }

                Process.Start(fileName);
            }
            catch (Exception exception)
            {
                // Fallback when the first launch throws. On Windows "&" is escaped as "^&" for the
                // shell. Linux uses xdg-open and macOS uses open. On any other platform the error
                // is only logged.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    fileName = fileName.Replace("&", "^&");
                    Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    Process.Start("xdg-open", fileName);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    Process.Start("open", fileName);
                }
                else
                {
                    Log.Error(exception, "OpenFile");
                }
            }

        }

        #region Request Network devices

        /// <summary>
        /// Solicita os devices da rede conectados.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SearchNetworkDevices(Action<NetworkDevice> onDeviceFound)
        {
            // Searches every active IPv4, non-loopback interface at the same time. Each search
            // runs for a fixed 60 seconds, so the call takes about a minute however soon devices
            // answer. Returns true if at least one new device was found.
            return await Task.Run(async () =>
            {
                List<NetworkDevice> networkDevices = new List<NetworkDevice>();
                var currentDevices = await _userService.GetDevices();
                string[] addresses;
                try
                {
                    addresses = NetworkInterface
                        .GetAllNetworkInterfaces()
                        .Where(nic =>
                            nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                            nic.OperationalStatus == OperationalStatus.Up)
                        .SelectMany(nic =>
                            nic.GetIPProperties().UnicastAddresses)
                        .Where(ad => ad.Address is { AddressFamily: AddressFamily.InterNetwork })
                        .Select(ad => ad.Address.ToString()).ToArray();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error searching for interfaces: {0}", ex.Message);
                    // If the interfaces cannot be listed, the search runs on none and returns
                    // false.
                    addresses = new string[0];
                }

                Parallel.ForEach(addresses, address =>
                {
                    if (address == null)
                    {
                        return;
                    }

                    var found = 0;
                    // The SDK calls this once for each reply. Devices already found in this
                    // search, and devices the user has already saved, are skipped by serial
                    // number, so each serial is reported to onDeviceFound at most once.
                    var cbSearchDevices = new fSearchDevicesCBEx((lSearchHandle, pDevNetInfo, pUserData) =>
                    {
                        NET_DEVICE_NET_INFO_EX2 device =
                            Marshal.PtrToStructure<NET_DEVICE_NET_INFO_EX2>(pDevNetInfo);
                        lock (networkDevices)
                        {
                        if (networkDevices.Count(d => d.Serial == device.stuDevInfo.szSerialNo) > 0)
                        {
                            return;
                        }

                        if (currentDevices.Count(d => d.Serial == device.stuDevInfo.szSerialNo) > 0)
                        {
                            return;
                        }

                        var networkDevice = new NetworkDevice
                        {
                            Number = ++found,
                            Address = device.stuDevInfo.szIP,
                            Serial = device.stuDevInfo.szSerialNo,
                            Model = device.stuDevInfo.szDeviceType,
                            ProductName = device.stuDevInfo.szDetailType,
                            DeviceType = GetDeviceTypeForModel(device.stuDevInfo.szDeviceType),
                            Port = (ushort)device.stuDevInfo.nPort,
                            HttpPort = device.stuDevInfo.nHttpPort
                        };
                        onDeviceFound(networkDevice);
                        networkDevices.Add(networkDevice);
                        }
                    });
                    NET_IN_STARTSERACH_DEVICE inParam = new NET_IN_STARTSERACH_DEVICE()
                    {
                        dwSize = (uint)Marshal.SizeOf<NET_IN_STARTSERACH_DEVICE>(),
                        szLocalIp = address,
                        cbSearchDevices = cbSearchDevices,
                        pUserData = IntPtr.Zero,
                        emSendType = EM_SEND_SEARCH_TYPE.MULTICAST_AND_BROADCAST
                    };

                    NET_OUT_STARTSERACH_DEVICE outParam = new NET_OUT_STARTSERACH_DEVICE
                    {
                        dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_STARTSERACH_DEVICE))
                    };

                    var lSearchHandle = NetSDKNative.CLIENT_StartSearchDevicesEx(ref inParam, ref outParam);

                    // The search handle stays open for 60 seconds while replies arrive through the
                    // callback. It is stopped afterwards whether or not anything answered.
                    Thread.Sleep(60000);

                    NetSDKNative.CLIENT_StopSearchDevices(lSearchHandle);
                    GC.KeepAlive(cbSearchDevices);

                });
                return networkDevices.Count > 0;
            });
        }

        /// <summary>
        /// Alarm callback for the NetSDK. It only writes the command to the console and always
        /// returns true.
        /// </summary>
        public static bool AlarmCallback(int lCommand, nint lLoginID, nint pBuf, uint dwBufLen, nint pchDVRIP,
            int nDVRPort, bool bAlarmAckFlag, int nEventID, nint dwUser)
        {
            Console.WriteLine("Evento recebido. Comando: " + lCommand);
            Console.WriteLine("Outro evento: " + lCommand);

            return true;
        }

        private void fIVSInfoCallbackFunc(string pBuf, long type, long len, long reallen, nint reserved, nint nUser)
        {
        }

        #endregion

        #region Playback and Live Playback Multiple Channels Devices

        /// <summary>
        /// Plays a channel on the app.
        /// </summary>
        /// <param name="channel">The channel to play</param>
        /// <param name="componentIndex">Index of the video grid component</param>
        /// <returns>A task that when it's done returns the component with currentportid</returns>
        public async Task<(bool, IVideoGridItem)> PlayChannel(Channel channel, int componentIndex, StreamType streamType)
        {
            // Takes the live-view component at componentIndex and plays the channel in it. The
            // component is returned even when playback failed.
            return await Task.Run(async () =>
            {
                var component = await GetComponent(componentIndex, ViewType.LiveView); //Live View
                var result = await PlayChannel(channel, component, streamType);
                return (result, component);
            });
        }

        /// <summary>
        /// Plays a channel on the app.
        /// </summary>
        /// <param name="channel">The channel to play</param>
        /// <param name="component">The grid component</param>
        /// <returns>A task that when it's done returns true</returns>
        public async Task<bool> PlayChannel(Channel channel, IVideoGridItem component, StreamType streamType)
        {

            // Starts live playback and attaches the resulting ports to the component. Returns
            // false when PlayAsync returns null or reports a failure.
            return await Task.Run(async () =>
            {
                var settings = await _userService.GetSettings();

                var resultResponse = await this.PlayAsync(
                    channel.Device.LoginId,
                    channel.Index,
                    component.Index,
                    streamType);

                if (resultResponse == null || !resultResponse.Success)
                {
                    return false;
                }

                // Sets the network buffer of the SDK port to 60 * 1024 * 1024 = 62,914,560 bytes.
                // The result is not checked.
                var result = NetSDKNative.CLIENT_SetGeneralBufferParam(resultResponse.Data.SDKPort, 20, 60 * 1024 * 1024,
                    UInt32.MaxValue);

                await ComponentAddChannel(component, channel, (ConnectionType)resultResponse.Data.ConnectionType,
                    resultResponse.Data.SDKPort, resultResponse.Data.PlayerPort);

                // IsConnecting is set only after the component holds the ports. OnTimerElapsed
                // then moves the tile to Connected once frames arrive.
                channel.IsConnecting = true;

                return true;
            
            });
        }
      
        
        /// <summary>
        /// Playback version of PlayChannel for the range from start to end. currentTime is not used
        /// in this method.
        /// </summary>
        public async Task<bool> PlayChannelInterval(Channel channel, IVideoGridItem component, DateTime start, DateTime end,DateTime? currentTime,
            StreamType streamType = StreamType.Main)
        {

            return await Task.Run(async () =>
            {
                var settings = await _userService.GetSettings();

                var resultResponse = await this.PlayChannelIntervalAsync(
                    channel.Device.LoginId,
                    channel.Index,
                    component.Index,
                    streamType,start,end);

                if (resultResponse == null || !resultResponse.Success)
                {
                    return false;
                }

                var result = NetSDKNative.CLIENT_SetGeneralBufferParam(resultResponse.Data.SDKPort, 20, 60 * 1024 * 1024,
                    UInt32.MaxValue);
                await ComponentAddChannel(component, channel, (ConnectionType)resultResponse.Data.ConnectionType,
                    resultResponse.Data.SDKPort, resultResponse.Data.PlayerPort);
                channel.IsConnecting = true;

                return true;
            });
        }


        /// <summary>
        /// Stop playing a channel on the app.
        /// </summary>
        /// <param name="sdkport">The sdk port from component</param>
        /// <param name="resetComponent">If True, sets the component to unused, allowing a new channel to be played in it</param>
        public void StopChannel(int sdkport, bool resetComponent = true)
        {
            // The disconnect is started without being awaited, so this returns before the channel
            // has stopped.
            TryDisconnectChannelAsync(sdkport, resetComponent);
        }

        public void PauseChannel(int sdkport)
        {
            // Uses the same disconnect with resetComponent false, so the component keeps its
            // channel and can resume.
            TryDisconnectChannelAsync(sdkport, false);
        }

#if OTHER_VERSION // another vendor's config code (VideoSlimInfo, guirensubconfig…), called by nothing; ChangeStreamTypeAsync (DeviceService.SDK.cs) is built (README)
        
        /// <summary>
        /// Writes the tile's current width and height as the only resolution of the selected
        /// stream. Every other stream keeps its resolutions from the device config. The config is
        /// written back to the device, the ports are stopped and released, and PlayAsync restarts
        /// playback. Returns whether the restart succeeded.
        /// </summary>
        public async Task<bool> ChangeStreamType(int sdkport, StreamType type,AspectRatio aspectRatio = AspectRatio.Automatico)
        {
            return await Task.Run(() =>
            {
                var componente = _componentService.GetComponentForPort(sdkport);

                DevConfig currentDevConfig = default(DevConfig);
                bool result=GetDevConfig(componente.CurrentConnection.Channel.Device.LoginId,componente.CurrentConnection.Channel.Index,ref currentDevConfig);
                if (!result)
                {
                    return false;
                }
                
                // The new resolution is what the tile is showing now, taken from the latest stats.
                Resolution572 newResolutionConfig = new Resolution572()
                {
                    nWidth =(uint) componente.CurrentData.Width,
                    nHeight = (uint)componente.CurrentData.Height
                };

                // Every list starts empty. A list whose length stays 0 is filled from the device
                // config by guirenmainconfig or guirensubconfig.
                ResolutionList mainconfig = new ResolutionList();
                mainconfig.length = 0;
                ResolutionList subconfig = new ResolutionList();
                subconfig.length = 0;
                ResolutionList sub2config = new ResolutionList();
                sub2config.length = 0;
                ResolutionList sub3config = new ResolutionList();
                sub3config.length = 0;
                ResolutionList ExtraconfigOne = new ResolutionList();
                ExtraconfigOne.length = 0;
                ResolutionList ExtraconfigTwo = new ResolutionList();
                ExtraconfigTwo.length = 0;
                ResolutionList ExtraconfigThree = new ResolutionList();
                ExtraconfigThree.length = 0;

                if (type == StreamType.Main)
                {
                    mainconfig.resolution[0] = newResolutionConfig;
                    mainconfig.length = 1;
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);  
                    guirensubconfig(ref sub3config, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Balanced)
                {
                    subconfig.resolution[0] = newResolutionConfig;
                    subconfig.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);  
                    guirensubconfig(ref sub3config, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Overall)
                {
                    sub2config.resolution[0] = newResolutionConfig;
                    sub2config.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);  
                    guirensubconfig(ref sub3config, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.SubUm)
                {
                    sub3config.resolution[0] = newResolutionConfig;
                    sub3config.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.SubDois)
                {
                    sub2config.resolution[0] = newResolutionConfig;
                    sub2config.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub3config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Tertiary)
                {
                    subconfig.resolution[0] = newResolutionConfig;
                    subconfig.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref sub3config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Fength)
                {
                    sub3config.resolution[0] = newResolutionConfig;
                    sub3config.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Extras1)
                {
                    ExtraconfigOne.resolution[0] = newResolutionConfig;
                    ExtraconfigOne.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref sub3config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Extras2)
                {
                    ExtraconfigTwo.resolution[0] = newResolutionConfig;
                    ExtraconfigTwo.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref sub3config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigThree, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                if (type == StreamType.Extras3)
                {
                    ExtraconfigThree.resolution[0] = newResolutionConfig;
                    ExtraconfigThree.length = 1;
                    guirenmainconfig(ref mainconfig, currentDevConfig);
                    guirensubconfig(ref subconfig, currentDevConfig);
                    guirensubconfig(ref sub2config, currentDevConfig);
                    guirensubconfig(ref sub3config, currentDevConfig);
                    guirensubconfig(ref ExtraconfigOne, currentDevConfig);  
                    guirensubconfig(ref ExtraconfigTwo, currentDevConfig);  
                    
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuMainStreamInfo[0],mainconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraStreamInfo[0],subconfig);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[0],sub2config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtraChannelStreamInfo.extraChannelVideoInfo[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtraChannelStreamInfo.extraChannelVideoInfo[1],sub3config);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[0] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[0],ExtraconfigOne);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[1] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[1],ExtraconfigTwo);
                    currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index]
                        .stuExtrasStreamInfo.extraVideoInfos[2] =
                        new VideoSlimInfo(currentDevConfig.stuDVRConfig.stuVideoCfg[componente.CurrentConnection.Channel.Index].stuExtrasStreamInfo.extraVideoInfos[2],ExtraconfigThree);
                }
                
                
                bool result1 = SetDevConfig(componente.CurrentConnection.Channel.Device.LoginId,componente.CurrentConnection.Channel.Index,ref currentDevConfig);

                bool restartsomething = false;

                // When the write succeeds, the tile size is read back from the player before the
                // ports are released.
                if (result1)
                {
                    var responseofview = PLAY_GetPictureSizeEx(componente.CurrentConnection.PlayerPort,
                        out var lWidth, out var lHeight);
                    componente.CurrentData.Width = lWidth;
                    componente.CurrentData.Height = lHeight;
                }

                // Both ports are stopped, then closed, then released. The return values are not
                // checked.
                var ret1 = PLAY_Stop(componente.CurrentConnection.PlayerPort);
                var ret2 = PLAY_Stop(componente.CurrentConnection.SDKPort);
                var aq = PLAY_CloseStream(componente.CurrentConnection.PlayerPort);
                var aw = PLAY_CloseStream(componente.CurrentConnection.SDKPort);
                var ret3 = PLAY_ReleasePort(componente.CurrentConnection.PlayerPort);
                var ret4 = PLAY_ReleasePort(componente.CurrentConnection.SDKPort);


                // Same ratio rules as OnTimerElapsed. For example, 1280 / 720 gives about 1.777,
                // Nativo169 forces 1.4666, and Automatico is resolved from the settings.
                componente.CurrentVisualization.NativeAspectRatio = (double)componente.CurrentData.Width /
                                                                    (double)componente.CurrentData.Height;
                if (componente.AspectRatio == AspectRatio.Nativo169)
                {
                    componente.CurrentVisualization.NativeAspectRatio = 1.4666;
                }

                if (componente.AspectRatio == AspectRatio.Automatico)
                {
                    componente.AspectRatio =
                        _userService.GetSettings().Result.VideoProportion ==
                        VideoProportion.Normal
                            ? AspectRatio.Nativo43
                            : AspectRatio.Nativo169;
                }
                 // .Result blocks this worker thread until the restarted stream reports back.
                 restartsomething = this.PlayAsync(
                                                     componente.CurrentConnection.Channel.Device.LoginId,
                                                     componente.CurrentConnection.Channel.Index,
                                                     componente.Index,
                                                     type).Result.Success;

                return restartsomething;
            });
        }
#endif
        
        /// <summary>
        /// Seeks a playback tile. The current playback is stopped, then restarted with playbackTime
        /// as both start and end time. All of this runs on the dispatcher, and the method returns
        /// before it finishes.
        /// </summary>
        public async Task SetPlaybackTime(int sdkport, DateTime playbackTime, bool isVideoSynchronization = false,
            bool isAutoPlay = true)
        {
            await Task.Run(() =>
            {
                ParallelHelper.Post(async () =>
                {
                    var component = _componentService.GetComponentForPort(sdkport);
                    // The tile shows Connecting until frames arrive again, which lets
                    // OnTimerElapsed promote it once more.
                    component.CurrentVisualization.Status = ComponentStatus.Connecting;
                    bool around =
                         await StopPlaybackChannel(_handlers[sdkport]);

                    var nTime = BuildNetSdkTime(playbackTime);
                    bool startPlaybackChannelResult =
                        await StartPlaybackChannel(sdkport, _handlers[sdkport], nTime,
                            nTime);
                    if (startPlaybackChannelResult)
                    {
                        var connection = component.CurrentConnection;
                        var channel = connection.Channel;
#if OTHER_VERSION // another vendor's camera check (Tcamera_check) (README)
                        var cache=channel.depCams;
                            {
                            Tcamera_check.Tcamera_Extended_(channel.Device.LoginId, 0, ref cache);
                            // Both statuses are reset to Unknown right after the extended query,
                            // so the mirror toggle below always runs.
                            cache.ConnectionStatus = Tcamera_check.Tcheck_ConnectionStatus.csUnknown;
                            cache.Status = Tcamera_check.Tcheck_Status.ssUnknown;
                               
                               var sdio = cache.CamMD;
                            }
                            if (
                                cache.ConnectionStatus == Tcamera_check.Tcheck_ConnectionStatus.csUnknown &&
                                cache.Status == Tcamera_check.Tcheck_Status.ssUnknown)
                            {
                                bool sda = CLIENT_RealTimeMirror(channel.Device.LoginId, channel.Index, false);
                                CLIENT_RealTimeMirror(channel.Device.LoginId, channel.Index, true);
                            }

                            connection.Channel.CameraPersistentCache = cache;
#endif
                        // DisconnectChannelAsync runs only after a successful restart.
                        // ConnectRecordAsync runs either way.
                        DisconnectChannelAsync?.Invoke(component, isVideoSynchronization);
                    }

                    ConnectRecordAsync?.Invoke(component, isAutoPlay);
                });
            });
        }

        /// <summary>
        /// Restarts several playback tiles together. In sequential mode every stream is stopped
        /// first, then all are started, then all are finished. Any tile that is not a Record view
        /// ends the whole call, and tiles already stopped stay stopped.
        /// </summary>
        public async Task PlayGroup(IVideoGridItem[] components, bool isParallelForEach = false)
        {
            if (components.Length == 0)
            {
                return;
            }

            await Task.Run(() =>
            {
                if (!isParallelForEach)
                {
                    foreach (var component in components)
                    {
                        if (component.ViewType != ViewType.Record)
                        {
                            return;
                        }

                        // The resume time is set only if none is set yet, so a seek already queued
                        // is kept.
                        component.CurrentRecord.NextStartTime ??= component.CurrentData.Time;

                       NetSDKNative.CLIENT_StopPlayBack(_handlers[component.CurrentConnection.SDKPort]);
                    }

                    foreach (var component in components)
                    {
                        StartParallelForEach(component);
                    }

                    foreach (var component in components)
                    {
                        EndParallelForEach(component);
                    }
                }
                else
                {
                    // Parallel mode skips the view type check and the stop step.
                    Parallel.ForEach(components, StartParallelForEach);
                    Parallel.ForEach(components, EndParallelForEach);
                }
            });
        }

        /// <summary>
        /// Applies the speed to each tile in turn, and each is awaited before the next.
        /// </summary>
        public async Task SetPlaybackSpeedForGroup(IVideoGridItem[] components, int speed, bool isPlayBackReverse)
        {
            foreach (var component in components)
            {
                await SetPlayBackSpeed(component.CurrentConnection.SDKPort,
                    _handlers[component.CurrentConnection.SDKPort], speed,
                    true);
            }
        }

        /// <summary>
        /// Pause the media
        /// </summary>
        public async Task PausePlaybackAsync(int sdkport)
        {
            await Task.Run(() =>
            {
                PausePlayback(sdkport);
            });
        }

        /// <summary>
        /// Marks the tile as paused. Record views also pause the network playback through their
        /// handle. The local PlaySDK port is always paused.
        /// </summary>
        public void PausePlayback(int sdkport)
        {
            
            ParallelHelper.Post(() =>
            {
                var component = _componentService.GetComponentForPort(sdkport);
                if (component != null && component.CurrentRecord != null)
                {
                    component.CurrentRecord.IsPaused = true;
                }
                if (component?.ViewType == ViewType.Record)
                {
                    if (_handlers.ContainsKey(sdkport))
                    {
                       NetSDKNative.CLIENT_PausePlayBack(_handlers[sdkport], true);
                    }
                    else
                    {
                        Log.Error("Handlers array not contains Key SDK");
                    }
                }

                // 1 means pause for PLAY_Pause.
                PLAY_Pause(sdkport, 1);
            });
        }

        /// <summary>
        /// Resume to play the media Async
        /// </summary>
        public async Task ResumePlaybackAsync(int sdkport)
        {
            await Task.Run(() =>
            {
                ResumePlayback(sdkport);
            });
        }
        #endregion
    }
