/*
 * Holds the device service's shared state and its constructor, which starts the native NetSDK with
 * its callbacks, network and log settings and starts the periodic timers. It also holds fisheye
 * e-PTZ control and overlay drawing, and the device reconnection queue. The fisheye code shares
 * per-port dictionaries. StartDrawFisheyeRegion stores a FisheyeDrawingData under a port.
 * MoveFisheye needs that entry and a _fisheyeData entry, turns a drag into PLAY_FisheyeEptzUpdate
 * commands and refreshes the warp points. DrawFisheyeRegion then renders those points and the
 * region rectangles with GDI+ on a device context. Reconnection runs through two queues drained by
 * ProcessReconnectionQueue under a semaphore.
 */
using Microsoft.Maui.Graphics;
namespace ZenbeTra.Services.Device
{
    using ZenbeTra.Cryptography;
    using System.Collections.Concurrent;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Timers;
    using Avalonia.Threading;
    using Dahua.NetSDK;
    using Dahua.PlaySDK;
    using IBCS;
    using ZenbeTra.Core;
    using ZenbeTra.Core.Parallel;
    using ZenbeTra.Logging;
    using ZenbeTra.Models;
    using ZenbeTra.Models.Enums;
    using ZenbeTra.Models.Results;
    using ZenbeTra.Services.Analytics;
    using ZenbeTra.Services.Component;
    using ZenbeTra.Services.Device.Exceptions;
    using ZenbeTra.Services.Message;
    using ZenbeTra.Services.Toast;
    using ZenbeTra.Services.Tunneling;
    using ZenbeTra.Services.User;
    using ZenbeTraModels = ZenbeTra.Models;

    public partial class DeviceService : IDeviceService
    {
        #region Constructors and Destructors

        /// <summary>
        /// Devices that lost their connection, keyed by a string.
        /// </summary>
        private readonly ConcurrentDictionary<string, Device>
            _devicesLostConnection = new ConcurrentDictionary<string, Device>();

        private readonly ConnectionQueue _connectionQueue = new ConnectionQueue();

        private readonly List<Device> _connectedDevices = new List<Device>();

        private List<Channel> _connectedChannels = new List<Channel>();

        /// <summary>
        /// The delegate maps in this block hold each native callback per port, so the delegate
        /// object stays reachable while native code keeps a pointer to it.
        /// </summary>
        private readonly Dictionary<int, fDrawCBFunEx> _drawExCallbackDelegates = new Dictionary<int, fDrawCBFunEx>();

        private readonly Dictionary<int, fEncChangeCBFun> _encodeChangeCallbackDelegates = new Dictionary<int, fEncChangeCBFun>();

        private readonly Dictionary<int, FileRefDoneCBFunEX> _fileRefDoneCallbackDelegates =
            new Dictionary<int, FileRefDoneCBFunEX>();

        private readonly Dictionary<int, fCBDecode> _decodeCallbackDelegates = new Dictionary<int, fCBDecode>();

        /// <summary>
        /// Maps a uint key to the channel and the action that receives the resulting image.
        /// </summary>
        private readonly Dictionary<uint, (Channel Channel, Action<IImage> OnSuccess)> _snapshotCallbacks =
            new Dictionary<uint, (Channel Channel, Action<IImage> OnSuccess)>();

        private readonly Dictionary<int, int> _sdkPortsConvertFile = new Dictionary<int, int>();

        private readonly Dictionary<int, FileInformation> _openFiles = new Dictionary<int, FileInformation>();

        private readonly Dictionary<int, ZenbeTra.Models.Enums.StreamType> _streamTypes =
            new Dictionary<int, ZenbeTra.Models.Enums.StreamType>();

        private readonly Dictionary<int, FileEndCBFun> _fileEndCallbackDelegates = new Dictionary<int, FileEndCBFun>();

        private readonly Dictionary<string, DateTime> _timeStatusChannel = new Dictionary<string, DateTime>();

        /// <summary>
        /// Maps a native handle to its PlaySDK port; _handlers below holds the reverse direction.
        /// </summary>
        private readonly ConcurrentDictionary<nint, int> _sdkPorts = new ConcurrentDictionary<nint, int>();

        private readonly ConcurrentDictionary<int, FISHEYE_OPTPARAM> _connectedFisheye =
            new ConcurrentDictionary<int, FISHEYE_OPTPARAM>();

        private readonly ConcurrentDictionary<int, nint> _handlers = new ConcurrentDictionary<int, nint>();

        private readonly ConcurrentDictionary<nint, int> _sdkPortsPlayback = new ConcurrentDictionary<nint, int>();

