using Dahua.NetSDK;
using Dahua.PlaySDK;
using IBCS;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Data;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Tunneling;
using ZenbeTra.Services.User;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using VVEye.Libt2u;
using ZenbeTra.Services.Toast;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Avalonia.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
namespace ZenbeTra.Services.Device
{
    public partial class DeviceService : IDeviceService
    {
        private const int SampleRate = 8000;
        private const int AudioBit = 16;
        private const int PacketPeriod = 25;
        private const int SendAudio = 0;
        private const int ReviceAudio = 1;
        private bool _isCheckingWatermark;
        private FileStream _verificationFile;
        private const int SemaphoreMaxCount = 1;
        private const int SemaphoreInitialCount = 1;
        private readonly System.Timers.Timer _timer;
        private readonly System.Timers.Timer _timerChannel;
        private readonly System.Timers.Timer _timerRelayMetrics;
        private uint _snapshotSerial;
        private readonly IUserService _userService;
        private readonly IComponentService _componentService;
        private readonly ITunnelingService _tunnelingService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IToastService _toastService;
        private readonly IIBCSAdapter _ibcsAdapter;
        private readonly IMessageService _messageService;
        private readonly fDisConnectCallBack _disconnectCallback;
        private fHaveReConnectCallBack _reConnectCallback;
        private fRealDataCallBackEx2 _realDataCallback;
        private fAudioDataCallBack _audioDataCallback;
        private fSnapRevCallBack _snapshotCallback;
        private fDownLoadPosCallBack _downloadPosCallback;
        private fDataCallBack _dataCallback;
        private DrawCBFun _drawCBFun;
        private static fMessCallBackEx _callbackDelegate;
        private fIVSInfoCallbackFunc _ivsInfoCallback;
        private VideoSessionTracker _videoSessionTracker;
        private bool _isStopConvertFile;
        private bool _isConverting;
        private string _destinationPath;
        private int _sdkPortConvertFile;
        private System.IO.FileStream _sourceFile;
        private double _progress;
        private const int SemaphoreSlimTryConnectChannelInitialCount = 1;
        private const int SemaphoreSlimTryConnectChannelMaxCount = 1;
        private fTimeDownLoadPosCallBack _downloadCallback;
        private fNotifyWirteDataCallBack _notifyWirteDataCallback;

        public bool StartAudio(int sdkPort)
        {
            // A port of 0 is rejected before any SDK call.
            if (sdkPort == 0) return false;
            var channel = _connectedChannels.FirstOrDefault(c => c.ConnectedPorts.Contains(sdkPort));
            var component = _componentService.GetComponentForPort(sdkPort);
            var components = _componentService.GetAllComponents(); 
            // PLAY_PlaySoundShare and PLAY_PlaySound both run because the operator is a
            // non-short-circuit '|'. The result is true if either call succeeds.
            bool isPlayingAudio = PlaySDKNative.PLAY_PlaySoundShare(sdkPort) | PlaySDKNative.PLAY_PlaySound(sdkPort);
            // If neither sound call succeeded, the method returns false and leaves every view flag
            // unchanged.
            if (!isPlayingAudio) return isPlayingAudio;
            // The view updates are posted to the UI dispatcher, so the method can return before
            // the flags change.
            ParallelHelper.Post(() =>
            {
                // In live view, playback speed is set back to 1 while sound plays. StopAudio sets
                // it to 64 again.
                if (component.CurrentVisualization.ViewType == ViewType.RealTime)
                {
                    PlaySDKNative.PLAY_SetPlaySpeed(sdkPort, 1f);
                }
                if (channel is not null)
                {
                    channel.IsPlayingAudio = true;
                    // Every component gets the audio menu item enabled and the talk menu item
                    // disabled. This holds only when the port belongs to a connected channel.
                    foreach (var item in components)
                    {
                        item.CurrentVisualization.EnableAudioMenuItem = true;
                        item.CurrentVisualization.EnableBidirectionalMenuItem = false;
                    }
                }
                component.CurrentVisualization.IsPlayingAudio = true;
            });
            return isPlayingAudio;
        }

        public bool StopAudio(int sdkPort, bool resetValues = true)
        {
            // A port of 0 is rejected before any SDK call.
            if (sdkPort == 0) return false;
            // Shared sound and the sound StartAudio played alone are both stopped, as the '&'
            // runs both calls. The method returns true only if both stopped, even when later
            // steps do nothing.
            bool stopped = PlaySDKNative.PLAY_StopSoundShare(sdkPort) & PlaySDKNative.PLAY_StopSound();
            bool isNoiseReduction = false;
            var channel = _connectedChannels.FirstOrDefault(c => c.ConnectedPorts.Contains(sdkPort));
            var component = _componentService.GetComponentForPort(sdkPort);
            if (component == null)
            {
                Log.Error($"[Error] Component not found for SDK port: {sdkPort}.Method {nameof(StopAudio)}");
                return false;
            }
            bool isNotValid = false;
            // The flag is written inside a posted delegate and read straight after posting. The
            // check below only sees the new value if the post has already run.
            ParallelHelper.Post(() =>
            {
                isNotValid = component == null || component.CurrentVisualization == null;
            });
            if(isNotValid) return false;
            ParallelHelper.Post(() =>
            {
                if (component.CurrentVisualization.ViewType == ViewType.RealTime)
                {
                    // In live view, playback speed goes back to 64 when sound stops, matching the
                    // speed of 1 that StartAudio sets.
                    PlaySDKNative.PLAY_SetPlaySpeed(sdkPort, 64f);
                }
                else if (component.CurrentVisualization.ViewType == ViewType.Recorded && stopped)
                {
                    component.CurrentVisualization.IsPlayingAudio = false;
                }
            });
            // isNoiseReduction is read through a post and tested on the next line. Like isNotValid
            // above, it is only current if the post has already run.
            ParallelHelper.Post(() =>
            {
                isNoiseReduction = component.CurrentVisualization.IsNoiseReduction;
            });
            // Noise reduction is switched off (mode -1) and its view values are cleared only when
            // resetValues is true. Passing false keeps the user's settings across a stop.
            if (isNoiseReduction && resetValues)
            {
                SetSEnhanceMode(sdkPort, -1);
                ParallelHelper.Post(() =>
                {
                    component.CurrentVisualization.IsNoiseReduction = false;
                    component.CurrentVisualization.NoiseReductionValue = 0;
                });
            }
            // Channel and view audio flags are cleared only when the port belongs to a connected
            // channel and resetValues is true.
            if (channel is not null && resetValues)
            {
                ParallelHelper.Post(() =>
                {
                    channel.IsPlayingAudio = false;
                    component.CurrentVisualization.IsPlayingAudio = false;
                    component.CurrentVisualization.IsAudioOn = false;
                });
            }
            return stopped;
        }

