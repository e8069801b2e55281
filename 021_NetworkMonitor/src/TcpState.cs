/*
 * Enums exchanged with GetExtendedTcpTable. Their numeric values follow the native TCP state and
 * table-class numbering, so reordering members breaks marshalling.
 */
namespace NetworkMonitor
{
    public enum TcpState
    {
        CLOSED = 1,
        LISTENING,
        SYN_SENT,
        SYN_RCVD,
        ESTABLISHED,
        FIN_WAIT1,
        FIN_WAIT2,
        CLOSE_WAIT,
        CLOSING,
        LAST_ACK,
        TIME_WAIT,
        DELETE_TCB,
        NONE = 0
    }

    internal enum TcpTableClass
    {
        TcpTableBasicListener,
        TcpTableBasicConnections,
        TcpTableBasicAll,
        TcpTableOwnerPidListener,
        TcpTableOwnerPidConnections,
        /// <summary>
        /// Value 5: rows carry the owning process id, for both listening and connected sockets.
        /// </summary>
        TcpTableOwnerPidAll,
        TcpTableOwnerModuleListener,
        TcpTableOwnerModuleConnections,
        TcpTableOwnerModuleAll
    }
}
