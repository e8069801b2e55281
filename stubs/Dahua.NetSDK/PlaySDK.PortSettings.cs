// Stand-in for Dahua.PlaySDK (continued): engine, sound, speed, direction, picture colour,
// display region and recording-to-file calls on the ports; each is kept on the port (the sound
// played alone as SoundPort) so a caller can read it back. Nothing is decoded or drawn.
using System.Runtime.InteropServices;
using Dahua.NetSDK;

namespace Dahua.PlaySDK;

public enum DecodeType { SOFTDECODE = 1, Software = SOFTDECODE, HARDDECODE = 2, DirectSoft = 3 }
public enum RenderType { RENDER_GL = 1, OpenGL = RENDER_GL }
public enum LOG_LEVEL { LOG_LEVEL_CLOSE = 0, LOG_LEVEL_ALL = 6 }
public enum StreamMode : uint { STREAME_REALTIME = 0, STREAME_FILE = 1 }
public enum PLAY_MODE : uint { PLAY_MODE_REALTIME = 0, STREAME_FILE = 1 }
public enum PLAY_COMMAND { INPUTDATA, SETCOLOR, GETCOLOR, PLAY_AUXCONTROL_DEL_ALL_FISHEYE }

public struct COLOR_STRUCT
{
    public int pBrightness;
    public int pContrast;
    public int pSaturation;
    public int pHue;
}

public struct XVR_FishEye_Option
{
    public byte byViewNumber;
    public byte byDefaultViewNumber;
    public NET_RECT stuViewRect;
}

public static partial class PlaySDKNative
{
    public sealed partial class Port
    {
        public DecodeType Decode;
        public bool Sound;
        public float Speed = 1f;
        public uint Direction;
        public uint Volume;
        public int WaveAdjust;
        public COLOR_STRUCT Color = new() { pBrightness = 64, pContrast = 64, pSaturation = 64, pHue = 64 };
        public NET_RECT? Region;
        public uint OpenMode;
        public string RecordFile;
        public Dictionary<int, bool> Ivs = new();
        public bool PrivateData;
        public (int Width, int Height) View;
        public CbFishEyeInfoFun FisheyeInfo;
        public int Enhance = -1;
    }

