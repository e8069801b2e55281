// Stand-in for Dahua.NetSDK (the vendor's P/Invoke wrapper over its native network library): the
// calls DeviceService makes, done against StandInDevice over TCP on loopback. Handles are numbers
// this class hands out; LastErrorCode holds the last failure, as the native library keeps it.
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Dahua.NetSDK;

public delegate void fDisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
public delegate void fHaveReConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
public delegate void fSnapRevCallBack(IntPtr lLoginID, IntPtr pBuf, uint RevLen, uint EncodeType, uint CmdSerial, IntPtr dwUser);
public delegate void fTimeDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser);

public enum EM_LOGIN_SPAC_CAP_TYPE { TCP = 0, ANY = 1, SERVER_CONN = 2, MULTICAST = 3, UDP = 4, P2P = 19 }
public enum EM_QUERY_RECORD_TYPE { ALL = 0 }
public enum RealPlayType { Realplay = 0, Realplay_0 = 0, Realplay_1 = 1 }

public struct NET_DEVICEINFO_Ex
{
    public string sSerialNumber;
    public int nChanNum;
}

public struct NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY
{
    public uint dwSize;
    public string szIP;
    public int nPort;
    public string szUserName;
    public string szPassword;
    public EM_LOGIN_SPAC_CAP_TYPE emSpecCap;
    public IntPtr pCapParam;
}

public struct NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY
{
    public uint dwSize;
    public NET_DEVICEINFO_Ex stuDeviceInfo;
    public int nError;
}

public struct NET_SNAP_PARAMS
{
    public int Channel;
    public uint Quality;
    public uint ImageSize;
    public uint mode;
    public uint InterSnap;
    public uint CmdSerial;
}

public struct NET_RECORD_STATUS
{
    public byte[] flag;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_TIME
{
    public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;

    public NET_TIME(DateTime time)
    {
        dwYear = (uint)time.Year; dwMonth = (uint)time.Month; dwDay = (uint)time.Day;
        dwHour = (uint)time.Hour; dwMinute = (uint)time.Minute; dwSecond = (uint)time.Second;
    }

    public DateTime ToDateTime() => new DateTime((int)dwYear, (int)dwMonth, (int)dwDay, (int)dwHour, (int)dwMinute, (int)dwSecond);
}

public struct NET_RECT
{
    public int nLeft;
    public int nTop;
    public int nRight;
    public int nBottom;
}

public struct NET_RECORDFILE_INFO
{
    public uint ch;
    public NET_TIME starttime;
    public NET_TIME endtime;
}

public static partial class NetSDKNative
{
    public const int NET_ERROR = -1;
    public const int NET_NETWORK_ERROR = unchecked((int)0x80000002);
    public const int NET_ERROR_NOCHANNEL = unchecked((int)0x80000012);
    public const int NET_NOT_AUTHORIZED = unchecked((int)0x80000034);
    public const int NET_LOGIN_ERROR_PASSWORD = 1;
    public const int NET_LOGIN_ERROR_CONNECT = 3;

    private sealed class Session
    {
        public TcpClient Client;
        public StreamReader Reader;
        public StreamWriter Writer;
        public string Address;
        public int Port;
    }

    private sealed class Play
    {
        public IntPtr LoginId;
        public int Channel;
        public bool Playback;
        public bool Paused;
        public int Speed;
        public DateTime Started = DateTime.UtcNow;
    }

    private static readonly ConcurrentDictionary<IntPtr, Session> Sessions = new();
    private static readonly ConcurrentDictionary<IntPtr, Play> Plays = new();
    private static readonly ConcurrentDictionary<IntPtr, CancellationTokenSource> Downloads = new();
    private static long _lastHandle;
    private static fDisConnectCallBack _onDisconnect;
    private static fSnapRevCallBack _onSnapshot;
    private static IntPtr _snapshotUser;

    [ThreadStatic] private static int _lastError;

    public static int LastErrorCode => _lastError;

    private static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref _lastHandle);

