using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A receipt printer configuration. A configured receipt printer with a model and connection. This configuration information is loaded from the Config.xml file which can be transformed.
    /// </summary>
	[Serializable]
	public class ReceiptPrinterConfigurationItem
		: PrinterConfigurationItem
	{
        /// <summary>
        /// Construct a default printer configuration item.
        /// </summary>
        public ReceiptPrinterConfigurationItem()
		{
		}

        /// <summary>
        /// Construct a default printer configuration item.
        /// </summary>
        internal ReceiptPrinterConfigurationItem(string name, string friendlyName, string description, string modelName, ConnectionParameters connectionParameters, int receiptCopies, bool lowDpi)
			: base(name, friendlyName, description, modelName, connectionParameters)
		{
            // This constructor sets the copies and resolution directly; otherwise they come from
            // the configuration, with defaults of one copy and high resolution.
            this._receiptCopies = receiptCopies;
            this._lowDpi = lowDpi;
		}

		/// <summary>
		/// Number of receipt copies, typically one.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "1")]
		public int ReceiptCopies { get { return _receiptCopies; } }
		private int _receiptCopies;

		/// <summary>
		/// Indicate high or low resolution printer.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "false")]
		public bool LowDpi { get { return _lowDpi; } }
		private bool _lowDpi;
	}
}
