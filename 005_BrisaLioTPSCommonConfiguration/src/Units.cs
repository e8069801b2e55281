namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Specifies the supported measurement units for printer configuration and print action.
    /// </summary>
    public enum Units
    {
        /// <summary>
        /// Millimeters
        /// </summary>
        mm,
        /// <summary>
        /// Inches (1 inch = 25.4mm)
        /// </summary>
        inches,
        /// <summary>
        /// Dots
        /// </summary>
        dots
    }
}
