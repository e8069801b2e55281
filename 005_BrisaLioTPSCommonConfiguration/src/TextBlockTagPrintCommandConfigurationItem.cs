/*
 * Tag command of type TextBlock that reads its line count (default 1) and line spacing in dots
 * (default 0) from configuration. Both overrides are sealed, so subclasses cannot change how these
 * are read.
 */
using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;
using IOPath = System.IO.Path;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TextBlockTagPrintCommandConfigurationItem : TextTagPrintCommandConfigurationItem
	{
		int _lineSpacingDots;		
		int _lineCount = 1;
		
		public TextBlockTagPrintCommandConfigurationItem() 
		{
			PrintCommandType = TagPrintCommandType.TextBlock;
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