        private readonly ConcurrentDictionary<nint, NET_DEVICEINFO_Ex> _deviceInfo = new ConcurrentDictionary<nint, NET_DEVICEINFO_Ex>();

        /// <summary>
        /// Stores active fisheye data by port index.
        /// </summary>
        private readonly ConcurrentDictionary<int, FisheyeWarpData> _fisheyeData = new ConcurrentDictionary<int, FisheyeWarpData>();
        /// <summary>
        /// The video grid item showing each port.
        /// </summary>
        private readonly ConcurrentDictionary<int, IVideoGridItem> _componentForPort = new ConcurrentDictionary<int, IVideoGridItem>();

        /// <summary>
        /// Stores the fisheye information callback function.
        /// </summary>
        private readonly ConcurrentDictionary<int, CbFishEyeInfoFun> _fishEyeInfoCallbackDelegates =
            new ConcurrentDictionary<int, CbFishEyeInfoFun>();

        /// <summary>
        /// Stores the IVS related callback function.
        /// </summary>
        private readonly ConcurrentDictionary<int, fIVSInfoCallbackFunc> _ivsInfoCallbackDelegates =
            new ConcurrentDictionary<int, fIVSInfoCallbackFunc>();

        /// <summary>
        /// File information kept per port for the start of a video.
        /// </summary>
        private readonly ConcurrentDictionary<int, FileInformation> _initialVideoDates =
            new ConcurrentDictionary<int, FileInformation>();

        /// <summary>
        /// Stores the port SDK callback function.
        /// </summary>
        private readonly ConcurrentDictionary<int, DrawCBFun> _drawCallbackDelegates =
            new ConcurrentDictionary<int, DrawCBFun>();

        /// <summary>
        /// Stores the data related to the drawing of the fisheye image.
        /// </summary>
        private readonly ConcurrentDictionary<int, FisheyeDrawingData> _fisheyeDrawingData =
            new ConcurrentDictionary<int, FisheyeDrawingData>();

        /// <summary>
        /// Last call time per native handle.
        /// </summary>
        private readonly ConcurrentDictionary<nint, DateTime> _lastCallTimes = new ConcurrentDictionary<nint, DateTime>();

        /// <summary>
        /// Devices waiting for Reconnect; ProcessReconnection keeps at most one entry per serial.
        /// </summary>
        private readonly Queue<Device> _reconnectionDevices = new Queue<Device>();


        private readonly Queue<Device> _connectionDevices = new Queue<Device>();

        /// <summary>
        /// Reconnected devices whose channels still have to be reopened; OpenChannelReconnect
        /// drains it.
        /// </summary>
        private readonly Queue<Device> _openChannelsList = new Queue<Device>();

        private readonly ConcurrentDictionary<string, Device> _disconnectionDevices =
            new ConcurrentDictionary<string, Device>();

        /// <summary>
        /// Serializes PLAY_ReleasePort calls in ReleasePort.
        /// </summary>
        private readonly object _portLock = new object();
        private readonly Avalonia.Threading.DispatcherTimer _timers = new Avalonia.Threading.DispatcherTimer();

        private nint _currentTalkHandle = IntPtr.Zero;

        private readonly Semaphore _componentSemaphore = new Semaphore(1, 1);
        private readonly SemaphoreSlim _disconnectionSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Lets only one ProcessReconnectionQueue run drain the queues at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private SemaphoreSlim _SemaphoreSlimTryConnectChannel = new SemaphoreSlim(1, 1);

        private readonly object _playLock = new object();

        private readonly Dictionary<nint, DownloadInfo> _downloads = new Dictionary<nint, DownloadInfo>();

        private readonly Dictionary<int, nint> _sdkPortForDownloads = new Dictionary<int, nint>();


