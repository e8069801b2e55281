/*
 * Shared settings for tag commands that render text: font, rotation, anchor point, block width,
 * font multipliers, padding and border. It adds a height calculation for multi-line blocks.
 * Subclasses supply LineCount, LineSpacingDots and PrintValue, and GetLineOffset and
 * GetBlockHeight combine the first two with a font height given by the caller.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public abstract class TextBasedTagPrintCommandConfigurationItem : TagPrintCommandConfigurationItem
	{
		string _fontName = string.Empty;

		Rotation _rotation = Rotation.Normal;

		XYLocation				_xYLocation = XYLocation.TopLeft; 

		decimal _blockWidth = 0.0M;

		int _fontWidthMultiplier = 0;
		int _fontHeightMultiplier = 0;
		int _paddingXDots = 0;
		int _paddingYDots = 0;
		int _borderThicknessDots = 0;
		
		protected TextBasedTagPrintCommandConfigurationItem() : base()
		{
		}

		[XConfigurationProperty("", true)]
		public string FontName
		{
			get { return _fontName; }
		}

		[XConfigurationProperty("", false, DefaultValue="Normal")]
		public Rotation Rotation
		{
			get { return _rotation; }
		}

		[XConfigurationProperty("", false, DefaultValue="TopLeft")]
		public XYLocation XYLocation
		{
			get { return _xYLocation; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="0.0")]
		public decimal BlockWidth
		{
			get { return _blockWidth; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="1")]
		public int FontWidthMultiplier
		{
			get { return _fontWidthMultiplier; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="1")]
		public int FontHeightMultiplier
		{
			get { return _fontHeightMultiplier; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="0")]
		public int PaddingXDots
		{
			get { return _paddingXDots; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="0")]
		public int PaddingYDots
		{
			get { return _paddingYDots; }
		}
		
		[XConfigurationProperty("", false, DefaultValue="0")]
		public int BorderThicknessDots
		{
			get { return _borderThicknessDots; }
		}

		/// <summary>
		/// Distance from the top of one line to the top of the next: the font height plus the
		/// spacing.
		/// </summary>
		public int GetLineOffset(int fontHeightDots)
		{
			return fontHeightDots + LineSpacingDots;
		}

		public int GetBlockHeight(int fontHeightDots)
		{
			// Spacing is subtracted once because no gap follows the last line. For example, a
			// 24-dot font with 4 dots of spacing and 3 lines gives (24+4)*3-4 = 80. With one line
			// and no spacing the result is just the font height.
			return (GetLineOffset(fontHeightDots) * LineCount) - LineSpacingDots;
		}
				
		/// <summary>
		/// The text-field command fixes these at 1 and 0, while the block commands read them from
		/// configuration.
		/// </summary>
		public abstract int LineCount { get; }
		public abstract int LineSpacingDots { get; }
		
		public abstract string PrintValue { get; }
	}
}
