using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A receipt receipt print item.
    /// </summary>
	[Serializable]
	public abstract class ReceiptPrintCommandConfigurationItem
		: XConfigurationItem
	{
	    /// <summary>
	    /// The type of print command.
	    /// </summary>
	    public abstract ReceiptPrintCommandType PrintCommandType { get; }

	    /// <summary>
	    /// Whether or not this receipt print command is a line feed command.
	    /// </summary>
	    public bool HasLineFeed { get { return PrintCommandType.IsFlagSet(ReceiptPrintCommandType.LineFeed); } }

        /// <summary>
        /// The name of the condition for enabling or disabling the line. Separated by"|". If this is not specified then the line is always generated. Numbers that are scaled with ScaledNumberFormatPriceRenderer are handled properly.
        /// If HideWhenMatch is true then line is hidden when the conditions match.
        /// Also, the condition values may be provided explicitly. "<>0" tests for non-zero, ".." tests for a non-empty string or collection.
        /// </summary>
        [XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.None, DefaultValue = "")]
        public XConfigurationValueList ConditionalValueNames { get { return _conditionalValueNames; } }
        /// <summary>
        /// Directives are not allowed here, and an empty value means the line is always generated.
        /// </summary>
        private XConfigurationValueList _conditionalValueNames;

	}
}
