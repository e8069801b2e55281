/*
 * Managed mirrors of the native owner-pid IPv6 row and table. Unlike the IPv4 row, state comes
 * after the addresses, and each address has its own scope id.
 */
using System.Runtime.InteropServices;

namespace NetworkMonitor
{
    internal struct TcpV6Row
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] localAddr;
        public uint localScopeId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] localPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] remoteAddr;
        public uint remoteScopeId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] remotePort;
        public TcpState state;
        public int owningPid;
    }

    internal struct TcpV6Table
    {
        public uint dwNumEntries;
        /// <summary>
        /// SizeConst 1 only gives the header a fixed shape; rows are read one by one by pointer
        /// arithmetic.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public TcpV6Row[] table;
    }
}