        /// <summary>
        /// Injected services are stored first, because _analyticsService is read later in this
        /// constructor to create the session tracker.
        /// </summary>
        public DeviceService(IComponentService componentService, IAnalyticsService analyticsService,
            ITunnelingService tunnelingService, IToastService toastService, IUserService userService, IMessageService messageService, IIBCSAdapter iBCSAdapter = null)
        {
            this._componentService = componentService;
            this._analyticsService = analyticsService;
            this._tunnelingService = tunnelingService;
            this._toastService = toastService;
            this._userService = userService;
            _ibcsAdapter = iBCSAdapter;
            this._messageService = messageService;

            // Each native callback is created once and kept in a field. Passing a field-held
            // delegate keeps it alive for as long as the SDK may call it.
            this._realDataCallback = new fRealDataCallBackEx2(this.OnRealData);
            this._disconnectCallback = new fDisConnectCallBack(this.OnDisconnect);
            this._reConnectCallback = new fHaveReConnectCallBack(this.OnReconnect);
            this._snapshotCallback = new fSnapRevCallBack(this.OnSnapshot);
            this._audioDataCallback = new fAudioDataCallBack(this.OnAudioData);
            this._downloadPosCallback = new fDownLoadPosCallBack(this.OnDownloadPos);
            this._dataCallback = new fDataCallBack(this.OnData);
            this._ivsInfoCallback = new fIVSInfoCallbackFunc(this.OnIvsData);
            this._videoSessionTracker = new VideoSessionTracker(this._analyticsService.GetUserId());

            // Initializes the NetSDK with the disconnect callback before the reconnect and
            // snapshot callbacks are registered and the connect wait time and retry count are set.
            NetSDKNative.CLIENT_InitEx(this._disconnectCallback, IntPtr.Zero, IntPtr.Zero);
            NetSDKNative.CLIENT_SetAutoReconnect(this._reConnectCallback, IntPtr.Zero);
            NetSDKNative.CLIENT_SetSnapRevCallBack(this._snapshotCallback, IntPtr.Zero);
            NetSDKNative.CLIENT_SetConnectTime(5000, 5);

            // The alarm message callback is registered only when the Alarm feature flag is on.
            if (Constants.Features.Alarm)
            {
                _callbackDelegate = new fMessCallBackEx(AlarmCallback);
                NetSDKNative.CLIENT_SetDVRMessCallBackEx1(_callbackDelegate, IntPtr.Zero);
            }

            if (Constants.Features.NetworkParam)
            {
                // Two NET_PARAM profiles are applied, one for byNetType 0 and one for byNetType 1.
                // The second doubles the connect, info and search timeouts to 10000 and sets
                // nWaittime to 20000.
                NETClient.SetNetworkParam(new NET_PARAM
                 {
                    byNetType = 0,
                    byPlaybackBufSize = 0,
                    nConnectBufSize = 256000,
                    nConnectTime = 5000,
                    nConnectTryNum = 1,
                    nGetConnInfoTime = 5000,
                    nGetDevInfoTime = 5000,
                    nPicBufSize = 0,
                    nSearchRecordTime = 5000,
                    nSubConnectSpaceTime = 500,
                    bDetectDisconnTime = 0,
                    nWaittime = 5000,
                });

                NETClient.SetNetworkParam(new NET_PARAM
                {
                    byNetType = 1,
                    byPlaybackBufSize = 0,
                    nConnectBufSize = 0,
                    nConnectTime = 10000,
                    nConnectTryNum = 1,
                    nGetConnInfoTime = 10000,
                    nGetDevInfoTime = 10000,
                    nPicBufSize = 0,
                    nSearchRecordTime = 10000,
                    nSubConnectSpaceTime = 500,
                    bDetectDisconnTime = 0,
                    nWaittime = 20000,
                });
            }

            // The SDK log folder is a Library/Logs subfolder under the documents folder on macOS
            // and a Logs subfolder under application data elsewhere. It is created only when
            // NetSDK logging is enabled.
            string logPath;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
            {
                logPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "Library", "Logs", "ZenbeTra"
                );
            }
            else
            {
                logPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "ZenbeTra", "Logs"
                );
            }

            if (Constants.Logs.EnableDhnetLogs)
            {
                Directory.CreateDirectory(logPath);

                string fileName = Path.Combine(logPath, "sdk_log.log");
                // Of the set flags, only bSetFilePath is 1; the size, count and print-strategy
                // flags are 0.
                var accesInfo = new NET_LOG_SET_PRINT_INFO
                {
                    bSetFilePath = 1,
                    szLogFilePath = fileName,
                    bSetFileSize = 0,
                    nFileSize = 1024 * 10,
                    bSetFileNum = 0,
                    nFileNum = 10,
                    bSetPrintStrategy = 0,
                    nPrintStrategy = 0
                };
                // dwSize is filled after construction with the marshalled size of the struct,
                // which the native call reads along with the struct.
                accesInfo.dwSize = (uint)Marshal.SizeOf(accesInfo);
                NetSDKNative.CLIENT_LogOpen(ref accesInfo);
            }

            if (Constants.Logs.EnableDhplayLogs)
            {
                PlaySDKNative.PLAY_SetPrintLogLevel(LOG_LEVEL.LOG_LEVEL_ALL);
            }

