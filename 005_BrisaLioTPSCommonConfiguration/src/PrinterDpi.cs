namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the dpi resolution setting for the printer.
    /// </summary>
    public enum PrinterDpi
    {
        /// <summary>
        /// 203 dpi resolution.
        /// </summary>
        Dpi203 = 203,
        /// <summary>
        /// 300 dpi resolution.
        /// </summary>
        Dpi300 = 300
    }
}
