/*
 * Configuration item that pairs a resolution in dots per inch with a point size. Both are
 * read-only properties filled from configuration.
 */
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class DpiPointSizeConfigurationItem : XConfigurationItem
    {
        private int _dpi;
        private decimal _pointSize;

        [XConfigurationProperty("", true)]
        public int Dpi => _dpi;

        [XConfigurationProperty("", true)]
        public decimal PointSize => _pointSize;
    }
}
