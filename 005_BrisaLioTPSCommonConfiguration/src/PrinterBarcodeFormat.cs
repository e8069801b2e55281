namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the various formats supported for barcodes encoded in the tag.
    /// </summary>
    public enum PrinterBarcodeFormat
    {
        /// <summary>
        /// Barcodes using the Code 39 symbology are encoded.
        /// </summary>
        Code39,
        /// <summary>
        /// Barcodes using the Code 128 symbology are encoded.
        /// </summary>
        Code128,
        /// <summary>
        /// Barcodes using the Code 93 symbology are encoded.
        /// </summary>
        Code93
    }
}