    private static string[] Ask(IntPtr loginId, string request)
    {
        if (!Sessions.TryGetValue(loginId, out var session))
        {
            _lastError = NET_NOT_AUTHORIZED;
            return null;
        }
        try
        {
            lock (session)
            {
                session.Writer.WriteLine(request);
                var reply = session.Reader.ReadLine()?.Split(' ', 2);
                if (reply == null) throw new IOException("closed");
                if (reply[0] == "OK") return reply.Length > 1 ? new[] { reply[1] } : Array.Empty<string>();
                _lastError = int.Parse(reply[1]);
                return null;
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException)
        {
            _lastError = NET_NETWORK_ERROR;
            if (Sessions.TryRemove(loginId, out _))
                _onDisconnect?.Invoke(loginId, Marshal.StringToHGlobalAnsi(session.Address), session.Port, IntPtr.Zero);
            return null;
        }
    }

    public static bool CLIENT_InitEx(fDisConnectCallBack cbDisConnect, IntPtr dwUser, IntPtr lpInitParam)
    {
        _onDisconnect = cbDisConnect;
        return true;
    }

    public static void CLIENT_SetSnapRevCallBack(fSnapRevCallBack OnSnapRevMessage, IntPtr dwUser)
    {
        _onSnapshot = OnSnapRevMessage;
        _snapshotUser = dwUser;
    }

    public static void CLIENT_Cleanup()
    {
        foreach (var handle in Sessions.Keys) CLIENT_Logout(handle);
    }

    public static IntPtr CLIENT_LoginWithHighLevelSecurity(ref NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY pstInParam,
        ref NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY pstOutParam)
    {
        int error = 0;
        var handle = CLIENT_LoginEx2(pstInParam.szIP, (ushort)pstInParam.nPort, pstInParam.szUserName,
            pstInParam.szPassword, pstInParam.emSpecCap, pstInParam.pCapParam, ref pstOutParam.stuDeviceInfo, ref error);
        pstOutParam.nError = error;
        return handle;
    }

    /// <summary>Logs in to the device at address:port; error is 1 for a wrong user or password, 3 when
    /// the device does not answer.</summary>
    public static IntPtr CLIENT_LoginEx2(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword,
        EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex lpDeviceInfo, ref int error)
    {
        var session = new Session { Client = new TcpClient(), Address = pchDVRIP, Port = wDVRPort };
        try
        {
            if (!session.Client.ConnectAsync(pchDVRIP, wDVRPort).Wait(3000)) throw new SocketException();
            var stream = session.Client.GetStream();
            session.Reader = new StreamReader(stream, Encoding.UTF8);
            session.Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            session.Writer.WriteLine($"LOGIN {pchUserName} {pchPassword}");
            var reply = session.Reader.ReadLine()?.Split(' ');
            if (reply?[0] != "OK")
            {
                error = reply == null ? NET_LOGIN_ERROR_CONNECT : int.Parse(reply[1]);
                _lastError = error;
                session.Client.Dispose();
                return IntPtr.Zero;
            }
            lpDeviceInfo.nChanNum = int.Parse(reply[1]);
            lpDeviceInfo.sSerialNumber = reply[2];
            var handle = NewHandle();
            Sessions[handle] = session;
            error = 0;
            return handle;
        }
        catch (Exception e) when (e is SocketException or AggregateException or IOException)
        {
            session.Client.Dispose();
            error = NET_LOGIN_ERROR_CONNECT;
            _lastError = NET_NETWORK_ERROR;
            return IntPtr.Zero;
        }
    }

    public static bool CLIENT_Logout(IntPtr lLoginID) => CLIENT_Logout(lLoginID, 0);

    public static bool CLIENT_Logout(IntPtr lLoginID, int nWaitTime)
    {
        if (!Sessions.ContainsKey(lLoginID))
        {
            _lastError = NET_NOT_AUTHORIZED;
            return false;
        }
        Ask(lLoginID, "LOGOUT");
        foreach (var play in Plays.Where(p => p.Value.LoginId == lLoginID).ToList()) Plays.TryRemove(play.Key, out _);
        if (Sessions.TryRemove(lLoginID, out var session)) session.Client.Dispose();
        return true;
    }

    /// <summary>Writes the channel names, 32 bytes each, into pChannelName.</summary>
    public static bool CLIENT_QueryChannelName(IntPtr lLoginID, IntPtr pChannelName, int maxlen, ref int nChannelCount, int waittime)
    {
        var reply = Ask(lLoginID, "NAMES");
        if (reply == null) return false;
        var names = reply.Length == 0 ? Array.Empty<string>() : reply[0].Split('|');
        var buffer = new byte[maxlen];
        for (var i = 0; i < names.Length && (i + 1) * 32 <= maxlen; i++)
        {
            var bytes = Encoding.UTF8.GetBytes(names[i]);
            Array.Copy(bytes, 0, buffer, i * 32, Math.Min(31, bytes.Length));
        }
        Marshal.Copy(buffer, 0, pChannelName, maxlen);
        nChannelCount = names.Length;
        return true;
    }

    public static IntPtr CLIENT_RealPlayEx(IntPtr lLoginID, int nChannelID, IntPtr hWnd, RealPlayType rType = RealPlayType.Realplay)
        => StartPlay(lLoginID, nChannelID, $"PLAY {nChannelID} {(int)rType}", false);

    public static IntPtr CLIENT_PlayBackByTimeEx(IntPtr lLoginID, int nChannelID, ref NET_TIME lpStartTime, ref NET_TIME lpStopTime,
        IntPtr hWnd, IntPtr cbDownLoadPos, IntPtr dwPosUser, IntPtr fDownLoadDataCallBack, IntPtr dwDataUser)
    {
        var handle = StartPlay(lLoginID, nChannelID, $"PLAYBACK {nChannelID}", true);
        PlaybackBegun = handle == IntPtr.Zero ? null : lpStartTime.ToDateTime();
        return handle;
    }

    /// <summary>The start of the playback last begun on this thread, until a play port takes it (PlaySDK).</summary>
    [ThreadStatic] internal static DateTime? PlaybackBegun;

    private static IntPtr StartPlay(IntPtr loginId, int channel, string request, bool playback)
    {
        if (Ask(loginId, request) == null) return IntPtr.Zero;
        var handle = NewHandle();
        Plays[handle] = new Play { LoginId = loginId, Channel = channel, Playback = playback };
        return handle;
    }

    public static bool CLIENT_StopRealPlayEx(IntPtr lRealHandle) => Plays.TryRemove(lRealHandle, out var play) && !play.Playback;

    public static bool CLIENT_StopPlayBack(IntPtr lPlayHandle) => Plays.TryRemove(lPlayHandle, out var play) && play.Playback;

    public static bool CLIENT_PausePlayBack(IntPtr lPlayHandle, bool bPause)
    {
        if (!Plays.TryGetValue(lPlayHandle, out var play) || !play.Playback) return false;
        play.Paused = bPause;
        return true;
    }

    public static bool CLIENT_FastPlayBack(IntPtr lPlayHandle) => ChangeSpeed(lPlayHandle, 1);

    public static bool CLIENT_SlowPlayBack(IntPtr lPlayHandle) => ChangeSpeed(lPlayHandle, -1);

    public static bool CLIENT_NormalPlayBack(IntPtr lPlayHandle) => ChangeSpeed(lPlayHandle, 0);

    private static bool ChangeSpeed(IntPtr handle, int step)
    {
        if (!Plays.TryGetValue(handle, out var play) || !play.Playback) return false;
        play.Speed = step == 0 ? 0 : Math.Clamp(play.Speed + step, -4, 4);
        return true;
    }

    /// <summary>Asks the device for a picture; it comes back through the snapshot callback.</summary>
    public static bool CLIENT_SnapPictureEx(IntPtr lLoginID, ref NET_SNAP_PARAMS par, IntPtr reserved)
    {
        var reply = Ask(lLoginID, $"SNAP {par.Channel}");
        if (reply == null) return false;
        var picture = Convert.FromBase64String(reply[0]);
        var buffer = Marshal.AllocHGlobal(picture.Length);
        try
        {
            Marshal.Copy(picture, 0, buffer, picture.Length);
            _onSnapshot?.Invoke(lLoginID, buffer, (uint)picture.Length, 0, par.CmdSerial, _snapshotUser);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        return true;
    }

    /// <summary>Sends a PTZ (or fisheye) command to the device, which records it.</summary>
    public static bool CLIENT_DHPTZControlEx2(IntPtr lLoginID, int nChannelID, uint dwPTZCommand, int lParam1, int lParam2,
        int lParam3, bool dwStop, IntPtr param4)
        => Ask(lLoginID, $"PTZ {nChannelID} {dwPTZCommand} {lParam1} {lParam2} {lParam3} {dwStop}") != null;

    /// <summary>Downloads the recordings of a channel between two times into sSavedFileName: the
    /// frames go to the file, then the callback is told the downloaded size reached the total.</summary>
    public static IntPtr CLIENT_DownloadByTimeEx(IntPtr lLoginID, int nChannelId, int nRecordFileType, ref NET_TIME tmStart,
        ref NET_TIME tmEnd, string sSavedFileName, fTimeDownLoadPosCallBack cbTimeDownLoadPos, IntPtr dwUserData,
        IntPtr fDownLoadDataCallBack, IntPtr dwDataUser, IntPtr pReserved)
    {
        if (Ask(lLoginID, $"PLAYBACK {nChannelId}") == null) return IntPtr.Zero;
        var handle = NewHandle();
        var stop = new CancellationTokenSource();
        Downloads[handle] = stop;
        var info = new NET_RECORDFILE_INFO { ch = (uint)nChannelId, starttime = tmStart, endtime = tmEnd };
        var seconds = Math.Max(1, (int)(tmEnd.ToDateTime() - tmStart.ToDateTime()).TotalSeconds);
        var frame = Frame.Bitmap(64, 48, (byte)(nChannelId * 40));
        Task.Run(async () =>
        {
            // The device sends one second of the recording every 50 ms (a download takes time; the
            // caller has its handle before the end is reported).
            using (var file = File.Create(sSavedFileName))
                for (var s = 0; s < seconds && !stop.IsCancellationRequested; s++)
                {
                    await Task.Delay(50);
                    file.Write(frame);
                }
            if (stop.IsCancellationRequested) return;
            var total = (uint)Math.Max(1, seconds * frame.Length / 1024);
            cbTimeDownLoadPos?.Invoke(handle, total, total, 0, info, dwUserData);
            Downloads.TryRemove(handle, out _);
        });
        return handle;
    }

    public static bool CLIENT_StopDownload(IntPtr lFileHandle)
    {
        if (!Downloads.TryRemove(lFileHandle, out var stop)) return false;
        stop.Cancel();
        return true;
    }

    /// <summary>Which days of the month of `time` have recordings on the channel (flag[day - 1] == 1).</summary>
    internal static bool QueryRecordStatus(IntPtr loginId, int channel, DateTime month, ref NET_RECORD_STATUS status)
    {
        var reply = Ask(loginId, $"MONTH {channel} {month:yyyy-MM}");
        if (reply == null) return false;
        status.flag = reply[0].Select(c => (byte)(c - '0')).ToArray();
        return true;
    }
}

/// <summary>The SDK's managed helper class (over NetSDKNative).</summary>
public static partial class NETClient
{
    public static bool QueryRecordStatus(IntPtr lLoginID, int nChannelID, EM_QUERY_RECORD_TYPE emType, DateTime tmMonth,
        string pchCardid, ref NET_RECORD_STATUS pRecordStatus, int waittime)
        => NetSDKNative.QueryRecordStatus(lLoginID, nChannelID, tmMonth, ref pRecordStatus);
}

public delegate void fRealDataCallBackEx2(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr param, IntPtr dwUser);
public delegate void fAudioDataCallBack(IntPtr lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser);
public delegate void fDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, IntPtr dwUser);
public delegate int fDataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser);
public delegate bool fMessCallBackEx(int lCommand, IntPtr lLoginID, IntPtr pBuf, uint dwBufLen, IntPtr pchDVRIP, int nDVRPort, bool bAlarmAckFlag, int nEventID, IntPtr dwUser);