        public async Task<Result> StartBidirectional(ZenbeTra.Models.Channel channel, bool isByChannel = true)
        {
            // The first connected port decides both the component and the sound that gets stopped.
            // A channel with no connected ports throws here.
            var component = _componentService.GetComponentForPort(channel.ConnectedPorts[0]);
            // The talk callback is kept in a field, as the SDK calls it for as long as the talk
            // session runs.
            fNotifyWirteDataCallBack notifyWirteData = _notifyWirteDataCallback ??= OnAudioData;
            nint Instance = component.BidirectionalHandle;
            // A talk session already held by this component is closed first. If stopping its sound
            // or its talk fails, the method returns without starting a new session.
            if (Instance != IntPtr.Zero)
            {
                if (!NETClient.StopPlaySound(channel.ConnectedPorts[0]))
                {
                    return Result.Fail("Stop Play sound failed");
                }
                if (!NETClient.StopTalk(Instance))
                {
                    return Result.Fail("Stop Talk failed");
                }
                Instance = IntPtr.Zero;
            }
            nint channelTalkParam = IntPtr.Zero;
            nint broadcastTalkParam = IntPtr.Zero;
            // This 4-byte unmanaged buffer holds the zero-based channel index and is passed as
            // pReserved to both talk structs. For example, channel Id 3 is written as 2.
            nint channelIndexBuffer = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(channelIndexBuffer, channel.Id - 1);
            // In channel mode, the struct carries the first port as user data. Otherwise the
            // broadcast struct below is used with user data 1.
            if (isByChannel) 
            {
                NET_IN_TALK_CALLBACK IN_TALK_CALLBACK = new NET_IN_TALK_CALLBACK
                {
                    pfNotifyWirteDataCB = notifyWirteData,
                    dwData32 = (uint)channel.ConnectedPorts[0],
                    bDataEncrypt = false,
                    szKey = "",
                    pReserved = channelIndexBuffer,
                    bNoSwitchVideoInput = false
                };
                channelTalkParam = Marshal.AllocHGlobal(Marshal.SizeOf(IN_TALK_CALLBACK));
                Marshal.StructureToPtr(IN_TALK_CALLBACK, channelTalkParam, fDeleteOld: true);
            }
            // The broadcast struct is always built and marshalled, even in channel mode, where it
            // is freed without being used.
            NET_IN_TALK_CALLBACK IN_TALK_CALLBACK2;
            IN_TALK_CALLBACK2 = new NET_IN_TALK_CALLBACK
            {
                pfNotifyWirteDataCB = notifyWirteData,
                dwData32 = 1u,
                bDataEncrypt = false,
                szKey = "",
                pReserved = channelIndexBuffer,
                emType = NET_TALK_TYPE.NET_TALK_BROADCAST,
                bNoSwitchVideoInput = false
            };
            broadcastTalkParam = Marshal.AllocHGlobal(Marshal.SizeOf(IN_TALK_CALLBACK2));
            Marshal.StructureToPtr(IN_TALK_CALLBACK2, broadcastTalkParam, fDeleteOld: true);
            // The SDK reads only one of the two marshalled structs, chosen by isByChannel. The
            // handle is stored in the shared _currentTalkHandle, so only one talk session is
            // tracked at a time.
            _currentTalkHandle = NETClient.StartTalkEx(channel.Device.LoginId, isByChannel ? channelTalkParam : broadcastTalkParam);
            Instance = _currentTalkHandle;
            Dahua.NetSDK.NETClient.SetAudioClientCallBack(_audioDataCallback,0);
            // The audio format is set as 8000 Hz, 16-bit, packet period 25, matching the
            // SampleRate, AudioBit and PacketPeriod constants.
            NetSDKHelper.SetAudioFormat(Instance, 1, SampleRate, AudioBit, PacketPeriod);
            // Device, channel and view flags are set only when a handle came back.
            if (Instance != IntPtr.Zero)
            {
                channel.Device.IsPlayingBidirectional = true;
                channel.IsPlayingBidirectional = true;
                ParallelHelper.Post(() =>
                {
                    // Every component gets the talk menu item enabled and the audio menu item
                    // disabled, the reverse of what StartAudio does.
                    _componentService.GetAllComponents().ToList().ForEach(item =>
                    {
                        item.CurrentVisualization.EnableBidirectionalMenuItem = true;
                        item.CurrentVisualization.EnableAudioMenuItem = false;
                    });
                    component.CurrentVisualization.IsPlayingBidirectional = true;
                });
            }
            // All three unmanaged buffers are freed after StartTalkEx returns, so the SDK must not
            // keep pointers into them.
            if (channelTalkParam != IntPtr.Zero) Marshal.FreeHGlobal(channelTalkParam);
            if (broadcastTalkParam != IntPtr.Zero) Marshal.FreeHGlobal(broadcastTalkParam);
            if (channelIndexBuffer != IntPtr.Zero) Marshal.FreeHGlobal(channelIndexBuffer);
            // The handle is stored on the component even when it is zero; a zero handle means the
            // device refused the talk, which is reported as a failure.
            component.BidirectionalHandle = Instance;
            if (Instance == IntPtr.Zero) return Result.Fail("Start Talk failed");
            Log.Info($"Bidirectional successfully , Talk handle {Instance}");
            return Result.Ok("Bidirectional audio successfully started.");
        }

