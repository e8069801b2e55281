// Stands in for VVEye.Libt2u, the cameras' P2P relay library (a native tunnel through the cloud
// server). Here a "tunnel" is a TCP relay on this machine: t2u_add_port_v3 listens on 127.0.0.1
// (the local port asked for, or a free one) and copies each connection both ways to ip:remotePort,
// where the device answers. A device that does not answer there gives a failed port status. No
// cloud server is contacted, and the LAN search finds no devices.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace VVEye.Libt2u
{
    /// <summary>State of a mapped port: the peer's address and whether it goes through a relay.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T2uNetStat
    {
        public int proxy;
        public int port;
        public string ip;
        public string ip6;
    }

    public static class Libt2uNative
    {
        private sealed class Tunnel
        {
            public TcpListener Listener;
            public CancellationTokenSource Stop = new();
            public T2uNetStat Stat;
            public int Status;
        }

        private static readonly ConcurrentDictionary<ushort, Tunnel> Tunnels = new();

        public static int t2u_init(string server, ushort port, string key) => 0;

        public static void t2u_exit()
        {
            foreach (var port in Tunnels.Keys)
                t2u_del_port(port);
        }

        /// <summary>Maps a local port to ip:remotePort; gives the local port, or -1.</summary>
        public static int t2u_add_port_v3(string uid, string password, string ip, ushort remotePort, ushort localPort)
        {
            TcpListener listener;
            try
            {
                listener = new TcpListener(IPAddress.Loopback, localPort);
                listener.Start();
            }
            catch (SocketException)
            {
                return -1;
            }

            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            var tunnel = new Tunnel { Listener = listener };
            Tunnels[port] = tunnel;

            // The status says whether the device answers at the far end.
            _ = Task.Run(async () =>
            {
                try
                {
                    using var probe = new TcpClient();
                    await probe.ConnectAsync(ip, remotePort);
                    tunnel.Stat = new T2uNetStat { proxy = 1, port = remotePort, ip = ip, ip6 = string.Empty };
                    tunnel.Status = 1;
                }
                catch (SocketException)
                {
                    tunnel.Status = -1;
                }
            });
            _ = Task.Run(() => Accept(tunnel, ip, remotePort));
            return port;
        }

        /// <summary>0 while connecting, 1 when connected, negative on failure.</summary>
        public static int t2u_port_status(ushort port, ref T2uNetStat stat)
        {
            if (!Tunnels.TryGetValue(port, out var tunnel))
                return -1;

            stat = tunnel.Stat;
            return tunnel.Status;
        }

        public static int t2u_del_port(ushort port)
        {
            if (!Tunnels.TryRemove(port, out var tunnel))
                return -1;

            tunnel.Stop.Cancel();
            tunnel.Listener.Stop();
            return 0;
        }

        /// <summary>Writes the devices found on the LAN ("uuid=…,ip=…" lines); none here.</summary>
        public static int t2u_search(nint buffer, int size)
        {
            if (size > 0)
                Marshal.WriteByte(buffer, 0);
            return 0;
        }

        private static async Task Accept(Tunnel tunnel, string ip, ushort remotePort)
        {
            while (!tunnel.Stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await tunnel.Listener.AcceptTcpClientAsync(tunnel.Stop.Token);
                }
                catch (Exception) when (tunnel.Stop.IsCancellationRequested)
                {
                    return;
                }
                catch (SocketException)
                {
                    return;
                }

                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var device = new TcpClient())
                    {
                        try
                        {
                            await device.ConnectAsync(ip, remotePort);
                            var clientStream = client.GetStream();
                            var deviceStream = device.GetStream();
                            await Task.WhenAny(clientStream.CopyToAsync(deviceStream, tunnel.Stop.Token), deviceStream.CopyToAsync(clientStream, tunnel.Stop.Token));
                        }
                        catch (Exception)
                        {
                            // The connection ends when either side closes or the port is removed.
                        }
                    }
                });
            }
        }
    }
}
