/*
 * Receipt command with fixed configured text, reporting the TextLine command type instead of Text.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextLineReceiptPrintCommandConfigurationItem : TextReceiptPrintCommandConfigurationItem
	{
		public override ReceiptPrintCommandType PrintCommandType
		{
			get { return ReceiptPrintCommandType.TextLine; }
		}
	}
}
