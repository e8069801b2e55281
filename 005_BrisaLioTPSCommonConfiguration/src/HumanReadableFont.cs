namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the font to use when printing the human readable form of the barcode.
    /// </summary>
    public enum HumanReadableFont
    {
        /// <summary>
        /// A normal font is used.
        /// </summary>
        Normal,
        /// <summary>
        /// A narrow font is used.
        /// </summary>
        Narrow,
        FontB2 = Narrow
    }
}