        public Result StopAudioBidirectionalDevice(int portSdk, bool IsSetComponent = true)
        {
            var comp = _componentService.GetComponentForPort(portSdk);
            // A component without a current channel leaves device null, and the method only
            // reports success.
            var device = comp.CurrentConnection.Channel != null ? comp.CurrentConnection.Channel.Device : null;
            if (device != null && device.IsPlayingBidirectional)
            {
                if (_currentTalkHandle == IntPtr.Zero)
                {
                    Log.Warning("[StopAudioBidirectional] The talk handle is not initialized or is invalid.");
                    Result.Fail("Operation failed: the talk handle is invalid or not initialized.");
                }
                if (device.LoginId == IntPtr.Zero)
                {
                    Log.Warning("[StopAudioBidirectional] The login device is not initialized or is invalid.");
                    Result.Fail("Operation failed: the device login ID is invalid or not initialized.");
                }
                // Recording is stopped on the device login before the shared talk handle is
                // stopped and cleared.
                NETClient.RecordStop(device.LoginId);
                NETClient.StopTalk(_currentTalkHandle);
                _currentTalkHandle = IntPtr.Zero;
                // With IsSetComponent set to false, the view and device flags keep their old
                // values; only the handle is cleared.
                if (IsSetComponent)
                {
                    comp.CurrentVisualization.IsPlayingBidirectional = false;
                    comp.CurrentConnection.Channel.Device.IsPlayingBidirectional = false;
                }
            }
            return Result.Ok("Bidirectional audio successfully stop.");
        }

        public Result StopAudioBidirectionalChannel(int portSdk, bool IsSetComponent = true)
        {
            var comp = _componentService.GetComponentForPort(portSdk);
            var channel = comp.CurrentConnection.Channel;
            // Nothing runs unless the component's channel is marked as playing talk.
            if (channel != null && channel.IsPlayingBidirectional)
            {
                if (_currentTalkHandle == IntPtr.Zero)
                {
                    Log.Warning("[StopAudioBidirectional] The talk handle is not initialized or is invalid.");
                    Result.Fail("Operation failed: the talk handle is invalid or not initialized.");
                }
                if (channel.Device.LoginId == IntPtr.Zero)
                {
                    Log.Warning("[StopAudioBidirectional] The login device is not initialized or is invalid.");
                    Result.Fail("Operation failed: the device login ID is invalid or not initialized.");
                }
                NETClient.RecordStop(channel.Device.LoginId);
                NETClient.StopTalk(_currentTalkHandle);
                _currentTalkHandle = IntPtr.Zero;
                if (IsSetComponent)
                {
                    // The view is updated on the dispatcher. The component is looked up again
                    // there because the port may have been reassigned by then.
                    ParallelHelper.Post(() =>
                    {
                        var comp = _componentService.GetComponentForPort(portSdk);
                        if (comp?.CurrentVisualization is not null)
                        {
                            comp.CurrentVisualization.IsPlayingBidirectional = false;
                        }
                        if (comp?.CurrentConnection?.Channel is not null && comp.CurrentConnection?.Channel is not null)   
                        {
                            comp.CurrentConnection.Channel.IsPlayingBidirectional = false;
                        }
                    });
                }

            }
            return Result.Ok("Bidirectional audio successfully stop.");
        }

        /// <summary>
        /// This closes the shared talk session for the given device, whatever component started it.
        /// </summary>
        public Result StopAudioBidirectional(Models.Device device, bool IsSetComponent = true)
        {                   
            if (_currentTalkHandle == IntPtr.Zero)
            {
                Log.Warning("[StopAudioBidirectional] El manejador de la llamada de voz no está inicializado o es inválido.");
                Result.Fail("Operation failed: the talk handle is invalid or not initialized.");
            }
            if (device.LoginId == IntPtr.Zero)
            {
                Log.Warning("[StopAudioBidirectional] El dispositivo de inicio de sesión no está inicializado o es inválido.");
                Result.Fail("Operation failed: the device login ID is invalid or not initialized.");
            }
            NETClient.RecordStop(device.LoginId);
            NETClient.StopTalk(_currentTalkHandle);
            _currentTalkHandle = IntPtr.Zero;
            if (IsSetComponent)
            {       
                // With IsSetComponent set, the talk flags are cleared on every connected device,
                // channel and port view, not only those of the given device.
                foreach (var item in _connectedDevices)
                {
                    item.IsPlayingBidirectional = false;
                    foreach (var itemChannel in item.Channels)
                    {
                        itemChannel.IsPlayingBidirectional = false;
                        foreach (var port in itemChannel.ConnectedPorts)
                        {
                            // One post is queued per connected port, and each looks up its own
                            // component when it runs on the dispatcher.
                            ParallelHelper.Post(() =>
                            {
                                var comp = _componentService.GetComponentForPort(port);
                                if (comp?.CurrentVisualization is not null)
                                {
                                    comp.CurrentVisualization.IsPlayingBidirectional = false;
                                }
                                if (comp?.CurrentConnection?.Channel is not null)
                                {
                                    comp.CurrentConnection.Channel.IsPlayingBidirectional = false;
                                    if (comp.CurrentConnection.Channel.Device is not null )
                                    {
                                        comp.CurrentConnection.Channel.Device.IsPlayingBidirectional = false;
                                    }
                                }
                            });
                        }
                    }
                }
            }
            return Result.Ok("Bidirectional audio successfully stop.");
        }

