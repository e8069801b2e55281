namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the type of connection made to the printer.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Uses TCP/IP network commands for communication with the printer.
        /// </summary>
        Tcp,

        /// <summary>
        /// Uses Serial commands for communication with the printer.
        /// </summary>
        Serial,

        /// <summary>
        /// Uses USB commands for communication with the printer.
        /// </summary>
        Usb
    }
}
