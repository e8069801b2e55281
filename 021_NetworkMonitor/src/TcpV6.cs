/*
 * Reads the IPv6 TCP table the same way as the IPv4 reader, using AF_INET6 and 56-byte owner-pid
 * rows whose addresses carry a scope id. An empty array comes back when the OS lacks IPv6 support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace NetworkMonitor
{
    public static class TcpV6
    {
        /// <summary>
        /// 23 is the Winsock value of AF_INET6; passing 2 would return the IPv4 table instead.
        /// </summary>
        private const int AF_INET6 = 23;

        [DllImport("iphlpapi.dll", EntryPoint = "GetExtendedTcpTable", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint GetExtendedTcpTable(
            IntPtr pTcpTable,
            ref int pdwSize,
            bool bOrder,
            int ulAf,
            TcpTableClass tableClass,
            uint reserved = 0);

        public static TcpConnection[] GetTcpV6Connections()
        {
            if (!Socket.OSSupportsIPv6) return Array.Empty<TcpConnection>();

            var bufferSize = 0;
            var tcpTablePtr = IntPtr.Zero;

            var connections = new List<TcpConnection>();

            // This sizing call makes bufferSize receive the required byte count. Any result other
            // than ErrorInsufficientBuffer skips the loop and is judged by the final switch.
            var result = GetExtendedTcpTable(IntPtr.Zero, ref bufferSize, true, AF_INET6, TcpTableClass.TcpTableOwnerPidAll);
            while (result == IpHelperErrors.ErrorInsufficientBuffer)
            {
                try
                {
                    tcpTablePtr = Marshal.AllocHGlobal(bufferSize);

                    // Each call updates bufferSize, so a table that grew between calls leads to a
                    // larger allocation on the next pass.
                    result = GetExtendedTcpTable(tcpTablePtr, ref bufferSize, true, AF_INET6, TcpTableClass.TcpTableOwnerPidAll);
                    if (result == IpHelperErrors.Success)
                    {
                        var table = (TcpV6Table)Marshal.PtrToStructure(tcpTablePtr, typeof(TcpV6Table));
                        // Marshal.SizeOf on the boxed uint count gives 4, the offset of the first
                        // row.
                        var current = (IntPtr)((long)tcpTablePtr + Marshal.SizeOf(table.dwNumEntries));
                        if (table.dwNumEntries > 0)
                        {

                            for (int i = 0; i < table.dwNumEntries; i++)
                            {
                                var row = (TcpV6Row)Marshal.PtrToStructure(current, typeof(TcpV6Row));
                                connections.Add(new TcpConnection(row));
                                // Advance by Marshal.SizeOf(row), which is 56 bytes: two 16-byte
                                // addresses plus six 4-byte fields.
                                current = (IntPtr)((long)current + Marshal.SizeOf(row));
                            }
                        }
                    }
                }
                finally
                {
                    if (tcpTablePtr != IntPtr.Zero)
                    {
                        // The buffer is freed on every pass, also after an exception, once the
                        // rows have been copied into managed objects.
                        Marshal.FreeHGlobal(tcpTablePtr);
                    }
                }
            }

            return result switch
            {
                IpHelperErrors.Success or IpHelperErrors.ErrorNoData => connections.Distinct().ToArray(),
                _ => throw new NetworkInformationException((int)result),
            };
        }
    }
}
