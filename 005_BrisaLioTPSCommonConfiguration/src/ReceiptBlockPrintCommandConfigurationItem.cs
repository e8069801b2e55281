using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A single line of (dynamically generated) text or bitmap graphics.
    /// </summary>
	[System.Serializable]
    public class ReceiptBlockPrintCommandConfigurationItem
		: ReceiptPrintCommandConfigurationItem
	{
        /// <summary>
        /// The type of print command.
        /// </summary>
        public override ReceiptPrintCommandType PrintCommandType
		{
			get
			{
				// A block command points to another block through ValueName.
				return ReceiptPrintCommandType.ReceiptBlock;
			}
		}

		/// <summary>
		/// The property involved.
		/// </summary>
		[XConfigurationProperty("", true)]
		public string ValueName { get { return _valueName; } }
		private string _valueName = string.Empty;

	}
}
