namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Indicates whether the printer uses direct thermal or thermal transfer.
    /// </summary>
    public enum TagMediaType
    {
        /// <summary>
        /// Uses direct thermal printing, no ribbon is required.
        /// </summary>
        Direct,
        /// <summary>
        /// Uses thermal transfer requiring a ribbon.
        /// </summary>
        Transfer,
        DirectThermal = Direct,
        ThermalTransfer = Transfer
    }
}
