using System.Net;
using System.Net.Sockets;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Tunneling;
using ZenbeTra.Services.Tunneling.Exceptions;

namespace ZenbeTra.Tests;

public class TunnelingTests
{
    /// <summary>A device that answers on loopback by echoing what it gets.</summary>
    private static TcpListener StartEchoDevice()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(async () =>
                {
                    using (client)
                        await client.GetStream().CopyToAsync(client.GetStream());
                });
            }
        });
        return listener;
    }

    [Fact]
    public async Task TunnelReachesTheDeviceThroughALocalPort()
    {
        var deviceListener = StartEchoDevice();
        var devicePort = (ushort)((IPEndPoint)deviceListener.LocalEndpoint).Port;
        var device = new Device { Serial = "AB123", ServicePort = devicePort };
        var service = new TunnelingService();

        var port = service.AddPort(device);
        try
        {
            Assert.Equal(Connection.Relay, service.GetConnectionType(port));
            Assert.Equal("127.0.0.1", service.GetIPForSerial("AB123"));
            Assert.Equal(devicePort, service.GetPortForSerial("AB123"));

            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, port);
            var stream = client.GetStream();
            await stream.WriteAsync("ping"u8.ToArray());
            var buffer = new byte[4];
            await stream.ReadExactlyAsync(buffer);
            Assert.Equal("ping"u8.ToArray(), buffer);
        }
        finally
        {
            service.RemovePortForSerial("AB123");
            deviceListener.Stop();
        }

        Assert.Equal(Connection.NoPeer, service.GetConnectionType(port));
        await Assert.ThrowsAnyAsync<SocketException>(async () =>
        {
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, port);
        });
    }

    [Fact]
    public void OfflineDeviceFailsTheTunnel()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = (ushort)((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();

        var exception = Assert.Throws<FailedTunnelException>(() => new TunnelingService().AddPort(new Device { Serial = "OFF1", ServicePort = port }));
        Assert.Equal("OFF1", exception.Device.Serial);
    }
}