            // Four timers drive periodic work: a 250 ms general tick, channel validation at
            // Constants.Parameters.TimeChannelValidate, relay metrics every
            // TimeSentiTimeRelayElastic minutes (converted to milliseconds), and a 500 ms UI
            // dispatcher tick for network stats.
            this._timer = new System.Timers.Timer(250);
            this._timer.Elapsed += this.OnTimerElapsed;
            this._timer.Start();

            this._timerChannel = new System.Timers.Timer(Constants.Parameters.TimeChannelValidate);
            this._timerChannel.Elapsed += this.OnTimerElapsedChannel;
            this._timerChannel.Start();

            this._timerRelayMetrics = new System.Timers.Timer(
                TimeSpan.FromMinutes(Constants.Parameters.TimeSentiTimeRelayElastic).TotalMilliseconds
            );
            this._timerRelayMetrics.Elapsed += this.OnTimerElapsedTimeRelayMetrics;
            this._timerRelayMetrics.Start();

            _timers = new Avalonia.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            _timers.Tick += this.UpdateNetworkStats;
            _timers.Start();

            // With an IBCS adapter present, each message returned by RetryConnectionServer is
            // written to the info log.
            if (this._ibcsAdapter != null)
            {
                foreach (var message in _ibcsAdapter.RetryConnectionServer())
                {
                    Log.Info(message);
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher tick but moves the work off it. ParallelHelper.Post walks the
        /// active components and queues one UpdateDataFlow per component whose channel's DeviceId
        /// matches a connected device. The port is read before the inner Post, so that call uses
        /// the port the component had when the loop saw it. Components with no matching device are
        /// skipped.
        /// </summary>
        private void UpdateNetworkStats(object sender, EventArgs e)
        {
            ParallelHelper.Post(() =>
            {
                foreach (var component in _componentService.GetAllActiveComponents())
                {
                    var port = component.CurrentConnection.SDKPort;
                    var device = _connectedDevices.Find(c => c.Id == component.CurrentConnection?.Channel?.DeviceId);

                    if (device is not null)
                    {
                        ParallelHelper.Post(() =>
                        {
                            UpdateDataFlow(port, device.LoginId, component, component.CurrentVisualization.StreamType);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Turns a pointer drag into fisheye e-PTZ commands for a port. Port 0, or a port lacking
        /// either _fisheyeData or _fisheyeDrawingData, returns without any change. The target
        /// window comes from the drag start position in the current visualization's layout. Every
        /// failed SDK update is logged with its error code and processing continues.
        /// </summary>
        public void MoveFisheye(IntPtr handle, EptzCommandParameter eptzData, int nPort)
        {
            if (nPort == 0 || !_fisheyeData.TryGetValue(nPort, out var warpData) || warpData == null)
                return;

            if (!_fisheyeDrawingData.TryGetValue(nPort, out var drawingData) || drawingData == null)
                return;

            int windowId = FisheyeDrawingProperties.ByVisualization(warpData.Visualization).GetRegionByPosition(eptzData.InitialX, eptzData.InitialY);

            var message = new FISHEYE_EPTZPARAM
            {
                winId = windowId,
                reserved0 = new int[6],
                reserved1 = new int[7],
            };

            // The main region of a non-panoramic layout: a start outside the main region's bounds
            // stops here. Because this branch runs only when WarpIsPanoramic is false, arg1 is
            // always 0 here.
            if (windowId == drawingData.DrawingProperties.MainRegion && !drawingData.DrawingProperties.WarpIsPanoramic)
            {
                if (!IsPointInMainRegion(eptzData, drawingData.DrawingProperties))
                    return;

                message = new FISHEYE_EPTZPARAM
                {
                    ePtzCmd = FISHEYE_EPTZCMD.FOUR_WARP_MOVE_WINS_ZOOM_OUT,
                    arg1 = drawingData.DrawingProperties.WarpIsPanoramic ? 1 : 0
                };

                if (!PlaySDKNative.PLAY_FisheyeEptzUpdate(nPort, ref message))
                {
                    int errorCode = PlaySDKNative.LastErrorCode;
                    var exception = new FisheyeException(errorCode);
                    Log.Error("{0}: {1}", nameof(FISHEYE_EPTZPARAM), errorCode);
                }

                // Works out which warp outline the drag hit. If it hit a secondary region's
                // outline drawn inside the main view, that region is moved through
                // MoveWarpRegionInMain.
                drawingData.ActiveRegion = this.GetRegionByWarp(drawingData, eptzData);

                if (_fisheyeDrawingData.ContainsKey(nPort))
                {
                    if (drawingData.ActiveRegion.HasValue && drawingData.ActiveRegion.Value != drawingData.DrawingProperties.MainRegion)
                    {
                        this.MoveWarpRegionInMain(eptzData, drawingData, nPort);
                    }
                }
            }
            else
            {
                // Any other window, or a panoramic layout, moves only when the drag has a nonzero
                // delta. The struct is passed by ref, so arg2 and arg3 start from whatever the
                // first call left in it. Y counts double: DeltaX 5, DeltaY 3 adds 5 to arg2 and 6
                // to arg3.
                if (eptzData.DeltaX != 0 || eptzData.DeltaY != 0)
                {
                    message.ePtzCmd = FISHEYE_EPTZCMD.FOUR_WARP_MOVE_WINS_ZOOM_OUT;
                    message.arg1 = 2;
                    if (!PlaySDKNative.PLAY_FisheyeEptzUpdate(nPort, ref message))
                    {
                        int errorCode = PlaySDKNative.LastErrorCode;
                        var exception = new FisheyeException(errorCode);
                        Log.Error("{0}: {1}", nameof(FISHEYE_EPTZPARAM), errorCode);
                    }

                    message.ePtzCmd = FISHEYE_EPTZCMD.FOUR_WARP_CENTER_ROTATION_SETEX;
                    message.arg2 = (int)(eptzData.DeltaX + message.arg2);
                    message.arg3 = (int)((eptzData.DeltaY * 2) + message.arg3);
                    if (!PlaySDKNative.PLAY_FisheyeEptzUpdate(nPort, ref message))
                    {
                        int errorCode = PlaySDKNative.LastErrorCode;
                        var exception = new FisheyeException(errorCode);
                        Log.Error("{0}: {1}", nameof(FISHEYE_EPTZPARAM), errorCode);
                    }
                }
            }

            // Refreshes the stored warp outlines after every path that gets past the early
            // returns, so the next draw reflects the move.
            this.UpdateWarpPoints(drawingData);
        }

        /// <summary>
        /// Turns a drag into a signed rotation amount around the main region's center, using
        /// coordinates relative to the main region's offset. angle1 is the current point's angle
        /// and angle2 the previous point's (current minus last delta). The size is the current
        /// distance from center times 1400, and the sign is negative when angle1 - angle2 &lt;= 0.
        /// Example: shares 0.5 by 1.0, offset 0, center (0.25, 0.5), current (0.35, 0.5), last
        /// delta (0, 0.1). Then angle1 = 0, angle2 = -π/4, the difference is positive, and the
        /// result is 140.
        /// </summary>
        private int GetFisheyeRotation(EptzCommandParameter eptzData, FisheyeDrawingProperties fisheyeProperties)
        {
            var initialOffsetRatio = fisheyeProperties.GetRegionOffsetRatio(fisheyeProperties.MainRegion);
            var x1 = eptzData.CurrentX - eptzData.LastDeltaX - initialOffsetRatio.Item1;
            var y1 = eptzData.CurrentY - eptzData.LastDeltaY - initialOffsetRatio.Item2;
            var x2 = eptzData.CurrentX - initialOffsetRatio.Item1;
            var y2 = eptzData.CurrentY - initialOffsetRatio.Item2;

            const double divisor = 2;

            var centerX = fisheyeProperties.MainColumnShare / divisor;
            var centerY = fisheyeProperties.MainRowShare / divisor;

            var deltaX1 = x1 - centerX;
            var deltaY1 = y1 - centerY;
            var deltaX2 = x2 - centerX;
            var deltaY2 = y2 - centerY;

            var angle1 = Math.Atan2(deltaY2, deltaX2);
            var angle2 = Math.Atan2(deltaY1, deltaX1);

            // On the left half, Atan2 jumps between +π and -π when a point crosses the center row.
            // Adding or subtracting 2π keeps angle1 on the same side as angle2, so the sign
            // reflects the real turn direction.
            if (y1 > fisheyeProperties.MainRowShare / 2 &&
                x1 <= fisheyeProperties.MainColumnShare / 2 &&
                y2 <= fisheyeProperties.MainRowShare / 2 &&
                x2 <= fisheyeProperties.MainColumnShare / 2)
            {
                angle1 += (2 * Math.PI);
            }
            else if (y1 <= fisheyeProperties.MainRowShare / 2 &&
                     x1 <= fisheyeProperties.MainColumnShare / 2 &&
                     y2 > fisheyeProperties.MainRowShare / 2 &&
                     x2 <= fisheyeProperties.MainColumnShare / 2)
            {
                angle1 -= (2 * Math.PI);
            }

            var movement = Math.Sqrt(Math.Pow(deltaX2, 2) + Math.Pow(deltaY2, 2)) * 1400;

            if (angle1 - angle2 <= 0)
            {
                movement *= -1;
            }

            return (int)movement;
        }

        /// <summary>
        /// Moves a secondary region's warp window, targeting ActiveRegion, or winId 0 when it has
        /// no value. The rotation step is scaled by 6 for panoramic layouts and 0.5 otherwise, with
        /// Y tripled on top. Example: DeltaX 10 and DeltaY 4 add 5 and 6 when non-panoramic, and 60
        /// and 72 when panoramic. Both values are added to what the ref call left in arg2 and arg3.
        /// </summary>
        private void MoveWarpRegionInMain(EptzCommandParameter eptzData, FisheyeDrawingData drawingData, int portHandle)
        {
            var message = new FISHEYE_EPTZPARAM();

            if (drawingData.ActiveRegion.HasValue)
            {
                message.winId = drawingData.ActiveRegion.Value;
            }

            message.reserved0 = new int[6];
            message.reserved1 = new int[7];

            message.ePtzCmd = FISHEYE_EPTZCMD.FOUR_WARP_MOVE_WINS_ZOOM_OUT;
            message.arg1 = drawingData.DrawingProperties.WarpIsPanoramic ? 2 : 0;
            if (!PlaySDKNative.PLAY_FisheyeEptzUpdate(portHandle, ref message))
            {
                int errorCode = PlaySDKNative.LastErrorCode;
                var exception = new FisheyeException(errorCode);
                Log.Error("{0}: {1}", nameof(FISHEYE_EPTZPARAM), errorCode);
            }

            message.ePtzCmd = FISHEYE_EPTZCMD.FOUR_WARP_CENTER_ROTATION_SETEX;
            double movement = drawingData.DrawingProperties.WarpIsPanoramic ? 6 : 0.5;
            message.arg2 = (int)((eptzData.DeltaX * movement) + message.arg2);
            message.arg3 = (int)((eptzData.DeltaY * movement * 3) + message.arg3);
            if (!PlaySDKNative.PLAY_FisheyeEptzUpdate(portHandle, ref message))
            {
                int errorCode = PlaySDKNative.LastErrorCode;
                var exception = new FisheyeException(errorCode);
                Log.Error("{0}: {1}", nameof(FISHEYE_EPTZPARAM), errorCode);
            }
        }

        /// <summary>
        /// Creates the drawing state for a port and computes its warp points before storing it, so
        /// any reader of _fisheyeDrawingData finds the points already filled. An existing entry for
        /// the port is replaced.
        /// </summary>
        public void StartDrawFisheyeRegion(int port, FisheyeVisualization fisheyeVisualization)
        {
            var fisheyeData = new FisheyeDrawingData
            {
                DrawingProperties = FisheyeDrawingProperties.ByVisualization(fisheyeVisualization),
                PortHandle = port,
                WarpPoints = new ConcurrentDictionary<int, List<FISHEYE_POINT2D>>(),
            };
            this.UpdateWarpPoints(fisheyeData);
            _fisheyeDrawingData[port] = fisheyeData;
        }

        /// <summary>
        /// Outline pen for a window: color looked up by window id, width 2, plain line ends.
        /// </summary>
        private System.Drawing.Pen GetFisheyeRegionPen(int winId)
        {
            return new System.Drawing.Pen(FisheyeWindowToColorMap[winId], 2)
            {
                EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor,
                StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor,
            };
        }

        /// <summary>
        /// Maps SDK warp points, which lie in a 0..8191 space, into pixels inside the main region.
        /// Each point is scaled by the main region's pixel width or height and shifted by the main
        /// region's offset. Example: width 800 and MainColumnShare 0.5 give columnShare 400, so x
        /// 4096 maps to about 200 plus the offset. Points at (0,0) and (-1,-1) are skipped. An
        /// empty list is returned when warps are not drawn or the region has no points.
        /// </summary>
        private List<System.Drawing.PointF> AdjustWarpPoints(FisheyeDrawingData fisheyeData, int regionNumber, double currentWidth, double currentHeigth)
        {
            var points = new List<System.Drawing.PointF>();

            var fisheyeProperties = fisheyeData.DrawingProperties;

            List<FISHEYE_POINT2D> warpPoints = null;

            if (fisheyeProperties.WarpIsDrawn && fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.TryGetValue(regionNumber, out warpPoints))
            {
                const double divisor = 8191.0;

                const float initialValue = -1;

                var columnShare = currentWidth * fisheyeProperties.MainColumnShare;
                var rowShare = currentHeigth * fisheyeProperties.MainRowShare;
                var drawingOffsetRatio = fisheyeProperties.GetRegionOffsetRatio(fisheyeProperties.MainRegion);
                var regionOffsetWidth = currentWidth * drawingOffsetRatio.Item1;
                var regionOffsetHeigth = currentHeigth * drawingOffsetRatio.Item2;
                var adjustedPointX = initialValue;
                var adjustedPointY = initialValue;

                for (int i = 0; i < warpPoints.Count; i++)
                {
                    if (warpPoints[i].x != 0 || warpPoints[i].y != 0)
                    {
                        if (warpPoints[i].x != -1 || warpPoints[i].y != -1)
                        {
                            adjustedPointX = (float)((warpPoints[i].x * columnShare / divisor) + regionOffsetWidth);
                            adjustedPointY = (float)((warpPoints[i].y * rowShare / divisor) + regionOffsetHeigth);
                            points.Add(new System.Drawing.PointF(adjustedPointX, adjustedPointY));
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// For each region of the layout, draws the warp outline when points exist, then the
        /// region's frame rectangle.
        /// </summary>
        private void DrawFisheyeRegion(IntPtr hDc, FISHEYE_OPTPARAM optParam, FisheyeDrawingData fisheyeData)
        {
            for (int regionNumber = 0; regionNumber < fisheyeData.DrawingProperties.NumberOfRegions; regionNumber++)
            {
                if (fisheyeData.DrawingProperties.WarpIsDrawn && fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.ContainsKey(regionNumber))
                {
                    this.DrawFisheyeRegionWarp(hDc, fisheyeData, regionNumber);
                }

                if (fisheyeData.DrawingProperties.NumberOfRegions > 0)
                {
                    DrawFisheyeRegionRectangle(hDc, fisheyeData.DrawingProperties, regionNumber);
                }
            }
        }

        /// <summary>
        /// Frames one region at its offset, sized by the main or secondary shares and reduced by 2
        /// pixels so the 2-pixel pen stays inside. Example: a width of 800 and share 0.5 give a
        /// 398-pixel-wide rectangle.
        /// </summary>
        private void DrawFisheyeRegionRectangle(IntPtr hDc, FisheyeDrawingProperties fisheyeProperties, int regionNumber)
        {
            using Graphics graphics = Graphics.FromHdc(hDc); // obtem o objeto GDI+

            var pen = this.GetFisheyeRegionPen(regionNumber);

            var currentWidth = graphics.VisibleClipBounds.Width;
            var currentHeigth = graphics.VisibleClipBounds.Height;

            var drawingOffsetRatio = fisheyeProperties.GetRegionOffsetRatio(regionNumber);
            var regionOffsetWidth = (drawingOffsetRatio.Item1 * currentWidth);
            var regionOffsetHeigth = (drawingOffsetRatio.Item2 * currentHeigth);

            var rectangleWidth = (currentWidth * (fisheyeProperties.MainRegion == regionNumber ? fisheyeProperties.MainColumnShare : fisheyeProperties.SecondaryColumnShare)) - 2;
            var rectangleHeigth = (currentHeigth * (fisheyeProperties.MainRegion == regionNumber ? fisheyeProperties.MainRowShare : fisheyeProperties.SecondaryRowShare)) - 2;

            const double rectangleMargin = 0.1;

            graphics.DrawRectangle(pen, (float)(regionOffsetWidth + rectangleMargin), (float)(regionOffsetHeigth + rectangleMargin), (float)rectangleWidth, (float)rectangleHeigth);
        }

        /// <summary>
        /// Reads the clip size for scaling, releases this Graphics, then hands the points to
        /// DrawPoints, which opens its own Graphics on the same context.
        /// </summary>
        private void DrawFisheyeRegionWarp(IntPtr hDc, FisheyeDrawingData fisheyeData, int regionNumber)
        {
            Graphics graphics = Graphics.FromHdc(hDc); // obtem o objeto GDI+

            var currentWidth = graphics.VisibleClipBounds.Width;
            var currentHeigth = graphics.VisibleClipBounds.Height;

            var points = this.AdjustWarpPoints(fisheyeData, regionNumber, currentWidth, currentHeigth);
            var pen = this.GetFisheyeRegionPen(regionNumber);

            graphics.Dispose();

            this.DrawPoints(hDc, points, pen);
        }

        /// <summary>
        /// Joins consecutive points into a polyline. A segment is skipped when either end is still
        /// the (-1,-1) start marker, or when it jumps between opposite edges, such as x at the full
        /// width to x 0, or y at the full height to y 0. A skipped point still becomes the previous
        /// point for the next segment.
        /// </summary>
        private void DrawPoints(IntPtr hDc, List<System.Drawing.PointF> points, System.Drawing.Pen pen)
        {
            using Graphics graphics = Graphics.FromHdc(hDc);

            var currentWidth = graphics.VisibleClipBounds.Width;
            var currentHeigth = graphics.VisibleClipBounds.Height;

            var previousPoint = new System.Drawing.PointF(-1, -1);

            foreach (var point in points)
            {
                if (previousPoint.X != -1 && previousPoint.Y != -1 &&
                    (previousPoint.X != currentWidth || point.X != 0) && (point.X != currentWidth || previousPoint.X != 0) &&
                    (previousPoint.Y != currentHeigth || point.Y != 0) && (point.Y != currentHeigth || previousPoint.Y != 0))
                {
                    graphics.DrawLine(pen, previousPoint.X, previousPoint.Y, point.X, point.Y);
                }

                previousPoint = new System.Drawing.PointF(point.X, point.Y);
            }
        }

        /// <summary>
        /// Iterates a snapshot of the connected channels. A session starts with true for connected
        /// IP channels and false for connected serial channels. Every other channel is ignored.
        /// </summary>
        public void StartSessionTracker()
        {
            this._connectedChannels.ToList().ForEach(c =>
            {
                if (c.ConnectionType == Connection.ip && c.Status == ComponentStatus.Connected)
                {
                    this._videoSessionTracker.StartSession(c.Id.ToString(), true);
                }
                else if (c.ConnectionType == Connection.serial && c.Status == ComponentStatus.Connected)
                {
                    this._videoSessionTracker.StartSession(c.Id.ToString(), false);
                }
            });
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the internal list itself, so callers see and affect the service's live state.
        /// </summary>
        public List<Device> ConnectedDevices
        {
            get
            {
                return _connectedDevices;
            }
        }
        #endregion

        /// <summary>
        /// Queues a device for reconnection unless one with the same serial is already waiting.
        /// </summary>
        public void ProcessReconnection(Device device)
        {
            if (!this._reconnectionDevices.Where(d => d.Serial == device.Serial).Any())
            {
                this._reconnectionDevices.Enqueue(device);
            }
        }

        /// <summary>
        /// Drains the open-channels queue device by device and gathers all channel results into one
        /// list. It returns an empty list when the queue is empty.
        /// </summary>
        public async Task<List<ChannelResult>> OpenChannelReconnect()
        {
            List<ChannelResult> results = new List<ChannelResult>();
            while (this._openChannelsList.TryDequeue(out var device))
            {
                results.AddRange(await this.ConnectChannels(device));
            }

            return results;
        }

        /// <summary>
        /// If the semaphore is not obtained within 10 seconds, nothing happens. Otherwise it
        /// reconnects each queued device and immediately reopens its channels. If any channel fails
        /// to open, it clears both queues and _timeStatusChannel, which ends the loop. Errors are
        /// logged rather than rethrown.
        /// </summary>
        private async Task ProcessReconnectionQueue()
        {
            if (await this._semaphore.WaitAsync(10000))
            {
                try
                {
                    while (this._reconnectionDevices.TryDequeue(out var device))
                    {
                        if (await this.Reconnect(device))
                        {
                            if (!this._openChannelsList.Any(d => d.Serial == device.Serial))
                            {
                                this._openChannelsList.Enqueue(device);

                                if ((await this.OpenChannelReconnect()).Where(c => !c.IsSuccess).Any())
                                {
                                    this._reconnectionDevices.Clear();
                                    this._openChannelsList.Clear();
                                    this._timeStatusChannel.Clear();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error in ProcessReconnectionQueue: " + ex.Message);
                }
                finally
                {
                    // The semaphore is released only while its count is below 1, so its count
                    // stays at or below its maximum of 1. Both queues are emptied so the next run
                    // starts empty.
                    if (this._semaphore.CurrentCount < 1)
                    {
                        this._semaphore.Release();
                    }

                    this._reconnectionDevices.Clear();
                    this._openChannelsList.Clear();
                }
            }
        }

        /// <summary>
        /// Releases a PlaySDK port under _portLock and returns the SDK's success flag.
        /// </summary>
        private bool ReleasePort(int port)
        {
            lock (_portLock)
            {
                return PlaySDKNative.PLAY_ReleasePort(port);
            }
        }
    }
}
