using System;
using System.IO.Ports;
using System.Text;
using System.Xml.Serialization;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A serial connection descriptor: the serial port settings of a printer connection.
    /// </summary>
	[Serializable]
	public class SerialConnectionDescriptor
		: ConnectionDescriptor
	{
        /// <summary>
        /// The connection type.
        /// </summary>
        public override ConnectionType ConnectionType { get { return ConnectionType.Serial; } }

        /// <summary>
        /// The port name for serial connections. Default="".
        /// </summary>
        public string PortName { get { return _portName; } set { _portName = value; } }
        private string _portName = string.Empty;

        /// <summary>
        /// The baud rate, bit rate per seconds. Default=9600.
        /// </summary>
        public int BaudRate { get { return _baudRate; } set { _baudRate = value; } }
        private int _baudRate = 9600;

        /// <summary>
        /// The number of bits per byte. Default=8.
        /// </summary>
        public int DataBits { get { return _dataBits; } set { _dataBits = value; } }
        private int _dataBits = 8;

        /// <summary>
        /// The parity setting. Default=None.
        /// </summary>
        public Parity Parity { get { return _parity; } set { _parity = value; } }
        /// <summary>
        /// Defaults to None, the first enum value. Handshake also defaults to None.
        /// </summary>
        private Parity _parity;

        /// <summary>
        /// The stop bits setting. Default=One.
        /// </summary>
        public StopBits StopBits { get { return _stopBits; } set { _stopBits = value; } }
        private StopBits _stopBits = StopBits.One;

        /// <summary>
        /// The Handshake setting.
        /// </summary>
        public Handshake Handshake { get { return _handshake; } set { _handshake = value; } }
        private Handshake _handshake;

        /// <summary>
        /// The serial encoding to use.
        /// </summary>
        public Encoding Encoding { get { return _encoding; } set { _encoding = value; } }
        private Encoding _encoding = Encoding.ASCII;
            
        /// <summary>
        /// Build the connection parameters string.
        /// </summary>
        public override string BuildConnectionParametersString()
        {
            // The "BuadRate" key spelling is kept as written, since the reader of this string
            // matches it by name.
            return $"Name:=ConnectionParameters|ClassName:=SerialConnection|PortName:={_portName}|BuadRate:={_baudRate}|DataBits:={_dataBits}|Parity:={_parity.ToText()}|StopBits:={_ConvertStopBits(_stopBits)}|Handshake:={_handshake.ToText()}|Encoding:={_encoding.ToString()}";
        }

        private string _ConvertStopBits(StopBits stopBits)
        {
            switch (stopBits)
            {
                // These are the text codes for stop bits; OnePointFive maps to "3".
                case StopBits.None: return "0";
                case StopBits.Two: return "2";
                case StopBits.OnePointFive: return "3";
                case StopBits.One:
                default:
                    return "1";
            }
        }

        /// <summary>
        /// Convert to ConnectionParameters.
        /// </summary>
        public override ConnectionParameters ToConnectionParameters()
        {
            return new SerialConnectionParameters("ConnectionParameters", "ConnectionParameters",
                    "ConnectionParameters", PortName, BaudRate, DataBits, Parity, (int)StopBits, Handshake, Encoding);
        }

    }
}
