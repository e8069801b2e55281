// Stand-in for Dahua.NetSDK (continued): the configuration, talk, record, search and user calls
// DeviceService makes, done against StandInDevice (model, channel titles, web port, PTZ, users).
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace Dahua.NetSDK;

public delegate void fNotifyWirteDataCallBack(IntPtr lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser);
public delegate void fSearchDevicesCBEx(IntPtr lSearchHandle, IntPtr pDevNetInfo, IntPtr pUserData);

public enum EM_DEV_CFG_TYPE { DEVICECFG = 1, DEVICE = DEVICECFG }
public enum EM_REALDATA_FLAG { RAW_DATA = 1, DATA_WITH_FRAME_INFO = 2, YUV_DATA = 4, PCM_AUDIO_DATA = 8 }
public enum NET_TALK_TYPE { NET_TALK_DEFAULT = 0, NET_TALK_BROADCAST = 1 }
public enum EM_SEND_SEARCH_TYPE { MULTICAST_AND_BROADCAST = 0, MULTICAST = 1, BROADCAST = 2 }
public enum EM_CONFIG_MODE { GET = 0, SET = 1 }
public enum EM_VIDEO_INPUT_CHANNEL_SETTING_ACTION_TYPE { UNKNOWN = 0, RENAME = 1 }
public enum EM_VIDEO_INPUT_CHANNEL_NAME_TYPE { UNKNOWN = 0, MAIN = 1 }

[StructLayout(LayoutKind.Sequential)]
public struct DHDEV_SYSTEM_ATTR_CFG
{
    public uint dwSize;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szDevType;
}

