/*
 * Receipt command whose text is not configured directly: configuration only names it through
 * ValueName, and SetPrintValue supplies the actual text. PrintValue returns that text, or empty
 * text before any call.
 */
using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextFieldReceiptPrintCommandConfigurationItem : TextBasedReceiptPrintCommandConfigurationItem
	{
		string _valueName = string.Empty;
		string _value = string.Empty;

		public override ReceiptPrintCommandType PrintCommandType
		{
			get { return ReceiptPrintCommandType.TextField; }
		}

		[XConfigurationProperty("", true)]
		public string ValueName
		{
			get { return _valueName; }
		}

		public void SetPrintValue(string value)
		{
			_value = value;
		}

		public sealed override string PrintValue
		{
			get { return _value; }
		}
	}
}
