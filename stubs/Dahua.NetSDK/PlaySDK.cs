// Stand-in for Dahua.PlaySDK (the vendor's P/Invoke wrapper over its native decoder/renderer): ports
// that take the stream, play, pause and keep a played time (running while they play), write the shown frame as a picture file
// and record the fisheye (dewarp) settings and commands they are given. Nothing is decoded or drawn.
using System.Collections.Concurrent;

namespace Dahua.PlaySDK;

public enum FISHEYE_OPERATETYPE { GET_PARAM = 1, SET_PARAMS = 2, FISHEYE_SET = 3 }

public struct FISHEYE_SIZE
{
    public int w;
    public int h;
}

public struct FISHEYE_OPTPARAM
{
    // The mount and calibrate modes are the caller's own enums (kept as given).
    public Enum mainMountMode;
    public Enum mainCalibrateMode;
    public int originX;
    public int originY;
    public int radius;
    public FISHEYE_SIZE mainStreamSize;
}

public enum FISHEYE_EPTZCMD
{
    FOUR_WARP_MOVE_WINS_ZOOM_OUT = 1,
    FOUR_WARP_CENTER_ROTATION_SETEX = 2
}

public struct FISHEYE_EPTZPARAM
{
    public FISHEYE_EPTZCMD ePtzCmd;
    public int winId;
    public int arg1;
    public int arg2;
    public int arg3;
    public int[] reserved0;
    public int[] reserved1;
}

public static partial class PlaySDKNative
{
    public const int PLAY_ERROR_PORT = 2;
    public const int PLAY_ORDER_ERROR = 2;
    public const int PLAY_NOT_OPENED = 5;

    public sealed partial class Port
    {
        public bool Open;
        public bool Playing;
        public bool Paused;
        public long Bytes;
        private uint _playedMs;
        private long _since;
        /// <summary>The played time: it runs on while the port plays and is not paused.</summary>
        public uint PlayedMs
        {
            get => _playedMs + (Playing && !Paused ? (uint)(Environment.TickCount64 - _since) : 0);
            set { _playedMs = value; _since = Environment.TickCount64; }
        }
        /// <summary>The time at the played time 0 (PLAY_QueryInfo answers it plus the played time).</summary>
        public DateTime Start = DateTime.Today;
        public bool Fisheye;
        public FISHEYE_OPTPARAM FisheyeParams;
        public List<FISHEYE_EPTZPARAM> Eptz = new();
    }

    /// <summary>The ports in use (for a host that wants to see what plays).</summary>
    public static ConcurrentDictionary<int, Port> Ports { get; } = new();

    [ThreadStatic] private static int _lastError;

    public static int LastErrorCode => _lastError;

    internal static Port Get(int port, bool open = true)
    {
        if (Ports.TryGetValue(port, out var p) && (!open || p.Open)) return p;
        _lastError = open ? PLAY_NOT_OPENED : PLAY_ERROR_PORT;
        return null;
    }

    public static bool PLAY_GetFreePort(out int plPort)
    {
        for (plPort = 1; plPort < 512; plPort++)
            if (Ports.TryAdd(plPort, new Port())) return true;
        _lastError = PLAY_ERROR_PORT;
        return false;
    }

    /// <summary>A port played or set a played time on the thread that has just begun a playback plays that
    /// playback, from its start; a played time set then is where that start lies (the played time's 0 is before it).</summary>
    private static void TakePlayback(Port port, uint startAt = 0)
    {
        if (Dahua.NetSDK.NetSDKNative.PlaybackBegun is not { } start) return;
        Dahua.NetSDK.NetSDKNative.PlaybackBegun = null;
        port.Start = start.AddMilliseconds(-startAt);
        port.PlayedMs = 0;
    }

    public static bool PLAY_ReleasePort(int nPort) => Ports.TryRemove(nPort, out _);

