using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Helpers.SystemInfo
{
    public static class TcpPortHelper
    {
        /// <summary>
        /// True when no TCP listener on this machine holds any of the given ports.
        /// </summary>
        public static bool CheckPortIsAvailable(params int[] ports)
        {
            var listeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            return !listeners.Any(endPoint => ports.Contains(endPoint.Port));
        }

        /// <summary>
        /// A port the system reports free on loopback at the time of the call.
        /// </summary>
        public static int GetRandomPortNumber()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                return ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
