/*
 * Tag command printing one line of run-time text: configuration gives only ValueName,
 * SetPrintValue stores the text, and PrintValue returns it, empty before any call. A line count of
 * 1 and spacing of 0 make GetBlockHeight equal the font height, and subclasses may override both.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextFieldTagPrintCommandConfigurationItem : TextBasedTagPrintCommandConfigurationItem
	{
		string _valueName = string.Empty;

		string _printValue = string.Empty;

		public TextFieldTagPrintCommandConfigurationItem() 
		{
			PrintCommandType = TagPrintCommandType.TextField;
		}

		[XConfigurationProperty("", true)]
		public string ValueName
		{
			get { return _valueName; }
		}

		public override int LineCount
		{
			get { return 1; }
		}
		
		public override int LineSpacingDots
		{
			get { return 0; }
		}

		public sealed override string PrintValue
		{
			get { return _printValue; }
		}
		
		public void SetPrintValue(string printValue)
		{
			_printValue = printValue;
		}
		
	}
}
