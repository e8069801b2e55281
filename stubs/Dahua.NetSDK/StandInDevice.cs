// Stand-in for a camera/recorder that the camera SDK (Dahua.NetSDK) logs in to: a TCP server on
// 127.0.0.1 with a user and password, channels, recordings listed by date, snapshots, PTZ and
// fisheye commands it records. One request per line, one reply per line (see Handle).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Dahua.NetSDK;

public sealed class StandInDevice : IDisposable
{
    private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly CancellationTokenSource _stop = new CancellationTokenSource();

    public StandInDevice(string serial, string user, string password, params string[] channelNames)
    {
        Serial = serial;
        User = user;
        Password = password;
        ChannelNames = channelNames.ToList();
        _listener.Start();
        _ = Task.Run(AcceptAsync); // off the caller's context: the device answers while its caller waits
    }

    public string Serial { get; }
    public string User { get; }
    public string Password { get; }
    public List<string> ChannelNames { get; }

    /// <summary>The model the device reports (its type: NVR, IPC, DVR…).</summary>
    public string Model { get; set; } = "NVR";

    public int WebPort { get; set; } = 80;

    /// <summary>Channels with a PTZ head.</summary>
    public HashSet<int> PtzChannels { get; } = new();

    /// <summary>Rights of the login user: 1 live, 2 playback, 3 file backup (download).</summary>
    public List<int> UserRights { get; } = new() { 1, 2, 3 };

    public int Talks { get; private set; }
    public ushort Port => (ushort)((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>Recordings by channel: (start, end) of each file.</summary>
    public List<(int Channel, DateTime Start, DateTime End)> Recordings { get; } = new();

    /// <summary>PTZ and fisheye commands as received: "channel command p1 p2 p3 stop".</summary>
    public List<string> Commands { get; } = new();

    public int Logins { get; private set; }

    private readonly List<TcpClient> _clients = new();

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch { return; }
            lock (_clients) _clients.Add(client);
            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            var loggedIn = false;
            string line;
            try
            {
                while ((line = await reader.ReadLineAsync()) != null)
                    await writer.WriteLineAsync(Handle(line.Split(' '), ref loggedIn));
            }
            catch (IOException) { }
        }
    }

    private string Handle(string[] request, ref bool loggedIn)
    {
        if (request[0] == "LOGIN")
        {
            if (request[1] != User || request[2] != Password) return "ERR " + NetSDKNative.NET_LOGIN_ERROR_PASSWORD;
            loggedIn = true;
            lock (this) Logins++;
            return $"OK {ChannelNames.Count} {Serial}";
        }
        if (!loggedIn) return "ERR " + NetSDKNative.NET_NOT_AUTHORIZED;
        var channel = request.Length > 1 && int.TryParse(request[1], out var c) ? c : 0;
        switch (request[0])
        {
            case "TYPE":
                return "OK " + Model;
            case "WEBPORT":
                return "OK " + WebPort;
            case "PTZCAPS":
                return "OK " + (PtzChannels.Contains(channel) ? 1 : 0);
            case "USERS":
                return "OK " + User + string.Concat(UserRights.Select(r => ":" + r));
            case "TALK":
                lock (this) Talks++;
                return "OK";
            case "NAMES":
                return "OK " + string.Join("|", ChannelNames);
            case "PLAY":
            case "PLAYBACK":
                return channel < ChannelNames.Count ? "OK" : "ERR " + NetSDKNative.NET_ERROR_NOCHANNEL;
            case "MONTH":
                var month = DateTime.ParseExact(request[2], "yyyy-MM", null);
                var days = new StringBuilder(new string('0', 32));
                foreach (var r in Recordings.Where(r => r.Channel == channel))
                    for (var d = r.Start.Date; d <= r.End.Date; d = d.AddDays(1))
                        if (d.Year == month.Year && d.Month == month.Month) days[d.Day - 1] = '1';
                return "OK " + days;
            case "SNAP":
                return channel < ChannelNames.Count
                    ? "OK " + Convert.ToBase64String(Frame.Bitmap(64, 48, (byte)(channel * 40)))
                    : "ERR " + NetSDKNative.NET_ERROR_NOCHANNEL;
            case "PTZ":
                lock (Commands) Commands.Add(string.Join(' ', request.Skip(1)));
                return "OK";
            case "LOGOUT":
                loggedIn = false;
                return "OK";
            default:
                return "ERR " + NetSDKNative.NET_ERROR;
        }
    }

    /// <summary>The device goes offline: it stops listening and drops its connections.</summary>
    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
        lock (_clients) _clients.ForEach(c => c.Dispose());
    }
}

/// <summary>The pictures the stand-in streams: plain 24-bit BMP frames of one shade.</summary>
public static class Frame
{
    public static byte[] Bitmap(int width, int height, byte shade)
    {
        var row = (width * 3 + 3) & ~3;
        var data = new byte[54 + row * height];
        void Int(int at, int value) => BitConverter.GetBytes(value).CopyTo(data, at);
        data[0] = (byte)'B'; data[1] = (byte)'M';
        Int(2, data.Length); Int(10, 54); Int(14, 40); Int(18, width); Int(22, height);
        data[26] = 1; data[28] = 24; Int(34, row * height);
        for (var i = 54; i < data.Length; i++) data[i] = shade;
        return data;
    }
}