        /// <summary>
        /// Callbacks for any handle other than the current talk handle are ignored.
        /// </summary>
        private void OnAudioData(IntPtr lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser)
        {
            if (lTalkHandle == _currentTalkHandle)
            {
                // A flag of 0 means local captured audio, which is sent to the device. A flag of 1
                // means device audio, which is decoded locally.
                if (byAudioFlag == SendAudio)
                {
                    NETClient.TalkSendData(lTalkHandle, pDataBuf, dwBufSize);
                }
                else if (ReviceAudio == byAudioFlag)
                {
                    // Any decode exception is swallowed so that nothing is thrown back into the
                    // native callback thread.
                    try
                    {
                        NETClient.AudioDec(pDataBuf, dwBufSize);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Marshals the struct in, queries with a 3000 ms timeout, and copies it back only on
        /// success. The unmanaged buffer is freed in every case.
        /// </summary>
        private static bool QueryUserInfoNew(nint lLoginID, ref USER_MANAGE_INFO_NEW info)
        {
            bool ret = false;
            nint ptrInfo = IntPtr.Zero;
            try
            {
                int buffSize = System.Runtime.InteropServices.Marshal.SizeOf(info.GetType());
                ptrInfo = Marshal.AllocHGlobal(buffSize);
                Marshal.StructureToPtr(info, ptrInfo, true);
                ret = NetSDKNative.CLIENT_QueryUserInfoNew(lLoginID, ptrInfo, IntPtr.Zero, 3000);
                if (ret)
                {
                    info = (USER_MANAGE_INFO_NEW)Marshal.PtrToStructure(ptrInfo, info.GetType());
                }
            }
            finally
            {
                // When AllocHGlobal throws, ptrInfo is still zero at this point.
                Marshal.FreeHGlobal(ptrInfo);
            }
            return ret;
        }
        /// <summary>
        /// Checks if the specified view component is already displaying a device channel 
        /// and stops playback if it is not the same channel.
        /// </summary>
        /// <param name="component">The view component to check.</param>
        /// <param name="channel">The channel to check against.</param>
        private void EnsureSingleChannelPerComponent(IVideoGridItem component, Channel channel)
        {
            if(component == null || channel == null) return;
            // Finds every port bound to this component whose channel differs from the given one,
            // and stops them. The port list is copied first because StopChannel may change
            // _componentForPort.
            var chansComponentExist = _componentForPort
                .Where(x => x.Value.Id.Equals(component.Id) && x.Value.CurrentConnection?.Channel != null && !x.Value.CurrentConnection.Channel.Equals(channel))
                .Select(x => x.Key)
                .ToList();
            if(!chansComponentExist.Any()) return;  
            foreach (var port in chansComponentExist)
            {
                StopChannel(port, true);
            }
        }

#if OTHER_COPY // other copy; DeviceService.InfoAndLogout.cs's is built (README)
        public async Task<DeviceInfoResult> GetInfo(Models.Device device, bool keepOnline)
        {
            // A missing device or a zero login id returns a failed result instead of throwing.
            if (device == null || device.LoginId == IntPtr.Zero)
            {
                return new DeviceInfoResult
                {
                    Message = nameof(DeviceNotFoundException),
                    IsSuccess = false,
                };
            }

            DeviceInfoResult response = new();
            try
            {
                //Fill Device Information for device 
                int resultErr = 0;
                // The result starts out as success. Later query failures either throw out of the
                // method or leave fields at their defaults.
                response.Message = "Success";
                response.IsSuccess = true;
                response.Model = NETClient.GetDeviceType(device.LoginId, ref resultErr);
                response.Type = GetDeviceTypeForModel(response.Model);
                
                response.DeviceSerial = GetDeviceSerialNumber(device.LoginId, out resultErr);

                var (GroupName, Admin, Special) = GetDeviceFabricantData(device, response.DeviceSerial);
                response.GroupName = GroupName;
                response.Admin = Admin;
                response.Special = Special;

                response.HardwareVersion = GetHardwareVersion(device.LoginId, response.Type);
                response.Software = GetDeviceAppVersion(device.LoginId);
                var memoryInfo = GetMemoryInfo(device.LoginId);
                response.VideoMemoryCapacity = memoryInfo.videoMemoryCapacity;
                response.StorageCapacity = memoryInfo.storageCapacity;

                //Get Channel Counts
                int channelCount = NetSDKHelper.GetDeviceChannelCount(device.LoginId);
                response.ChannelCount = channelCount;

                //Get Channel Names
                var channelNames = GetDeviceChannelsName(device.LoginId, channelCount);
                response.ChannelNames = channelNames;

                //Get Available channels
                if (channelCount >= 1)
                {
                    var availableChannels = 0;
                    bool IsPoe = false;
                    if (!(response.Type == DeviceType.NVR_Analog))
                    {
                        var channelsCompatible = NetSDKHelper.QueryChannels(device.LoginId, System.Runtime.InteropServices.Marshal.SizeOf(typeof(DH_MATRIX_INFO)));
                        availableChannels = channelsCompatible.Count(f => f.bEnable);
                        // IsPoe needs at least one channel whose PoE status is not UNLICENSED, and
                        // the device type must be NVR or NVR_WiFi.
                        IsPoe = channelsCompatible.Any(f => f.emPoEStatus != EM_POE_STATUS.UNLICENSED) && (response.Type == DeviceType.NVR_Analog || response.Type == DeviceType.NVR || response.Type == DeviceType.NVR_WiFi);
                    }
                    response.AvailableChannels = availableChannels;
                    response.IsChannelPoe = IsPoe;
                }

                //Get Network Information
                var networkList = NetSDKHelper.GetNetInterfaceConfig(device.LoginId);
                response.NetworkInfo = networkList.Select(x =>  new NetworkInfo
                {
                    Name = x.Name,
                    IpV4Enable = x.IpV4Enable,
                    MacAddress = Encoding.ASCII.GetString(x.MacAddress).TrimEnd('\0').Trim(),
                    IpV4Address = Encoding.ASCII.GetString(x.szIP).TrimEnd('\0').Trim()
                }).ToList();

                //Get Type Device Alarm
                if (response.Type != DeviceType.Analog_Switch && response.Type != DeviceType.NVR_WiFi && response.Type != DeviceType.NVR_Analog)
                {
                    var eventsEnabled = new List<EM_DEV_EVENT_INDEX>();
                    var eventsAlarm = NetSDKHelper.EventDefault();
                    // On a single-channel device, every default event is enabled, even when its
                    // default value is false.
                    foreach (var item in eventsAlarm) if ((bool)item.Value || channelCount == 1) eventsEnabled.Add(item.Key);
                    response.EventsDevices = eventsEnabled;
                }

                //Get Default Nat Server
                NET_PRODUCTION_DEFNITION defNatServiceInfo = Commands.GetDefNatServiceInfo(device.LoginId);
                // The default NAT ports are taken only when both the NAT port and the service port
                // are nonzero.
                if (defNatServiceInfo.dstDefServerInfo.iDefPrivNatPort != 0 && defNatServiceInfo.dstDefServerInfo.iDefPrivServPort != 0)
                {
                    response.DefaultNatPort = defNatServiceInfo.dstDefServerInfo.iDefPrivNatPort;
                    response.DefaultNatPrivServPort = defNatServiceInfo.dstDefServerInfo.iDefPrivServPort;
                }

                var deviceProduction = NETClient.QueryDeviceProduction(device.LoginId);
                var production = Encoding.ASCII.GetString(deviceProduction.szProVendor).TrimEnd('\0');
                // Vendor strings the switch does not list map to Manufacturer.None.
                device.Manufacturer = production switch
                {
                    "Guangdong_ILMIN" or "ILMIN" => Manufacturer.ILMIN,
                    "Dahua" => Manufacturer.Dahua,
                    "Ruijie" => Manufacturer.Ruijie,
                    "CMIT_ICBS" => Manufacturer.ICBS,
                    _ => Manufacturer.None,
                };
                // Failures while reading or resolving NAT data are swallowed, so device info still
                // comes back without them.
                try
                {
                    NET_PRODUCTION_DEFNITION[] prodDefnitions = NETClient.QueryProductionDefinition(device.LoginId, 200);
                    // prodDefnitions?[0] only handles a null array. An empty array throws, and the
                    // empty catch below absorbs it.
                    if (prodDefnitions?[0].szNatServiceAddress is not null)
                    {
                        device.NatUrl = prodDefnitions[0].szNatServiceAddress;
                        device.NatPort = (int)prodDefnitions[0].nNatServicePort;
                        IPEndPoint ipEndPoint = device.NatIPEndPoint;
                        bool isNatHostResolved = false;
                        if (ipEndPoint is not null)
                        {
                            // When the NAT endpoint can be built, its port replaces the default
                            // NAT port read earlier.
                            response.DefaultNatPort = (ushort)ipEndPoint.Port;
                            string remoteHost = await NetSDKHelper.ResolveDomainNameAsync(ipEndPoint.Address.ToString());
                            if (!string.IsNullOrEmpty(remoteHost))
                            {
                                device.NatUrl = remoteHost;
                                // The global NAT host list and its combo box items are rebuilt
                                // under a shared lock so the two stay consistent.
                                lock (Global.LargeInstanceLockObject)
                                {
                                    Global.UsedNatIPsUrlsList.AddUnique(remoteHost);
                                    Global.UsedNatIPsUrlsListItems = Global.UsedNatIPsUrlsList.Select((string item) => new Avalonia.Controls.ComboBoxItem
                                    {
                                        Content = item
                                    }).ToList();
                                }
                                isNatHostResolved = true;
                            }
                        }

                        // The device is saved here only when the host was not resolved. A resolved
                        // host changes NatUrl without calling UpdateDevice in this method.
                        if (!isNatHostResolved)
                        {
                            UpdateDevice(device, device.LoginId);
                        }
                    }
                }
                catch
                {
                }

                PtzConfigAll ptzConfigAll = NetSDKHelper.GetPTZConfigAll(device.LoginId, -1);
                // A protocol version of 0 from the device is treated as version 2.
                device.PTZProtocolVersion = (ptzConfigAll.deprecated.nProtocolVer == 0) ? 2u : ptzConfigAll.deprecated.nProtocolVer;

                device.HttpPort = GetHttpPort(device, device.LoginId).HttpPort;
                // The result is never null at this point, so the device is always marked
                // plug-and-play.
                device.IsPlugAndPlay = response != null;
                
                TryGetProductName(device);
                SetPtzControlModel((int)device.PTZProtocolVersion);
            }
            catch (Exception)
            {

                throw;
            }
            return response;
        }
#endif
        private static bool TryGetProductName(ZenbeTra.Models.Device device)
        {
            try
            {
                var devVersionInfo = new NET_DHDEV_VERSION_INFO();
                object objVersionInfo = devVersionInfo;
                // Query type 15 fills NET_DHDEV_VERSION_INFO with a 2000 ms timeout. Any failure
                // only logs a warning and returns false.
                NETClient.QueryDevState(device.LoginId, 15, ref objVersionInfo, typeof(NET_DHDEV_VERSION_INFO), 2000);
                var versionInfo = (NET_DHDEV_VERSION_INFO)objVersionInfo;

                device.ProductName = Encoding.ASCII.GetString(versionInfo.szDevType).TrimEnd('\0');
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning($"{nameof(TryGetProductName)}", ex);
            }
            return false;
        }
        public async Task<DeviceResult> ConnectDevice(ZenbeTra.Models.Device device) 
        {
            return await LoginDevice(device, true);   
        }

        public async Task<bool> DisconnectDevice(Models.Device device)
        {
            // The logout runs on a pool thread, and the status is set to Disconnected once it has
            // finished, whatever the logout result.
            return await Task.Run(async () =>
            {
                await LogoutDevice(device);
                device.ConnectionStatus = ConnectionStatus.Disconnected;
                return true;
            });
        }
        public Channel GetChannel(int sdkport)
        {
            return _connectedChannels.Find(c => c != null && c.ConnectedPorts.Contains(sdkport)) ;
        }

        public async Task<bool> SetChannelName(Channel channel, string newName)
        {
            if (channel == null)
            {
                return false;
            }

            // The rename runs on a pool thread. The native buffers are allocated here and freed
            // after the call.
            return await Task.Run(() =>
            {
                InParam_CHANNEL_NAME_INFO structIn = default;
                int size = Marshal.SizeOf(typeof(NET_CHANNEL_NAME_INFO));
                nint ptrProviderOne = Marshal.AllocHGlobal(size);
                structIn.emConfigMode = EM_CONFIG_MODE.SET;
                structIn.nChannelCount = 1;
                structIn.emActionType = EM_VIDEO_INPUT_CHANNEL_SETTING_ACTION_TYPE.RENAME;
                structIn.emNameType = EM_VIDEO_INPUT_CHANNEL_NAME_TYPE.MAIN;
                structIn.pChannelNameInfo = ptrProviderOne;

                NET_CHANNEL_NAME_INFO structOne = new NET_CHANNEL_NAME_INFO();
                // The device uses zero-based channel ids, so the one-based Id is reduced by 1.
                structOne.nChannelID = channel.Id - 1;
                string defaultProviderName = "channel : " + (channel.Id - 1);
                // Each name goes over as zero-terminated UTF-8 in a buffer of its own length.
                byte[] deviceChannelName = Encoding.UTF8.GetBytes(defaultProviderName + '\0');
                byte[] channelName = Encoding.UTF8.GetBytes(newName + '\0');
                structOne.pszDeviceChannelName = Marshal.AllocHGlobal(deviceChannelName.Length);
                structOne.pszChannelName = Marshal.AllocHGlobal(channelName.Length);

                Marshal.Copy(deviceChannelName, 0, structOne.pszDeviceChannelName, deviceChannelName.Length);
                Marshal.Copy(channelName, 0, structOne.pszChannelName, channelName.Length);
                Marshal.StructureToPtr(structOne, ptrProviderOne, false);
                bool result = NetSDKNative.CLIENT_AudioDecPro(channel.Device.LoginId, 105, ptrProviderOne, 0, 0, 0, 3000, 0);
                Marshal.FreeHGlobal(ptrProviderOne);
                Marshal.FreeHGlobal(structOne.pszChannelName);
                Marshal.FreeHGlobal(structOne.pszDeviceChannelName);
                return result;
            });
        }
        public async Task AutoConnectDevices()
        {
            var devices = await _userService.GetDevices();
            // All devices connect at the same time. LoginDevice's semaphore still lets them
            // through one at a time.
            await Task.WhenAll(devices.Select(async device =>
            {
                _ = await ConnectDevice(device);
            }));
        }
        private string GetDeviceChannelName(nint loginId, int channelNumber)
        {
            var channelNameInfo = new AV_CFG_ChannelName();
            object channelName = channelNameInfo;
            channelNameInfo.nStructSize = Marshal.SizeOf(typeof(AV_CFG_ChannelName));
            channelName = channelNameInfo;
            var queryResult = NETClient.GetNewDevConfig(loginId, channelNumber, "ChannelTitle", ref channelName, typeof(AV_CFG_ChannelName), 5000, IntPtr.Zero);
            if (!queryResult)
            {
                return null;
            }
            channelNameInfo = (AV_CFG_ChannelName)channelName;
            // A failed query, or a missing name array, gives null.
            return channelNameInfo.szName != null ? (Encoding.ASCII.GetString(channelNameInfo.szName).TrimEnd('\0')) : null;
        }
        private List<string> GetDeviceChannelsName(nint loginId, int channelCount)
        {
            var channelList = new List<string>();
            var channelNameArray = new AV_CFG_ChannelName[channelCount];
            var channelNameArrayObject = new object[channelCount];
            for (int i = 0; i < channelNameArray.Length; i++)
            {
                channelNameArray[i].nStructSize = Marshal.SizeOf(typeof(AV_CFG_ChannelName));
                channelNameArrayObject[i] = channelNameArray[i];
            }
            // Channel -1 asks for every channel's title in one call. A failure returns null
            // instead of an empty list.
            var channelNameQueryResult = NETClient.GetNewDevConfig(loginId, -1, "ChannelTitle", ref channelNameArrayObject, typeof(AV_CFG_ChannelName), 5000);
            if (!channelNameQueryResult)
            {
                return null;
            }
            for (int i = 0; i < channelNameArray.Length; i++)
            {
                channelNameArray[i] = (AV_CFG_ChannelName)channelNameArrayObject[i];
                channelList.Add(Encoding.ASCII.GetString(channelNameArray[i].szName).TrimEnd('\0'));
            }
            return channelList;
        }


        public async Task Test(Models.Device device)
        {
            if (device == null) return;
            await Task.Run(() =>
            {
                DoMessLoop(device.LoginId.ToInt32());
            }); 
        }

        public void ClearPorts(string serial)
        {
            _tunnelingService.RemovePortForSerial(serial);
        }

        public async Task<DeviceResult> LoginDevice(Models.Device device, bool update)
        {
            (string deviceAddress, ushort deviceServicePort, string deviceUser, string devicePassword, nint loginId) = device;
            try
            {
                // The wait is inside the try, so finally always releases it, including when the
                // wait itself throws.
                await semaphore.WaitAsync();
                nint loginIDValue = await Task.Run(() =>
                {
                    int errorCode = -1;
                    var isConnected = NetSDKNative.CLIENT_Connect(deviceAddress, deviceServicePort, device.ConnectTimeout, device.NetworkTimeout, device.TryConnectTimes);
                   
                    if(isConnected == IntPtr.Zero) Log.Warning($"[{nameof(LoginDevice)}] Error connect dvr,{nameof(device.ConnectTimeout)}:{device.ConnectTimeout},{nameof(device.NetworkTimeout)}:{device.NetworkTimeout},{nameof(device.TryConnectTimes)}: {device.TryConnectTimes}");
                    var deviceInfo = new NET_DEVICEINFO_Ex();
                    var login = TryLoginDevice(deviceAddress, deviceServicePort, deviceUser, devicePassword, ref deviceInfo, ref errorCode, false);
                    if (login != IntPtr.Zero) _deviceInfo[login] = deviceInfo;
                    // The status follows only the login result. The CLIENT_Connect result above is
                    // just logged.
                    device.ConnectionStatus = login != IntPtr.Zero ? ConnectionStatus.Connected : ConnectionStatus.Disconnected;

                    // The serial is read from device.LoginId, which holds the value from before
                    // this login and is not the new login handle.
                    var idevice = GetDeviceSerialNumber(device.LoginId, out var error);
                    if(idevice is not null && device.Serial != idevice)
                    {
                        device.Serial = idevice;
                    }
                    
                    // The zero-login check runs before the compatibility check, so a failed login
                    // is reported with its own error and not as an incompatible device.
                    if (login == IntPtr.Zero) throw ExceptionHelper.Convert(errorCode, -1);
                    if (!CheckCompatibleDevice(login)) throw new DeviceNotCompattibleException("Device not compatible.", 0, "Error code 0");
                    return login;
                });
                device.LoginId = loginIDValue;
                if (!_connectedDevices.Contains(device)) _connectedDevices.Add(device);
                return new DeviceResult()
                {
                    LoginId = loginIDValue,
                    Message = $"Success",
                    IsSuccess = true,
                    Erro = -1
                };
            }
            catch (CouldNotConnectToDeviceException cte)
            {
                Log.Info(cte, nameof(LoginDevice), cte.Message);
                // DisconnectDevice is started without awaiting, so the logout can still be running
                // when this result is returned.
                DisconnectDevice(device);
                return new DeviceResult()
                {
                    LoginId = IntPtr.Zero,
                    Message = cte.UserFriendlyMessage,
                    Erro = cte.ErrorCode
                };
            }
            finally
            {
                semaphore.Release();

            }
        }

        public bool CheckCompatibleDevice(nint loginId)
        {
            string deviceType = NetSDKHelper.GetDeviceType(loginId);
            var type = GetDeviceTypeForModel(deviceType);
            // Unknown and Analog_VGA_HDMI types are rejected. Every other type counts as
            // compatible.
            if (type == DeviceType.Unknown || type == DeviceType.Analog_VGA_HDMI)
            {
                return false;
            }
            return true;
        }
        public bool GetDeviceInfo(Models.Device device)
        {
            NET_IN_GET_DEVICETYPE_INFO sInParam = new NET_IN_GET_DEVICETYPE_INFO
            {
                dwSize = (uint)Marshal.SizeOf<NET_IN_GET_DEVICETYPE_INFO>()
            };

            NET_OUT_GET_DEVICETYPE_INFO sOutParam = new NET_OUT_GET_DEVICETYPE_INFO
            {
                dwSize = (uint)Marshal.SizeOf<NET_OUT_GET_DEVICETYPE_INFO>()
            };

            bool ret = NetSDKNative.CLIENT_GetDeviceType(device.LoginId, ref sInParam, ref sOutParam, nWaitTime: 1000);
            // When the device-type query fails, the method falls back to reading the system
            // attribute config. The return value is the result of the fallback.
            if(!ret)
            {
                DHDEV_SYSTEM_ATTR_CFG structSustemAttr = new DHDEV_SYSTEM_ATTR_CFG();
                ret = NetSDKHelper.QueryDevConfig<DHDEV_SYSTEM_ATTR_CFG>(device.LoginId, EM_DEV_CFG_TYPE.DEVICECFG, 0, ref structSustemAttr, 1000);
            }
            return ret;
        }

        public async Task<ZenbeTra.Models.Device> CloseTunnelPortP2P(ZenbeTra.Models.Device device)
        {
            return await Task.Run(() =>{
                // ICBS devices close their ports through the adapter and skip the tunnel library
                // altogether.
                if (device.IsICBS)
                {
                    _ibcsAdapter.DeleteOpenPort(device.HttpPort);
                    _ibcsAdapter.DeleteWebPort(Guid.Parse(device.Id));
                    _ibcsAdapter.DeleteSDKPort(Guid.Parse(device.Id), 0);
                    return device;
                }
                if (device.ConnectionStatus == ConnectionStatus.HttpTunneling)
                {
                    // RemoveHttpPort always returns 0, so after this call HttpPort is always 0.
                    int result2 = RemoveHttpPort(device.HttpPort, device.ServicePort);
                    device.HttpPort = (ushort)result2;
                }
                return device;
            });
          
        }

        public async Task<ZenbeTra.Models.Device> GetTunnelPortP2P(ZenbeTra.Models.Device device)
        {
            return await Task.Run(() =>
            {
                // A device that is already tunnelling with a nonzero port is returned unchanged,
                // without opening another port.
                if (device.ConnectionStatus == ConnectionStatus.HttpTunneling && device.HttpPort != 0)
                {
                    return device;
                }

                ZenbeTra.Models.Device devItem2 = GetHttpPort(device, device.LoginId);
                // The device's web port comes from the device config. The SDK port is the device
                // ServicePort. Local port 0 is passed for the tunnel.
                int result = AddHttpPort(device.Id, device.Serial, devItem2.HttpPort, 0, device.ServicePort,device.HttpPort);
                device.HttpPort =(ushort) result;
                UpdateDevice(device, device.LoginId);
                return device;
            });
        }

        private static ZenbeTra.Models.Device GetHttpPort(ZenbeTra.Models.Device device, nint loginId)
        {
            // With no channels, the device is returned unchanged and its HttpPort keeps its
            // current value.
            if (device?.Channels == null)
            {
                return device;
            }
            int count = device.Channels.Count();
            AV_CFG_ChannelName[] structs = new AV_CFG_ChannelName[count];
            var structArray = new object[count];
            for (int i = 0; i < structs.Length; ++i)
            {
                structs[i].nStructSize = Marshal.SizeOf(typeof(AV_CFG_ChannelName));
                structArray[i] = structs[i];
            }
            var nameCfg = NETClient.GetNewDevConfigJson(loginId, -1, "Web", ref structArray, typeof(AV_CFG_ChannelName));
            if (string.IsNullOrEmpty(nameCfg))
            {
                return device;
            }
            var json = JsonNode.Parse(nameCfg);
            // This expects a JSON shape of params.table.Port. A missing node throws, and so does a
            // port that is not a number.
            var portString = json["params"]["table"]["Port"].ToString();
            // Values above 65535 wrap when cast to ushort.
            device.HttpPort = (ushort)int.Parse(portString);
            return device;
        }

        public int RemoveHttpPort(ushort remotePort, ushort localPort)
        {
            try
            {
                // Both the remote and local ports are deleted. Any exception is swallowed and 0 is
                // returned.
                Libt2uNative.t2u_del_port(remotePort);
                Libt2uNative.t2u_del_port(localPort);
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int AddHttpPort(string deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort, ushort webPort)
        {
            try
            {
                var dev = _connectedDevices.Find(c => c.Id == deviceId);   
                // A device id that matches no connected device makes dev null. The exception this
                // throws is caught and gives 0.
                if(dev.IsICBS)
                {
                    return _ibcsAdapter.AddWebPort(Guid.Parse(deviceId), uuid, remotePort, localPort, sdkPort);
                }
                // Any earlier mapping for either port is removed first so that the add does not
                // collide with it.
                Libt2uNative.t2u_del_port(remotePort);
                Libt2uNative.t2u_del_port(localPort);
                // The tunnel maps the remote port through localhost. The library result is
                // truncated to ushort, and 0 means failure.
                return (ushort)Libt2uNative.t2u_add_port_v3(uuid, "T2U_KEY_PLACEHOLDER", "127.0.0.1", remotePort, localPort);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a task, so callers await the whole logout and see its exceptions.
        /// </summary>
#if OTHER_COPY // other copy; DeviceService.InfoAndLogout.cs's is built (README)
        public async Task LogoutDevice(Models.Device device)
        {
            bool logoutFailed = false;
            if (device.IsP2P)
            {
                int rmPort = RemoveHttpPort(device.HttpPort, device.ServicePort);
                // RemoveHttpPort returns 0, so portParsed is 0 here and HttpPort is left
                // unchanged.
                _ = ushort.TryParse(rmPort.ToString(), out ushort portParsed);
                if (portParsed != 0)
                {
                    device.HttpPort = portParsed;
                }
            }
            if (device.IsP2P && !device.IsICBS)
            {
                // If no port is registered for this serial, the serial's entry is removed and the
                // port that removal returns is used.
                var port = _tunnelingService.GetPortForSerial(device.Serial)?.LocalAssignedPort;
                if (!port.HasValue)
                {
                    port = _tunnelingService.RemovePortForSerial(device.Serial);
                }
                if (port.HasValue)
                {
                    var result = await RemoteHelp.HolePunching(port.Value.ToString());
                }
            }

            // A device must be neither pending nor missing a login to be logged out through the
            // SDK.
            if (!device.IsPending &&  device.LoginId != IntPtr.Zero)
            {
                int nWaitTime = 5000;
                // logoutFailed actually holds the value CLIENT_Logout returns.
                logoutFailed = NetSDKNative.CLIENT_Logout(device.LoginId, nWaitTime);
                _connectedDevices.RemoveAll(item => item.Id == device.Id);
                // SDK cleanup runs once the last connected device has been removed.
                if (_connectedDevices.Count == 0) Cleanup();
                Log.Info($"{nameof(LogoutDevice)}");
            }
            else
            {
                // A pending or never-logged-in device is dropped from the list without an SDK
                // call, and its login id is cleared.
                if (device.LoginId == IntPtr.Zero) logoutFailed = true;
                if (device.IsPending || logoutFailed)
                {
                    _connectedDevices.RemoveAll(item => item.Id == device.Id);
                    if (_connectedDevices.Count == 0) Cleanup();
                    device.LoginId = IntPtr.Zero;
                    Log.Warning($"{nameof(LogoutDevice)}");
                }
            }          
        }

#endif
        public nint TryLoginDevice(string address, ushort servicePort, string user, string password, ref NET_DEVICEINFO_Ex deviceInfo, ref int error, bool secure, EM_LOGIN_SPAC_CAP_TYPE cap = EM_LOGIN_SPAC_CAP_TYPE.TCP)
        {
            // Secure mode uses the high-security login and copies the device info and error code
            // back from the output struct. The other path uses LoginEx2 with the same capability
            // type.
            if (secure)
            {
               var inParam = new NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY
                {
                    dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY)),
                    szIP = address,
                    nPort = servicePort,
                    szUserName = user,
                    szPassword = password,
                    emSpecCap = cap,
                    pCapParam = IntPtr.Zero
                };
                var outParam = new NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY()
                {
                    dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY)),
                    nError = 0,
                    stuDeviceInfo = new()
                };
                nint loginId = NetSDKNative.CLIENT_LoginWithHighLevelSecurity(ref inParam, ref outParam);
                deviceInfo = outParam.stuDeviceInfo;
                error = outParam.nError;
                return loginId;
            }
            return NetSDKNative.CLIENT_LoginEx2(address, servicePort, user, password, cap, IntPtr.Zero, ref deviceInfo, ref error);           
        }
        public void DisconnectChannels(IEnumerable<Channel> channels)
        {
            foreach (var channel in channels)
            {
                // StopChannel must remove the port from ConnectedPorts, or this loop never ends.
                while(channel.ConnectedPorts.Count > 0)
                {
                   StopChannel(channel.ConnectedPorts[0], true);
                }
            }  
        }
    }

}