    public static bool PLAY_OpenStream(int nPort, IntPtr pFileHeadBuf, uint nSize, uint nBufPoolSize)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.Open = true;
        return true;
    }

    public static bool PLAY_CloseStream(int nPort)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.PlayedMs = port.PlayedMs;
        port.Open = port.Playing = false;
        return true;
    }

    public static bool PLAY_Play(int nPort, IntPtr hWnd)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.PlayedMs = port.PlayedMs;
        TakePlayback(port);
        port.Playing = true;
        port.Paused = false;
        return true;
    }

    public static bool PLAY_Stop(int nPort)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.PlayedMs = port.PlayedMs;
        port.Playing = false;
        return true;
    }

    public static bool PLAY_Pause(int nPort, uint nPause)
    {
        var port = Get(nPort);
        if (port == null || !port.Playing) return false;
        port.PlayedMs = port.PlayedMs;
        port.Paused = nPause != 0;
        return true;
    }

    public static bool PLAY_InputData(int nPort, IntPtr pBuf, uint nSize)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Bytes += nSize;
        if (port.RecordFile != null)
        {
            // A port that records writes what it is given into its file (the stand-in does not re-encode).
            var data = new byte[nSize];
            System.Runtime.InteropServices.Marshal.Copy(pBuf, data, 0, (int)nSize);
            using var file = new FileStream(port.RecordFile, FileMode.Append);
            file.Write(data);
        }
        return true;
    }

    public static uint PLAY_GetPlayedTimeEx(int nPort) => Get(nPort)?.PlayedMs ?? 0;

    public static bool PLAY_SetPlayedTimeEx(int nPort, uint nTime)
    {
        var port = Get(nPort);
        if (port == null) return false;
        TakePlayback(port, nTime);
        port.PlayedMs = nTime;
        return true;
    }

    public static bool PLAY_GetPictureSize(int nPort, ref int pWidth, ref int pHeight)
    {
        if (Get(nPort) == null) return false;
        pWidth = 64;
        pHeight = 48;
        return true;
    }

    /// <summary>Writes the frame the port shows to sFileName (a BMP picture).</summary>
    public static bool PLAY_CatchPicEx(int nPort, string sFileName, int ePicfomat)
    {
        var port = Get(nPort);
        if (port == null || !port.Playing) return false;
        File.WriteAllBytes(sFileName, Dahua.NetSDK.Frame.Bitmap(64, 48, 128));
        return true;
    }

    public static bool PLAY_StartFisheye(int nPort)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Fisheye = true;
        return true;
    }

    public static bool PLAY_OptFisheyeParams(int nPort, FISHEYE_OPERATETYPE operatetype, ref FISHEYE_OPTPARAM pOptParam)
    {
        var port = Get(nPort);
        if (port == null || !port.Fisheye) return false;
        if (operatetype == FISHEYE_OPERATETYPE.GET_PARAM) pOptParam = port.FisheyeParams;
        else port.FisheyeParams = pOptParam;
        return true;
    }

    public static bool PLAY_FisheyeEptzUpdate(int nPort, ref FISHEYE_EPTZPARAM pEptzParam)
    {
        var port = Get(nPort);
        if (port == null || !port.Fisheye) return false;
        lock (port.Eptz) port.Eptz.Add(pEptzParam);
        return true;
    }
}

public delegate void fIVSInfoCallbackFunc(IntPtr pIVSBuf, long nIVSType, long nIVSBufLen, long nFrameSeq, IntPtr pReserved, IntPtr pUserData);
public delegate void DrawCBFun(int nPort, IntPtr hDc, int nUser);
public delegate void fDrawCBFunEx(int nPort, int regionNum, IntPtr hDc, IntPtr pUserData);
public delegate void fEncChangeCBFun(int nPort, IntPtr pUserData);
public delegate void fCBDecode(int nPort, IntPtr pBuf, int nSize, IntPtr pFrameInfo, IntPtr pUserData, long nReserved);
public delegate void FileRefDoneCBFunEX(int nPort, bool bIndexCreated, int nUser);
public delegate void FileEndCBFun(int nPort, int nUser);
public delegate void CbFishEyeInfoFun(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY,
    uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData);

public struct FISHEYE_POINT2D
{
    public int x;
    public int y;
}
