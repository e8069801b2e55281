using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A receipt block configuration item. A block of print commands of a receipt.
    /// </summary>
	[System.Serializable]
	public class ReceiptBlockConfigurationItem
		: XConfigurationItem
	{
        /// <summary>
        /// The print commands.
        /// </summary>
	    [XConfigurationProperty("", true, ListDelimiter = ";")]
	    public XConfigurationList<ReceiptPrintCommandConfigurationItem> PrintCommands { get { return _printCommands; } }
	    /// <summary>
	    /// The commands are given as a list separated by ";".
	    /// </summary>
	    private XConfigurationList<ReceiptPrintCommandConfigurationItem> _printCommands;

    }
}
