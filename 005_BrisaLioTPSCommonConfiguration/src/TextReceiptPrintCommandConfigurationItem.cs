/*
 * Receipt command whose text comes straight from the required Value setting and is returned
 * unchanged as PrintValue. Wrap defaults to true and is only stored here.
 */
using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextReceiptPrintCommandConfigurationItem : TextBasedReceiptPrintCommandConfigurationItem
	{
		string _value = string.Empty;

		bool _wrap = true;

		public override ReceiptPrintCommandType PrintCommandType
		{
			get { return ReceiptPrintCommandType.Text; }
		}

		[XConfigurationProperty("", true)]
		public string Value
		{
			get { return _value; }
		}

		[XConfigurationProperty("", false, DefaultValue="true", PickListValues=@"true,false")]
		public bool Wrap
		{
			get { return _wrap; }
		}

		public sealed override string PrintValue { get { return Value; } }
	} 
}
