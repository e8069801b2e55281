/*
 * Describes how a tag is laid out for printing: printer resolution, measuring units, an origin
 * corner with X and Y offsets, the name of the tag media it uses, and the list of print commands
 * placed on it. Every value is read-only. The class itself assigns nothing beyond the field
 * defaults: 203 dpi, zero offsets, an empty media name and no command list.
 */
using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class TagConfigurationItem : XConfigurationItem
	{
		#region Private Fields

		PrinterDpi							_dpi = PrinterDpi.Dpi203;
		Units								_units;
		/// <summary>
		/// The corner decides the base rotation through TagOriginCornerHelper.GetBaseRotation:
		/// LeadingLeft and TrailingRight give BottomUp, and the other corners give Normal.
		/// </summary>
		TagOriginCorner						_originCorner;
		/// <summary>
		/// Both offsets default to 0.0, which leaves the origin exactly at the chosen corner.
		/// </summary>
		decimal								_originOffsetX = 0.0M;
		decimal								_originOffsetY = 0.0M;
		string								_tagMediaName = string.Empty;
		/// <summary>
		/// The commands come from one configuration value split on ';' (see ListDelimiter). No
		/// default is declared, so the field stays null until it is assigned.
		/// </summary>
		XConfigurationList<TagPrintCommandConfigurationItem>				_printCommands;

		#endregion Private Fields

		#region Configuration Properties

		#region Dpi Property

		/// <summary>
		/// Gets the Dpi of the item
		/// </summary>
		[XConfigurationProperty("", true,
			PickListValues = @"Dpi203,Dpi300"
			)]
		public PrinterDpi Dpi
		{
			get { return _dpi; }
		}

		#endregion Dpi Property

		#region Units Property

		[XConfigurationProperty("", true,
							PickListValues = @"mm,inches,dots")]
		public Units Units
		{
			get { return _units; }
		}

		#endregion Units Property

		#region OriginCorner Property

	/// <summary>
		/// Gets the origin corner of the item
		/// </summary>
		[XConfigurationProperty("", true,
			PickListValues = @"LeadingLeft,LeadingRight,TrailingLeft,TrailingRight"
			)]
		public TagOriginCorner OriginCorner
		{
			get { return _originCorner; }
		}

		#endregion OriginCorner Property

		#region OriginOffsetX Property

		[XConfigurationProperty("", false,
			DefaultValue = "0.0"
			)]
		public decimal OriginOffsetX
		{
			get { return _originOffsetX; }
		}

		#endregion OriginOffsetX Property

		#region OriginOffsetY Property

		[XConfigurationProperty("", false,
			DefaultValue = "0.0"
			)]
		public decimal OriginOffsetY
		{
			get { return _originOffsetY; }
		}

		#endregion OriginOffsetY Property
		#region TagMediaName Property

		/// <summary>
		/// Gets the name of the tag media associated with this tag
		/// </summary>
		[XConfigurationProperty("", true)]
		public string TagMediaName
		{
			get { return _tagMediaName; }
		}

		#endregion TagMediaName Property

		#region PrintCommands Property

		/// <summary>
		/// Gets the list of print commands represented by this configuration item.
		/// </summary>
		[XConfigurationProperty("", true,
			ListDelimiter = ";"
			)]
		public XConfigurationList<TagPrintCommandConfigurationItem> PrintCommands
		{
			get { return _printCommands; }
		}

		#endregion PrintCommands Property

		#endregion Configuration Properties

		public TagConfigurationItem() : base()
		{
		}
	}
}
