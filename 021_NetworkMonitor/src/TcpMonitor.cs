/*
 * Merges the IPv4 and IPv6 tables into one fresh snapshot per call and answers queries over it, so
 * each query re-reads both native tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace NetworkMonitor
{
    public static class TcpMonitor
    {
        public static TcpConnection[] GetTcpConnections()
        {
            var connections = new List<TcpConnection>();

            connections.AddRange(TcpV4.GetTcpV4Connections());
            connections.AddRange(TcpV6.GetTcpV6Connections());

            return connections.ToArray();
        }

        public static TcpConnection Find(IPEndPoint remoteAddress)
        {
            // SingleOrDefault returns null when nothing matches and throws if several established
            // same-address connections share that local endpoint.
            return GetTcpConnections().SingleOrDefault(x => x.IsEstablished && x.IsLocal && x.LocalEndPoint.Equals(remoteAddress));
        }

        public static bool IsPortAvailable(int localPort)
        {
            return GetTcpConnections().All(x => x.LocalEndPoint.Port != localPort);
        }
    }
}
