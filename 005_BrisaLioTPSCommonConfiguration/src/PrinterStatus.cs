namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the current status of the printer.
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// The printer is ready to capture and print tags.
        /// </summary>
        Ready,
        /// <summary>
        /// The printer is busy printing tags.
        /// </summary>
        Busy,
        /// <summary>
        /// The printer is not connected. Tags cannot be printed.
        /// </summary>
        NotConnected,
        Unknown,
        // The same states under the names their callers use.
        Connected = Ready,
        Disconnected = NotConnected,
        Offline = NotConnected,
        Bussy = Busy
    }
}
