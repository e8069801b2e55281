// Stand-in for IBCS, the client of the cameras' cloud relay (not to be had): the adapter's calls
// DeviceService makes. DeviceService takes the adapter as optional; without the relay it is null.
using System;
using System.Collections.Generic;

namespace IBCS
{
    public interface IIBCSAdapter
    {
        /// <summary>Connects to the relay server again; one log line per step.</summary>
        IEnumerable<string> RetryConnectionServer();

        /// <summary>Maps the device's web port through the relay; the local port, or 0 on failure.</summary>
        int AddWebPort(Guid deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort);

        void DeleteOpenPort(ushort port);

        void DeleteWebPort(Guid deviceId);

        void DeleteSDKPort(Guid deviceId, ushort port);
    }
}
