/*
 * Behaves as the text-field receipt command, with its text set at run time, but reports the
 * TextFieldLine command type.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextFieldLineReceiptPrintCommandConfigurationItem : TextFieldReceiptPrintCommandConfigurationItem
	{
		public override ReceiptPrintCommandType PrintCommandType
		{
			get { return ReceiptPrintCommandType.TextFieldLine; }
		}
	}
}
