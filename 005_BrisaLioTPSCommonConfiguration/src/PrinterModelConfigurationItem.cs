using System;
using System.Linq;
using System.Xml.Serialization;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// The printer model configuration information. The information for a printer model read from a configuration transform.
    /// </summary>
	[Serializable]
    public abstract class PrinterModelConfigurationItem
		: XConfigurationItem, IPrinterModelConfigurationItem
	{
        /// <summary>
        /// Construct an empty configuration item.
        /// </summary>
	    protected PrinterModelConfigurationItem()
	    {
	    }

        /// <summary>
        /// The name of the manufacturer.
        /// </summary>
		[XConfigurationProperty("", true)]
		public string Manufacturer { get { return _manufacturer; } }
	    private string _manufacturer = string.Empty;
	
        /// <summary>
        /// The model. The name of the printer model. In this version it is the same as the Name, at least in the configuration transform.
        /// </summary>
        [XConfigurationProperty("", true)]
		public string Model { get { return _model; } }
	    private string _model = string.Empty;

	    /// <summary>
		/// USB VendorId.
		/// </summary>
		[XConfigurationProperty("", false, Radix = 16, DefaultValue = "0")]
		public ushort UsbVid { get { return _usbVid; } }
	    /// <summary>
	    /// The USB IDs are read from the configuration as hexadecimal and default to 0.
	    /// </summary>
	    private ushort _usbVid;

	    /// <summary>
	    /// USB ProductId.
	    /// </summary>
		[XConfigurationProperty("", false, Radix = 16, DefaultValue = "0")]
		public ushort UsbPid { get { return _usbPid; } }
	    private ushort _usbPid;

	    /// <summary>
	    /// USB End Point [In].
	    /// </summary>
		[XConfigurationProperty("", false, Radix = 16, DefaultValue = "0")]
		public byte UsbEndPointIn { get { return _usbEndPointIn; } }
	    private byte _usbEndPointIn;

	    /// <summary>
	    /// USB End Point [Out].
	    /// </summary>
		[XConfigurationProperty("", false, Radix = 16, DefaultValue = "0")]
		public byte UsbEndPointOut { get { return _usbEndPointOut; } }
	    private byte _usbEndPointOut;

        /// <summary>
        /// USB WriteTimeout in milliseconds.
        /// </summary>
        [XConfigurationProperty("", false, ValidationRegexString = "^[0-9]+[0-9]*$", DefaultValue = "5000")]
        public int UsbWriteTimeoutMilliseconds { get { return _usbWriteTimeoutMilliseconds; } }
        /// <summary>
        /// The field starts at 1000, but the configuration default is 5000. The validation pattern
        /// allows digits only, so the value cannot be negative.
        /// </summary>
        private int _usbWriteTimeoutMilliseconds = 1000;

	    /// <summary>
	    /// USB serial number flag (indicates whether or not to expect the a USB device to have a serial number).
	    /// </summary>
		[XConfigurationProperty("", false, DefaultValue = "false", PickListValues = "true,false")]
		public bool UsbHasSerialNumber { get { return _usbHasSerialNumber; } }
	    private bool _usbHasSerialNumber = false;

		/// <summary>
		/// USB has a unique serial number (indicates whether or not the USB attribute SerialNumber is indeed the serial number).
		/// </summary>
		[XConfigurationProperty("", false, DefaultValue = "false", PickListValues = "true,false")]
		public bool UsbHasUniqueSerialNumber { get { return _usbHasUniqueSerialNumber; } }
	    /// <summary>
	    /// This tells whether the USB serial-number attribute really is the device's serial number.
	    /// </summary>
	    bool _usbHasUniqueSerialNumber = false;

	    /// <summary>
	    /// Optimize Fonts, useful for NetVu, which renders the fonts as bitmaps on the client printer.
	    /// </summary>
		[XConfigurationProperty("", false, DefaultValue = "true", PickListValues = "true,false")]
		public bool OptimizeFonts { get { return _optimizeFonts; } }
	    /// <summary>
	    /// The field starts as false, but the configuration default is true.
	    /// </summary>
	    bool _optimizeFonts = false;

	    /// <summary>
	    /// The printer interface implementation. This will a printer control (e.g. ZebraPrinter) in a Xaml printer control file (e.g., *.lbl).
	    /// </summary>
        public abstract System.Type PrinterClassType { get; }

    }
}
