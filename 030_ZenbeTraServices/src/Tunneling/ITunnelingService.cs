using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Tunneling;

/// <summary>
/// Tunnels through the P2P relay to devices reached by serial: a local port per device.
/// </summary>
public interface ITunnelingService
{
    /// <summary>Maps a local port to the device; throws FailedTunnelException when it cannot.</summary>
    ushort AddPort(ZenbeTra.Models.Device device, ushort localPort = 0);

    void RemoveInfo(string serial);

    void RemovePortForSerial(string serial);

    void RemovePort(ushort port);

    Connection GetConnectionType(ushort port);

    List<LocalTunnelDevice> GetLocalDevices();

    string GetIPForPort(ushort port);

    string GetIPForSerial(string serial);

    ushort GetPortForSerial(string serial);
}
