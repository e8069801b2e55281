/*
 * Managed mirrors of the native owner-pid IPv4 row and table. Field order and sizes must match the
 * native layout, because rows are read straight from unmanaged memory.
 */
using System.Runtime.InteropServices;

namespace NetworkMonitor
{
    internal struct TcpV4Row
    {
        public TcpState state;
        public uint localAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] localPort;
        public uint remoteAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] remotePort;
        public int owningPid;
    }

    internal struct TcpV4Table
    {
        public uint dwNumEntries;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public TcpV4Row[] table;
    }
}
