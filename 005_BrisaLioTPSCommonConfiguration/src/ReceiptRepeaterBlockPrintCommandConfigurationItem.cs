using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	/// <summary>
	/// A single line of (dynamically generated) text or bitmap graphics.
	/// </summary>
	[System.Serializable]
	public class ReceiptRepeaterBlockPrintCommandConfigurationItem
		: ReceiptBlockPrintCommandConfigurationItem
	{
		/// <summary>
		/// The type of print command.
		/// </summary>
		public override ReceiptPrintCommandType PrintCommandType
		{
			get
			{
				// A repeater block adds RepeaterDataName on top of the ValueName it inherits.
				return ReceiptPrintCommandType.ReceiptRepeaterBlock;
			}
		}

        /// <summary>
        /// The Data list name.
        /// </summary>
        [XConfigurationProperty("", true)]
        public string RepeaterDataName { get { return _repeaterDataName; } }
        private string _repeaterDataName = string.Empty;
    }
}
