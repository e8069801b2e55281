using System;
using System.Linq;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	/// <summary>
	/// Represents configuration information for a tag media
	/// </summary>
	[Serializable]
	public class TagMediaConfigurationItem : XConfigurationItem
	{
		#region Private Fields

		/// <summary>
		/// Width, length, gap and offsets are all in the units given by Units, which defaults to
		/// dots.
		/// </summary>
		decimal			_width = 0.0M;
		decimal			_length = 0.0M;
		TagMediaStyle	_mediaStyle = Cross.TagMediaStyle.Single;
		TagMediaType	_mediaType = Configuration.TagMediaType.Direct;
		Units			_units = Configuration.Units.dots;
		MediaSeparator	_separator = Configuration.MediaSeparator.Gap;
		decimal			_gap = 0.0M;
		decimal			_gapOffset = 0.0M;
		decimal			_leadingOffset = 0.0M;
		int				_density = 13;

		#endregion Private Fields

		#region Public Properties

		/// <summary>
		/// Bounds of the density setting; the configuration attribute itself does not enforce them.
		/// </summary>
		public const int MinDensity = 1;
		public const int MaxDensity = 25;

		#region ConfigurationProperty Members

		#region Width Property

		/// <summary>
		/// Gets the width of the tag.
		/// </summary>
		/// <remarks>Width + GapOffset = Left edge of tag, measured from PrintableTagMediaTagCenteredLeft in printhead coordinate space</remarks>
		[XConfigurationProperty("", true)]
		public decimal Width
		{
			get { return _width; }
		}

		#endregion Width Property

		#region Length Property
		
		/// <summary>
		/// Gets the length of the tag.
		/// </summary>
		[XConfigurationProperty("", true)]
		public decimal Length
		{
			get { return _length; }
		}

		#endregion Length Property

		#region MediaStyle Property
		
		/// <summary>
		/// Gets the number of tags across the width of the media
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = @"Single,Double,Triple,Quad", DefaultValue = @"Single")]
		public TagMediaStyle MediaStyle
		{
			get { return _mediaStyle; }
		}

		#endregion MediaStyle Property

		#region MediaType Property

		/// <summary>
		/// Gets the type of tag media
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = @"Direct,Transfer", DefaultValue = @"Direct")]
		public TagMediaType MediaType
		{
			get { return _mediaType; }
		}

		#endregion MediaType Property

		#region Units Property

		/// <summary>
		/// Gets the units that the tag media measurements are in
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = @"mm,inches,dots", DefaultValue = "dots")]
		public Units Units
		{
			get { return _units; }
		}

		#endregion Units Property

		#region Separator Property

		/// <summary>
		/// Gets the separator attribute property value
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = @"Gap,BlackLine,WhiteLine", DefaultValue = @"Gap")]
		public MediaSeparator Separator
		{
			get { return _separator; }
		}

		#endregion Separator Property

		#region Gap Property

		/// <summary>
		/// Gets the size of the gap (if any) between tags (for gaped tag media).
		/// </summary>
		[XConfigurationProperty("", true)]
		public decimal Gap
		{
			get { return _gap; }
		}

		#endregion Gap Property

		#region GapOffset Property

		/// <summary>
		/// Gets the offset (in relation to the technical center of the printer) where the tag material gap starts.
		/// </summary>
		[XConfigurationProperty("", true)]
		public decimal GapOffset
		{
			get { return _gapOffset; }
		}

		#endregion GapOffset Property

		#region LeadingOffset Property

		/// <summary>
		/// Gets the offset (in relation to the technical center of the printer) where the Leading Edge is.
		/// </summary>
		[XConfigurationProperty("", true)]
		public decimal LeadingOffset
		{
			get { return _leadingOffset; }
		}

		#endregion LeadingOffset Property

		#region Density Property

		/// <summary>
		/// Gets the density (heat) setting (1 - 25).
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "13")]
		public int Density
		{
			get { return _density; }
		}


		#endregion Density Property

		#region MultiTagOffset Property

		/// <summary>
		/// Gets the center-line to center-line distance between two tags on a multi-tag media.
		///		Width / 1 for single-tag media
		///		Width / 2 for double-tag media
		///		Width / 3 for triple-tag media
		///		Width / 4 for quad-tag media
		/// </summary>
		public decimal MultiTagOffset
		{
			// Divides the full media width by the number of tags across it. Example: width 4.0 on
			// Double media gives 2.0; any unlisted style falls back to a divisor of 1, so the
			// result is never a division by zero.
			get
			{
				// Holds the return value of this property.
				decimal returnValue;

					// Pitch to Length default.
					returnValue = new decimal(1.0);

					switch (MediaStyle)
					{
						case Cross.TagMediaStyle.Quad:
								returnValue = new decimal(4.0);
							break;
						case Cross.TagMediaStyle.Triple:
								returnValue = new decimal(3.0);
							break;
						case Cross.TagMediaStyle.Double:
								returnValue = new decimal(2.0);
							break;
						case Cross.TagMediaStyle.Single:
							default:
								returnValue = new decimal(1.0);
							break;
					}

				return Width / returnValue;
			}
		}


		#endregion MultiTagOffset Property


		#endregion ConfigurationProperty Members

		#endregion Public Properties

		public TagMediaConfigurationItem() : base()
		{
		}
	}
}
