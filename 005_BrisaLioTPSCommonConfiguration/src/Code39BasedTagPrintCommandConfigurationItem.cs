/*
 * Abstract base for Code 39 tag commands. It adds bar width settings and a height to the barcode
 * base, with every value coming from configuration through read-only properties.
 */
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public abstract class Code39BasedTagPrintCommandConfigurationItem : BarcodeBasedTagPrintCommandConfigurationItem
    {
        /// <summary>
        /// The multiplier starts at 1, matching its attribute. Both bar widths start at 0, and the
        /// Height attribute declares no default.
        /// </summary>
        private int _barWidthMultiplier = 1;
        private int _smallBarWidth = 0;
        private int _largeBarWidth = 0;
        private decimal _height = 0.0M;

        [XConfigurationProperty("", false, DefaultValue = "1")]
        public int BarWidthMultiplier => _barWidthMultiplier;
        [XConfigurationProperty("", false, DefaultValue = "0")]
        public int SmallBarWidth => _smallBarWidth;
        [XConfigurationProperty("", false, DefaultValue = "0")]
        public int LargeBarWidth => _largeBarWidth;
        [XConfigurationProperty("", true)]
        public decimal Height => _height;
    }
}
