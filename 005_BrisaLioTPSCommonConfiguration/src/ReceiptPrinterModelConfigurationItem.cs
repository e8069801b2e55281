using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// The printer model configuration information. The information for a printer model read from a configuration transform.
    /// </summary>
	[System.Serializable]
	public class ReceiptPrinterModelConfigurationItem
		: PrinterModelConfigurationItem
	{
        /// <summary>
        /// This field is not exposed by any property in this class.
        /// </summary>
        private int _receiptCopies = 1;
        
        /// <summary>
	    /// The printer interface implementation. This will a printer control (e.g. ZebraPrinter) in a Xaml printer control file (e.g., *.lbl).
	    /// </summary>
		[XConfigurationProperty("", true, IsKindOfType = typeof(IReceiptPrinter))]
        public override System.Type PrinterClassType { get { return _printerClassType; } }
        /// <summary>
        /// The configured type must be a kind of IReceiptPrinter.
        /// </summary>
        private System.Type _printerClassType;
    }
}
