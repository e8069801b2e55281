/*
 * Multi-line form of the text-field tag command: it reports TextBlockField and reads the line
 * count (default 1) and line spacing (default 0) from configuration, where its parent fixes them
 * at one line with no spacing. Both overrides are sealed.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextBlockFieldTagPrintCommandConfigurationItem : TextFieldTagPrintCommandConfigurationItem
	{
		int _lineSpacingDots;		
		int _lineCount = 1;
		
		public TextBlockFieldTagPrintCommandConfigurationItem() 
		{
			PrintCommandType = TagPrintCommandType.TextBlockField;
		}

		[XConfigurationProperty("", false, DefaultValue="1")]
		public sealed override int LineCount
		{
			get { return _lineCount; }
		}

		[XConfigurationProperty("", false, DefaultValue="0")]
		public sealed override int LineSpacingDots
		{
			get { return _lineSpacingDots; }
		}
		
	}
}
