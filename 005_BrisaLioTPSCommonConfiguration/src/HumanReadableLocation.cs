namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the location of the human readable form of the barcode.
    /// </summary>
    public enum HumanReadableLocation
    {
        /// <summary>
        /// Human readable form of the barcode is not printed.
        /// </summary>
        NoPrint,
        /// <summary>
        /// Human readable form of the barcode is printed above the barcode.
        /// </summary>
        Above,
        /// <summary>
        /// Human readable form of the barcode is printed below the barcode.
        /// </summary>
        Below,
        None = NoPrint
    }
}