[StructLayout(LayoutKind.Sequential)]
public struct AV_CFG_ChannelName
{
    public int nStructSize;
    public int nSerial;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] szName;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_DHDEV_VERSION_INFO
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] szDevType;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_IN_GET_DEVICETYPE_INFO
{
    public uint dwSize;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_OUT_GET_DEVICETYPE_INFO
{
    public uint dwSize;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szDeviceType;
}

public struct NET_CFG_PTZ_PROTOCOL_CAPS_INFO
{
    public bool bPtzDevice;
}

public struct NET_PARAM
{
    public int nWaittime, nConnectTime, nConnectTryNum, nSubConnectSpaceTime, nGetDevInfoTime, nConnectBufSize,
        nGetConnInfoTime, nSearchRecordTime, nsubDisconnetTime, byNetType, byPlaybackBufSize, bDetectDisconnTime,
        bKeepLifeInterval, nPicBufSize;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_LOG_SET_PRINT_INFO
{
    public uint dwSize;
    public int bSetFilePath;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szLogFilePath;
    public int bSetFileSize, nFileSize, bSetFileNum, nFileNum, bSetPrintStrategy, nPrintStrategy;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_IN_TALK_CALLBACK
{
    public fNotifyWirteDataCallBack pfNotifyWirteDataCB;
    public uint dwData32;
    [MarshalAs(UnmanagedType.Bool)] public bool bDataEncrypt;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szKey;
    public IntPtr pReserved;
    public NET_TALK_TYPE emType;
    [MarshalAs(UnmanagedType.Bool)] public bool bNoSwitchVideoInput;
}

[StructLayout(LayoutKind.Sequential)]
public struct OPR_RIGHT_NEW
{
    public uint dwSize;
    public uint dwID;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] name;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct USER_GROUP_INFO_NEW
{
    public uint dwSize;
    public uint dwID;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string name;
    public uint dwRightNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public uint[] rights;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string memo;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct USER_INFO_NEW
{
    public uint dwSize;
    public uint dwID;
    public uint dwGroupID;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string name;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string passWord;
    public uint dwRightNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public uint[] rights;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string memo;
    public uint dwFouctionMask;
    public byte byIsAnonymous;
}

[StructLayout(LayoutKind.Sequential)]
public struct USER_GROUP_INFO_EX2
{
    public uint dwSize;
    public uint dwID;
}

[StructLayout(LayoutKind.Sequential)]
public struct USER_MANAGE_INFO_NEW
{
    public uint dwSize;
    public uint dwRightNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public OPR_RIGHT_NEW[] rightList;
    public uint dwGroupNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public USER_GROUP_INFO_NEW[] groupList;
    public uint dwUserNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public USER_INFO_NEW[] userList;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public USER_GROUP_INFO_EX2[] groupListEx;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_CHANNEL_NAME_INFO
{
    public int nChannelID;
    public IntPtr pszDeviceChannelName;
    public IntPtr pszChannelName;
}

public struct InParam_CHANNEL_NAME_INFO
{
    public EM_CONFIG_MODE emConfigMode;
    public int nChannelCount;
    public EM_VIDEO_INPUT_CHANNEL_SETTING_ACTION_TYPE emActionType;
    public EM_VIDEO_INPUT_CHANNEL_NAME_TYPE emNameType;
    public IntPtr pChannelNameInfo;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct NET_DEVICE_NET_INFO
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szIP;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)] public string szSerialNo;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szDeviceType;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szDetailType;
    public int nPort;
    public ushort nHttpPort;
}

[StructLayout(LayoutKind.Sequential)]
public struct NET_DEVICE_NET_INFO_EX2
{
    public NET_DEVICE_NET_INFO stuDevInfo;
}

public struct NET_IN_STARTSERACH_DEVICE
{
    public uint dwSize;
    public string szLocalIp;
    public fSearchDevicesCBEx cbSearchDevices;
    public IntPtr pUserData;
    public EM_SEND_SEARCH_TYPE emSendType;
}

public struct NET_OUT_STARTSERACH_DEVICE
{
    public uint dwSize;
}

public static partial class NetSDKNative
{
    private static fHaveReConnectCallBack _onReconnect;
    private static readonly Dictionary<IntPtr, string> SavedRealData = new();

    public static void CLIENT_SetAutoReconnect(fHaveReConnectCallBack cbAutoConnect, IntPtr dwUser) => _onReconnect = cbAutoConnect;

    public static void CLIENT_SetConnectTime(int nWaitTime, int nTryTimes) { }

    public static void CLIENT_SetDVRMessCallBackEx1(fMessCallBackEx cbMessage, IntPtr dwUser) { }

    public static bool CLIENT_LogOpen(ref NET_LOG_SET_PRINT_INFO pstLogPrintInfo)
    {
        File.AppendAllText(pstLogPrintInfo.szLogFilePath, $"{DateTime.Now:o} log opened\n");
        return true;
    }

    /// <summary>Checks that something answers at address:port (the device before its login).</summary>
    public static IntPtr CLIENT_Connect(string address, ushort port, int connectTimeout, int networkTimeout, int tryTimes)
    {
        for (var i = 0; i < Math.Max(1, tryTimes); i++)
            try
            {
                using var client = new System.Net.Sockets.TcpClient();
                if (client.ConnectAsync(address, port).Wait(Math.Max(100, connectTimeout))) return (IntPtr)1;
            }
            catch (AggregateException) { }
        _lastError = NET_NETWORK_ERROR;
        return IntPtr.Zero;
    }

    public static bool CLIENT_GetDeviceType(IntPtr lLoginID, ref NET_IN_GET_DEVICETYPE_INFO pInBuf, ref NET_OUT_GET_DEVICETYPE_INFO pOutBuf, int nWaitTime)
    {
        var reply = Ask(lLoginID, "TYPE");
        if (reply == null) return false;
        pOutBuf.szDeviceType = reply[0];
        return true;
    }

    internal static string DeviceType(IntPtr loginId) => Ask(loginId, "TYPE")?[0];

    internal static string[] ChannelNames(IntPtr loginId)
    {
        var reply = Ask(loginId, "NAMES");
        return reply == null ? null : reply.Length == 0 ? Array.Empty<string>() : reply[0].Split('|');
    }

    internal static string AskOne(IntPtr loginId, string request) => Ask(loginId, request) is { } r ? (r.Length > 0 ? r[0] : "") : null;

    /// <summary>The users, groups and rights of the device (the login user in the admin group).</summary>
    public static bool CLIENT_QueryUserInfoNew(IntPtr lLoginID, IntPtr info, IntPtr pReserved, int waittime)
    {
        var reply = Ask(lLoginID, "USERS");
        if (reply == null) return false;
        var users = Marshal.PtrToStructure<USER_MANAGE_INFO_NEW>(info);
        var rightNames = new[] { "Live", "Playback", "FileBackup" };
        for (var i = 0; i < rightNames.Length; i++)
        {
            users.rightList[i].dwID = (uint)(i + 1);
            users.rightList[i].name = new byte[32];
            Encoding.ASCII.GetBytes(rightNames[i]).CopyTo(users.rightList[i].name, 0);
        }
        users.dwRightNum = (uint)rightNames.Length;
        users.groupList[0] = new USER_GROUP_INFO_NEW { dwSize = users.groupList[0].dwSize, dwID = 1, name = "admin", memo = "", rights = new uint[32], dwRightNum = 3 };
        for (var i = 0; i < 3; i++) users.groupList[0].rights[i] = (uint)(i + 1);
        users.dwGroupNum = 1;
        var names = reply[0].Split('|');
        for (var i = 0; i < names.Length && i < users.userList.Length; i++)
        {
            var right = names[i].Split(':');
            users.userList[i] = new USER_INFO_NEW
            {
                dwSize = users.userList[i].dwSize, dwID = (uint)(i + 1), dwGroupID = 1, name = right[0], passWord = "", memo = "",
                rights = right.Skip(1).Select(uint.Parse).Concat(new uint[32]).Take(32).ToArray()
            };
        }
        users.dwUserNum = (uint)names.Length;
        Marshal.StructureToPtr(users, info, true);
        return true;
    }

    /// <summary>The stand-in device does not take the rename command.</summary>
    public static bool CLIENT_AudioDecPro(IntPtr lLoginID, int type, IntPtr pInBuf, IntPtr pOutBuf, IntPtr pReserved, int nInLen, int waittime, int nOutLen)
    {
        _lastError = NET_ERROR;
        return false;
    }

    /// <summary>Writes what the stream brings (the device's frames) into pchFileName until stopped.</summary>
    public static bool CLIENT_SaveRealData(IntPtr lRealHandle, string pchFileName)
    {
        if (!Plays.TryGetValue(lRealHandle, out var play)) { _lastError = NET_ERROR; return false; }
        File.WriteAllBytes(pchFileName, Frame.Bitmap(64, 48, (byte)(play.Channel * 40)));
        lock (SavedRealData) SavedRealData[lRealHandle] = pchFileName;
        return true;
    }

    public static bool CLIENT_StopSaveRealData(IntPtr lRealHandle)
    {
        lock (SavedRealData) return SavedRealData.Remove(lRealHandle);
    }

    /// <summary>Bytes received on the stream so far (one frame a second while it runs).</summary>
    public static long CLIENT_GetStatiscFlux(IntPtr lLoginID, IntPtr lPlayHandle)
        => Plays.TryGetValue(lPlayHandle, out var play) ? (long)(DateTime.UtcNow - play.Started).TotalSeconds * Frame.Bitmap(64, 48, 0).Length : 0;

    public static bool CLIENT_SetGeneralBufferParam(int lPlayHandle, int nMinBuf, uint nMaxBuf, uint nReserved) => true;

    public static bool CLIENT_RealTimeMirror(IntPtr lLoginID, uint nChannel, bool bEnable)
        => Ask(lLoginID, $"PTZ {nChannel} MIRROR {(bEnable ? 1 : 0)} 0 0 False") != null;

    public static bool CLIENT_SetRealDataCallBackEx2(IntPtr lRealHandle, fRealDataCallBackEx2 cbRealData, IntPtr dwUser, uint dwFlag)
        => Plays.ContainsKey(lRealHandle);

    /// <summary>The LAN search: the stand-in finds no device (no broadcast leaves this machine).</summary>
    public static IntPtr CLIENT_StartSearchDevicesEx(ref NET_IN_STARTSERACH_DEVICE pInBuf, ref NET_OUT_STARTSERACH_DEVICE pOutBuf) => NewHandle();

    public static bool CLIENT_StopSearchDevices(IntPtr lSearchHandle) => true;
}

public static partial class NETClient
{
    private static IntPtr _talkHandle;

    public static bool SetNetworkParam(NET_PARAM param) => true;

    /// <summary>Channel titles (config "ChannelTitle") and the web port (config "Web") from the device.</summary>
    public static bool GetNewDevConfig(IntPtr lLoginID, int lChannel, string strCommand, ref object obj, Type typeName, int waittime, IntPtr reserved = default)
    {
        object[] one = { obj };
        if (!GetNewDevConfig(lLoginID, lChannel, strCommand, ref one, typeName, waittime)) return false;
        obj = one[0];
        return true;
    }

    public static bool GetNewDevConfig(IntPtr lLoginID, int lChannel, string strCommand, ref object[] obj, Type typeName, int waittime)
    {
        if (strCommand != "ChannelTitle") return false;
        var names = NetSDKNative.ChannelNames(lLoginID);
        if (names == null) return false;
        for (var i = 0; i < obj.Length; i++)
        {
            var index = lChannel < 0 ? i : lChannel;
            if (index >= names.Length) return false;
            var title = (AV_CFG_ChannelName)obj[i];
            title.szName = new byte[256];
            Encoding.ASCII.GetBytes(names[index]).CopyTo(title.szName, 0);
            obj[i] = title;
        }
        return true;
    }

    public static string GetNewDevConfigJson(IntPtr lLoginID, int lChannel, string strCommand, ref object[] obj, Type typeName)
    {
        if (strCommand != "Web") return null;
        var port = NetSDKNative.AskOne(lLoginID, "WEBPORT");
        return port == null ? null : JsonSerializer.Serialize(new { @params = new { table = new { Port = int.Parse(port) } } });
    }

    public static bool QueryDevState(IntPtr lLoginID, int nType, ref object obj, Type typeName, int waittime)
    {
        var model = NetSDKNative.DeviceType(lLoginID);
        if (model == null) throw new InvalidOperationException("device state not read: " + NetSDKNative.LastErrorCode);
        var info = new NET_DHDEV_VERSION_INFO { szDevType = new byte[64] };
        Encoding.ASCII.GetBytes(model).CopyTo(info.szDevType, 0);
        obj = info;
        return true;
    }

    public static bool QueryNewSystemInfo(IntPtr lLoginID, int nChannelID, string strCommand, ref object obj, Type typeName, int waittime)
    {
        var caps = NetSDKNative.AskOne(lLoginID, $"PTZCAPS {nChannelID}");
        if (caps == null) return false;
        obj = new NET_CFG_PTZ_PROTOCOL_CAPS_INFO { bPtzDevice = caps == "1" };
        return true;
    }

    public static IntPtr RealPlay(IntPtr lLoginID, int nChannelID, IntPtr hWnd, RealPlayType rType = RealPlayType.Realplay)
        => NetSDKNative.CLIENT_RealPlayEx(lLoginID, nChannelID, hWnd, rType);

    public static bool SetRealDataCallBack(IntPtr lRealHandle, fRealDataCallBackEx2 cbRealData, IntPtr dwUser, EM_REALDATA_FLAG flag)
        => NetSDKNative.CLIENT_SetRealDataCallBackEx2(lRealHandle, cbRealData, dwUser, (uint)flag);

    /// <summary>Opens the two-way talk with the device; one talk at a time.</summary>
    public static IntPtr StartTalkEx(IntPtr lLoginID, IntPtr pInParam)
    {
        if (NetSDKNative.AskOne(lLoginID, "TALK") == null) return IntPtr.Zero;
        return _talkHandle = (IntPtr)lLoginID.ToInt64() * 1000 + 1;
    }

    public static bool StopTalk(IntPtr lTalkHandle)
    {
        if (lTalkHandle == IntPtr.Zero || lTalkHandle != _talkHandle) return false;
        _talkHandle = IntPtr.Zero;
        return true;
    }

    public static bool SetAudioClientCallBack(fAudioDataCallBack cb, int dwUser) => true;

    public static bool RecordStop(IntPtr lLoginID) => true;

    public static bool StopPlaySound(int port) => true;

    public static int TalkSendData(IntPtr lTalkHandle, IntPtr pSendBuf, uint dwBufSize) => lTalkHandle == _talkHandle ? (int)dwBufSize : -1;

    public static void AudioDec(IntPtr pAudioDataBuf, uint dwBufSize) { }
}

/// <summary>The SDK's helper calls (over NetSDKNative).</summary>
public static class NetSDKHelper
{
    /// <summary>The device's system attributes (its model in szDevType).</summary>
    public static bool QueryDevConfig<T>(IntPtr loginId, EM_DEV_CFG_TYPE type, int channel, ref T config, int waitTime)
    {
        var model = NetSDKNative.DeviceType(loginId);
        if (model == null || config is not DHDEV_SYSTEM_ATTR_CFG attr) return false;
        attr.szDevType = model;
        config = (T)(object)attr;
        return true;
    }

    public static string GetDeviceType(IntPtr loginId) => NetSDKNative.DeviceType(loginId);

    public static bool SetAudioFormat(IntPtr talkHandle, int encodeType, int sampleRate, int audioBit, int packetPeriod) => talkHandle != IntPtr.Zero;
}
