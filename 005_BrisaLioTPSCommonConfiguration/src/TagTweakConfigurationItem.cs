using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	/// <summary>
	/// Per-model, per-tag position nudges and size overrides that adjust a tag's layout on one
	/// printer model.
	/// </summary>
	public class TagTweakConfigurationItem: XConfigurationItem
	{
		#region Private Variables

		private string _printerModelName	= string.Empty;
		private string _tagName				= string.Empty;
		private Units _units				= Units.dots;
		private decimal _xTweak				= 0.0M;
		private decimal _yTweak				= 0.0M;
		private decimal _widthOverride		= 0.0M;
		private decimal _lengthOverride		= 0.0M;
		private decimal _gapOverride		= 0.0M;
		private decimal _gapOffsetOverride	= 0.0M;
		private Units _sizeOverrideUnits	= Units.dots;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the name of this printer tag tweak.  This value is composite of both the printer 
		/// model name and tag name.
		/// </summary>
		public String Name
		{
			get { return PrinterModelName + TagName; }
		}

		/// <summary>
		/// Gets the name of the printer model related to this printer tag tweak.
		/// </summary>
		[XConfigurationProperty("", true)]
		public string PrinterModelName
		{
			get { return _printerModelName; }
		}

		/// <summary>
		/// Gets the name of the tag related to this printer tag tweak.
		/// </summary>
		[XConfigurationProperty("", true)]
		public string TagName
		{
			get { return _tagName; }
		}

		/// <summary>
		/// Gets the units of the XTweak and YTweak values.
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = "mm,inches,dots",
			DefaultValue="dots")]
		public Units Units
		{
			get { return _units; }

		}

		/// <summary>
		/// Gets the x offset tweak value.
		/// </summary>
		[XConfigurationProperty("", false,
			DefaultValue="0.0"
			)]
		public decimal XTweak
		{
			get { return _xTweak; }
		}

		/// <summary>
		/// Gets the y offset tweak value.
		/// </summary>
		[XConfigurationProperty("", false,
			DefaultValue="0.0"
			)]
		public decimal YTweak
		{
			get { return _yTweak; }
		}

		/// <summary>
		/// Gets the size overrides units
		/// </summary>
		[XConfigurationProperty("", false, PickListValues = "mm,inches,dots",
			DefaultValue="inches")]
		public Units SizeOverrideUnits
		{
			get { return _sizeOverrideUnits; }
		}

		/// <summary>
		/// Gets the width override value.
		/// </summary>
		[XConfigurationProperty("", false, 
			DefaultValue="0.0"
			)]
		public Decimal WidthOverride
		{
			get { return _widthOverride; }
		}

		/// <summary>
		/// Gets the length override value.
		/// </summary>
		[XConfigurationProperty("", false, 
			DefaultValue="0.0"
			)]
		public Decimal LengthOverride
		{
			get { return _lengthOverride; }
		}

		/// <summary>
		/// Gets the gap override value.
		/// </summary>
		[XConfigurationProperty("", false, 
			DefaultValue="0.0"
			)]
		public Decimal GapOverride
		{
			get { return _gapOverride; }
		}

		/// <summary>
		/// Gets the gap offset override value.
		/// </summary>
		[XConfigurationProperty("", false, 
			DefaultValue="0.0"
			)]
		public Decimal GapOffsetOverride
		{
			get { return _gapOffsetOverride; }
		}

		#endregion
	}
}
