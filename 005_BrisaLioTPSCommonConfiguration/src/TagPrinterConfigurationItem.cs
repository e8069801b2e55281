/*
 * Printer configuration for tag printers, adding a UseNativeFonts flag.
 */
using System;

using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class TagPrinterConfigurationItem : PrinterConfigurationItem
    {
        private bool _useNativeFonts;

        public TagPrinterConfigurationItem() { }

        /// <summary>
        /// Lets code in this assembly build a complete printer in memory by passing the shared
        /// fields to the base. The public parameterless constructor leaves UseNativeFonts false.
        /// </summary>
        internal TagPrinterConfigurationItem(string name, string friendlyName, string description, string modelName, ConnectionParameters connectionParameters, bool useNativeFonts) : 
            base(name, friendlyName, description, modelName, connectionParameters)
        {
            _useNativeFonts = useNativeFonts;
        }

        [XConfigurationProperty("", false, DefaultValue = "false")]
        public bool UseNativeFonts => _useNativeFonts;
    }
}