    public static bool PLAY_SetFishEyeInfoCallBack(int nPort, CbFishEyeInfoFun pFishEyeInfoFun, int pUserData)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.FisheyeInfo = pFishEyeInfoFun;
        return true;
    }

    /// <summary>Picture enhancement (noise reduction) level of the port; -1 turns it off.</summary>
    public static bool PLAY_SetSEnhanceMode(int nPort, int level)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.Enhance = level;
        return true;
    }

    public static bool PLAY_SetEngine(int nPort, DecodeType decodeType, RenderType renderType)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.Decode = decodeType;
        return true;
    }

    public static bool PLAY_SetIVSCallBack(int nPort, fIVSInfoCallbackFunc pFunc, int pUserData) => Get(nPort, false) != null;

    public static int PLAY_GetLastErrorEx() => _lastError;

    public static int PLAY_GetLastError(int nPort) => _lastError;

    public static bool PLAY_CloseFile(int nPort) => PLAY_CloseStream(nPort);

    public static void PLAY_SetPrintLogLevel(LOG_LEVEL level) { }

    /// <summary>The port whose sound plays alone (PLAY_PlaySound, until PLAY_StopSound), 0 for none.</summary>
    public static int SoundPort { get; private set; }

    public static bool PLAY_PlaySound(int nPort)
    {
        if (Get(nPort) == null) return false;
        SoundPort = nPort;
        return true;
    }

    public static bool PLAY_StopSound()
    {
        SoundPort = 0;
        return true;
    }

    public static bool PLAY_PlaySoundShare(int nPort) => SetSound(nPort, true);

    public static bool PLAY_StopSoundShare(int nPort) => SetSound(nPort, false);

    private static bool SetSound(int nPort, bool on)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Sound = on;
        return true;
    }

    public static bool PLAY_SetPlaySpeed(int nPort, float fCoff)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Speed = fCoff;
        return true;
    }

    public static bool PLAY_SetPlayDirection(int nPort, uint emDirection)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Direction = emDirection;
        return true;
    }

    public static bool PLAY_SetVolume(int nPort, uint nVolume)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Volume = nVolume;
        return true;
    }

    public static bool PLAY_AdjustWaveAudio(int nPort, int nCoefficient)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.WaveAdjust = nCoefficient;
        return true;
    }

    public static bool PLAY_SetPicQuality(int nPort, uint bHighQuality) => Get(nPort, false) != null;

    public static bool PLAY_SetCapturePictureMode(int nPort, int captureMode) => Get(nPort, false) != null;

    public static bool PLAY_SetStreamOpenMode(int nPort, uint nMode)
    {
        var port = Get(nPort, false);
        if (port == null) return false;
        port.OpenMode = nMode;
        return true;
    }

    public static bool PLAY_ResetBuffer(int nPort, uint nBufType)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Bytes = 0;
        return true;
    }

    /// <summary>Starts writing what the port is given into sFileName; 1 on success, 0 on failure.</summary>
    public static int PLAY_StartDataRecordEx(int nPort, string sFileName, int idataType, Delegate fListenter, IntPtr pUserData)
    {
        var port = Get(nPort);
        if (port == null || !port.Playing) return 0;
        File.WriteAllBytes(sFileName, Array.Empty<byte>());
        port.RecordFile = sFileName;
        return 1;
    }

    public static bool PLAY_StopDataRecord(int nPort)
    {
        var port = Get(nPort);
        if (port?.RecordFile == null) return false;
        port.RecordFile = null;
        return true;
    }

    /// <summary>Data still waiting in the port's buffers: none, as the stand-in takes it at once.</summary>
    public static int PLAY_GetBufferValue(int nPort, uint nBufType) => 0;

    public static int PLAY_GetSourceBufferRemain(int nPort) => 0;

    public static bool PLAY_ViewResolutionChanged(int nPort, int nWidth, int nHeight, int nRegionNum)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.View = (nWidth, nHeight);
        return true;
    }

    /// <summary>The bit rate of what the port was given (kbit per played second).</summary>
    public static bool PLAY_GetRealFrameBitRate(int nPort, ref double pBitRate)
    {
        var port = Get(nPort);
        if (port == null) return false;
        pBitRate = port.PlayedMs == 0 ? 0 : port.Bytes * 8.0 / port.PlayedMs;
        return true;
    }

    public static bool PLAY_SetIvsEnable(int nPort, int nIvsType, bool bEnable)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.Ivs[nIvsType] = bEnable;
        return true;
    }

    public static bool PLAY_RenderPrivateData(int nPort, bool bTrue, int nReserve)
    {
        var port = Get(nPort);
        if (port == null) return false;
        port.PrivateData = bTrue;
        return true;
    }

    /// <summary>Query 1 writes the time played to (a NET_TIME: the playback's start plus the played time) into pBuf.</summary>
    public static bool PLAY_QueryInfo(int nPort, int cmdType, IntPtr pBuf, int nBufLen, ref int pRetLen)
    {
        var port = Get(nPort);
        if (port == null || cmdType != 1 || nBufLen < Marshal.SizeOf<NET_TIME>()) return false;
        var time = new NET_TIME(port.Start.AddMilliseconds(port.PlayedMs));
        Marshal.StructureToPtr(time, pBuf, false);
        pRetLen = Marshal.SizeOf<NET_TIME>();
        return true;
    }
}

/// <summary>The play library's background decoding (none runs in the stand-in).</summary>
public static class PlaySdk
{
    public static void CancelBackgroundThread() { }
}

/// <summary>The SDK's managed helper over PlaySDKNative.</summary>
public static class PlayClient
{
    public static bool PlayControl(PLAY_COMMAND command, int port, IntPtr buffer, uint size)
        => command == PLAY_COMMAND.INPUTDATA && PlaySDKNative.PLAY_InputData(port, buffer, size);

    public static bool PlayControl(PLAY_COMMAND command, int port)
    {
        if (command != PLAY_COMMAND.PLAY_AUXCONTROL_DEL_ALL_FISHEYE || !PlaySDKNative.Ports.TryGetValue(port, out var p)) return false;
        lock (p.Eptz) p.Eptz.Clear();
        p.Fisheye = false;
        return true;
    }

    public static bool PlayControl(PLAY_COMMAND command, int port, uint reserved, ref COLOR_STRUCT color)
    {
        if (!PlaySDKNative.Ports.TryGetValue(port, out var p) || !p.Open) return false;
        if (command == PLAY_COMMAND.SETCOLOR) p.Color = color;
        else if (command == PLAY_COMMAND.GETCOLOR) color = p.Color;
        else return false;
        return true;
    }

    public static bool SetDisplayRegion(int port, int regionNum, ref NET_RECT rect, IntPtr hDestWnd, bool enable)
    {
        if (!PlaySDKNative.Ports.TryGetValue(port, out var p) || !p.Open) return false;
        p.Region = enable ? rect : null;
        return true;
    }

    public static bool SetStreamOpenMode(int port, PLAY_MODE mode) => PlaySDKNative.PLAY_SetStreamOpenMode(port, (uint)mode);
}
