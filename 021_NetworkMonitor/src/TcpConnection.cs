/*
 * Wraps one row of the native TCP table, IPv4 or IPv6, as a connection snapshot holding the state,
 * the owning process id and both endpoints. Setters are protected, so only the internal row
 * constructors fill the values.
 */
using System;
using System.Net;

namespace NetworkMonitor
{
    public class TcpConnection
    {
        public string Protocol => "TCP";

        public IPEndPoint LocalEndPoint { get; protected set; }

        public IPEndPoint RemoteEndPoint { get; protected set; }

        public TcpState State { get; protected set; }

        /// <summary>
        /// 进程id
        /// </summary>
        public int Pid { get; protected set; }

        /// <summary>
        /// True when both ends share one IP address, as on loopback; ports are not compared.
        /// </summary>
        public bool IsLocal => LocalEndPoint.Address.Equals(RemoteEndPoint.Address);

        public bool IsEstablished => State == TcpState.ESTABLISHED;

        internal TcpConnection(TcpV4Row row)
        {
            State = row.state;
            Pid = row.owningPid;

            // Port bytes 0 and 1 are in network order, so swapping them and reading with
            // BitConverter gives host order on little-endian machines; for example, stored
            // 0x0D,0x3D becomes {0x3D,0x0D}, read as 0x0D3D = 3389.
            LocalEndPoint = new IPEndPoint(
                row.localAddr,
                BitConverter.ToUInt16(new byte[2]
                {
                    row.localPort[1],
                    row.localPort[0]
                }, 0));

            RemoteEndPoint = new IPEndPoint(
                row.remoteAddr,
                BitConverter.ToUInt16(new byte[2]
                {
                    row.remotePort[1],
                    row.remotePort[0]
                }, 0));
        }

        internal TcpConnection(TcpV6Row row)
        {
            State = row.state;
            Pid = row.owningPid;

            // The scope id is kept in the address.
            LocalEndPoint = new IPEndPoint(
                new IPAddress(row.localAddr, row.localScopeId),
                BitConverter.ToUInt16(new byte[2]
                {
                    row.localPort[1],
                    row.localPort[0]
                }, 0));

            RemoteEndPoint = new IPEndPoint(
                new IPAddress(row.remoteAddr, row.remoteScopeId),
                BitConverter.ToUInt16(new byte[2]
                {
                    row.remotePort[1],
                    row.remotePort[0]
                }, 0));
        }
    }
}
