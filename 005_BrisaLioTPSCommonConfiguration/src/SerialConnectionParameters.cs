/*
 * Describes a serial-port connection as configuration: port name, baud rate, data bits, parity,
 * stop bits, handshake and text encoding. Each is exposed read-only and tagged with a default, a
 * validation pattern and a pick list. The internal constructor sets all values together. The
 * parameterless one keeps the field defaults: 9600 baud, 8 data bits, 1 stop bit, ASCII, and the
 * zero values of Parity and Handshake, which are None. ToConnectionDescriptor copies every value
 * into a new SerialConnectionDescriptor and turns the integer stop-bit count into the StopBits
 * enum on the way.
 */
using System;
using System.IO.Ports;
using System.Text;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class SerialConnectionParameters : ConnectionParameters
	{
		#region Private Fields

		string			_portName = string.Empty;
		int				_baudRate = 9600;
		int				_dataBits = 8;
		Parity			_parity;
		int				_stopBits = 1;
		Handshake		_handshake;
		Encoding		_encoding = Encoding.ASCII;

		#endregion Private Fields

		internal SerialConnectionParameters(
			string			name,
			string			friendlyName,
			string			description,
			string			portName,
			int				baudRate,
			int				dataBits,
			Parity			parity,
			int				stopBits,
			Handshake		handshake,
			Encoding		encoding
			)
			: base(name, friendlyName, description)
		{
			_portName = portName;
			_baudRate = baudRate;
			_dataBits = dataBits;
			_parity = parity;
			_stopBits = stopBits;
			_handshake = handshake;
			_encoding = encoding;
		}

		public SerialConnectionParameters() : base() { }

		#region ConnectionDescriptor Members

		public override ConnectionType ConnectionType
		{
			get
			{
				return ConnectionType.Serial;
			}
		}

		#endregion

		#region Configuration Properties

		[XConfigurationProperty("", true, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead)]
		public string PortName
		{
			get { return _portName; }
		}

		/// <summary>
		/// Each rate in the pattern is anchored on both sides, so only an exact listed number
		/// passes: "9600" is accepted, while "9601" or " 9600" are rejected.
		/// </summary>
		[XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			DefaultValue = "9600",
			ValidationRegexString = @"^75$|^110$|^134$|^150$|^300$|^600$|^1200$|^2400$|^4800$|^9600$|^14400$|^19200$|^38400$|^56000$|^57600$|^115200$|^128000$|^256000$",
			PickListValues = @"75,110,134,150,300,600,1200,2400,4800,9600,14400,19200,38400,56000,57600,115200,128000,256000"
			)]
		public int BaudRate
		{
			get { return _baudRate; }
		}

		[XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			DefaultValue = "8",
			ValidationRegexString = @"^5$|^6$|^7$|^8$",
			PickListValues = @"5,6,7,8"
			)]
		public int DataBits
		{
			get { return _dataBits; }
		}

		[XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			ValidationRegexString = @"^None$|^Odd$|^Even$|^Mark$|^Space$",
			DefaultValue = "None",
			PickListValues = @"None,Odd,Even,Mark,Space"
			)]
		public Parity Parity
		{
			get { return _parity; }
		}

		/// <summary>
		/// Stop bits are kept as an integer so that 3 can stand for 1.5; the pattern admits only 0
		/// to 3.
		/// </summary>
		[XConfigurationProperty(@"Use the value 3 to represent 1.5 Stop Bits", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			DefaultValue = "1",
			ValidationRegexString = @"^0$|^1$|^2$|^3$",
			PickListValues = @"0,1,2,3"
			)]
		public int StopBits	// Note: Use the value 3 to represent 1.5 Stop Bits
		{
			get { return _stopBits; }
		}

		[XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			ValidationRegexString = @"^None$|^XOnXOff$|^RequestToSend$|^RequestToSendXOnXOff$",
			DefaultValue = "None",
			PickListValues = @"None,XOnXOff,RequestToSend,RequestToSendXOnXOff"
			)]
		public Handshake Handshake
		{
			get { return _handshake; }
		}

		[XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			ValidationRegexString = @"^ASCII$|^Unicode$|^UTF8$|^UTF7$|^UTF32$|^BigEndianUnicode$",
			DefaultValue = "ASCII",
			PickListValues = @"ASCII,Unicode,UTF8,UTF7,UTF32,BigEndianUnicode"
			)]
		public Encoding Encoding
		{
			get { return _encoding; }
		}

		/// <summary>
		/// Not marked as a configuration property, so it is derived from the stored integer each
		/// time it is read.
		/// </summary>
		public StopBits StopBitsEnum
		{
			get
			{
				// Enum.Parse on the integer's text maps it by numeric value onto
				// System.IO.Ports.StopBits: 0 None, 1 One, 2 Two, 3 OnePointFive. So a configured
				// 3 yields OnePointFive, matching the note on StopBits.
				return (StopBits)Enum.Parse(typeof(StopBits), _stopBits.ToString());
			}
		}

		#endregion Configuration Properties
		public override ConnectionDescriptor ToConnectionDescriptor()
		{
			// The descriptor receives StopBitsEnum rather than the raw integer, so the 1.5
			// encoding does not leak past this point.
			return new SerialConnectionDescriptor()
			{
				PortName = PortName,
				BaudRate = BaudRate,
				DataBits = DataBits,
				Parity = Parity,
				StopBits = StopBitsEnum,
				Handshake = Handshake,
				Encoding = Encoding
			};
		}
	}
}
