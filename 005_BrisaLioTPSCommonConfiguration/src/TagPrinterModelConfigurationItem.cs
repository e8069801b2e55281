using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	/// <summary>
	/// Represents configuration information for a tag printer model
	/// </summary>
	[Serializable]
	public class TagPrinterModelConfigurationItem : PrinterModelConfigurationItem
	{
		#region Private Fields

		/// <summary>
		/// The class named in configuration must implement ITagPrinter or the entry is rejected.
		/// </summary>
		Type				_printerClassType;
		PrinterDpi			_printerDpi = PrinterDpi.Dpi203;
		PrinterBarcodeFormat _printerBarcodeFormat = PrinterBarcodeFormat.Code128;
		/// <summary>
		/// Required and with no default, so every model has to give its widest usable media in
		/// inches.
		/// </summary>
		decimal				_maxMediaWidthInches = 0.0M;
		int					_minPrintSpeed = 2;
		int					_maxPrintSpeed = 5;
		int					_maxDataChunkSize = 0;
		int					_interChunkDelayMilliseconds = 0;
		int					_interCommandDelayMilliseconds = 0;
		int					_interTagDelayMilliseconds = 0;

		#endregion Private Fields

		#region Configuration Properties

		#region PrinterClass Property

		/// <summary>
		/// Gets the printer class type
		/// </summary>
		[XConfigurationProperty("", true, IsKindOfType=typeof(ITagPrinter))]
		public override Type PrinterClassType
		{
			get { return _printerClassType; }
		}

		#endregion PrinterClass Property

		#region PrinterDpi Property

		/// <summary>
		/// Gets the Dpi of the printer
		/// </summary>
		[XConfigurationProperty("", true,
			PickListValues = @"Dpi203,Dpi300"
			)]
		public PrinterDpi PrinterDpi
		{
			get { return _printerDpi; }
		}

		#endregion PrinterDpi Property
		#region PrinterBarcodeFormat Property

		/// <summary>
		/// Gets the barcode format of the printer
		/// </summary>
		[XConfigurationProperty("", false,
			PickListValues = @"Code128,Code39,Code93", DefaultValue = @"Code128"
			)]
		public PrinterBarcodeFormat PrinterBarcodeFormat
		{
			get { return _printerBarcodeFormat; }
		}

		#endregion PrinterBarcodeFormat Property

		#region MaxMediaWidthInches Property

		/// <summary>
		/// Gets the width (horizontally across the widest part of the printer) of the printer.
		/// </summary>
		[XConfigurationProperty("", true)]
		public decimal MaxMediaWidthInches
		{
			get { return _maxMediaWidthInches; }
		}

		#endregion MaxMediaWidthInches Property

		#region MinPrintSpeed Property

		/// <summary>
		/// Gets the minimum print speed (in inches per second) of the printer.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue="2", ValidationRegexString=@"^[0-9]+[0-9]*$")]
		public int MinPrintSpeed
		{
			get { return _minPrintSpeed; }
		}

		#endregion MinPrintSpeed Property

		#region MaxPrintSpeed Property

		/// <summary>
		/// Gets the maximum print speed (in inches per second) of the printer.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "5", ValidationRegexString = @"^[0-9]+[0-9]*$")]
		public int MaxPrintSpeed
		{
			get { return _maxPrintSpeed; }
		}

		#endregion MaxPrintSpeed Property

		#region MaxDataChunkSize Property

		/// <summary>
		/// Chunk size and the three delays all default to 0; the attributes only ensure
		/// non-negative whole numbers.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "0", ValidationRegexString = @"^[0-9]+[0-9]*$")]
		public int MaxDataChunkSize
		{
			get { return _maxDataChunkSize; }
		}

		#endregion MaxDataChunkSize Property

		#region InterChunkDelayMilliseconds Property

		[XConfigurationProperty("", false, DefaultValue = "0", ValidationRegexString = @"^[0-9]+[0-9]*$")]
		public int InterChunkDelayMilliseconds
		{
			get { return _interChunkDelayMilliseconds; }
		}

		#endregion InterChunkDelayMilliseconds Property

		#region InterCommandDelayMilliseconds Property

		[XConfigurationProperty("", false, DefaultValue = "0", ValidationRegexString = @"^[0-9]+[0-9]*$")]
		public int InterCommandDelayMilliseconds
		{
			get { return _interCommandDelayMilliseconds; }
		}

		#endregion InterCommandDelayMilliseconds Property

		#region InterTagDelayMilliseconds Property

		/// <summary>
		/// Delays are in milliseconds, as the names say, with zero the default.
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "0", ValidationRegexString = @"^[0-9]+[0-9]*$")]
		public int InterTagDelayMilliseconds
		{
			get { return _interTagDelayMilliseconds; }
		}

		#endregion InterTagDelayMilliseconds Property

		#endregion Configuration Properties

		public TagPrinterModelConfigurationItem() : base()
		{
		}
	}
}
