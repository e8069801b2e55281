using System.Net.NetworkInformation;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A receipt configuration item. In the configuration transform this is the ConfigurationItem. The settings of a single receipt, a single receipt printer.
    /// </summary>
	[System.Serializable]
	public class ReceiptConfigurationItem
        : XConfigurationItem
	{
		/// <summary>
		/// Flag to determine whether or this receipt is copyable for half cut receipt printers.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "true", PickListValues = "true,false")]
		public bool Copyable { get { return _copyable; } }
		/// <summary>
		/// Copyable, LeftMargin and the two column fields are filled from the configuration; the
		/// field starts at false, but the configuration default is true.
		/// </summary>
		private bool _copyable;

	    /// <summary>
		/// The left-most column of printed output.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "0")]
		public int LeftMargin { get { return _leftMargin; } }
		private int _leftMargin;

        /// <summary>
        /// The width of the receipt in terms of monospace characters (based on font selection).
        /// </summary>
        [XConfigurationProperty("", true)]
        public int WidthInColumns { get { return _widthInColumns; } }
        private int _widthInColumns;

	    /// <summary>
	    /// When the decimal point is printed in zero spaced fonts it will not line up with the columns of the prior font.
	    /// This is the column in which the decimal point will be placed.
	    /// Note: this is equally applicable to tilda rendering.
	    /// </summary>
	    [XConfigurationProperty("", true)]
	    public int DecimalPointColumn { get { return _decimalPointColumn; } }
	    /// <summary>
	    /// Zero-spaced fonts can break column alignment, so the decimal point is placed in this
	    /// column instead.
	    /// </summary>
	    private int _decimalPointColumn;

        /// <summary>
        /// The types of print commands that are used to make up the receipt.
        /// </summary>
	    [XConfigurationProperty("", true, ListDelimiter = ";")]
	    public XConfigurationList<ReceiptPrintCommandConfigurationItem> PrintCommands { get { return _printCommands; } }
	    private XConfigurationList<ReceiptPrintCommandConfigurationItem> _printCommands;

    }
}
