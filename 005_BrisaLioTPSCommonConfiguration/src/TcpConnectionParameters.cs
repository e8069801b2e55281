/*
 * Configuration form of a TCP printer connection, holding an IP address and a port. The internal
 * constructor, which TcpConnectionDescriptor.ToConnectionParameters calls, sets both values. The
 * parameterless one leaves the address null and the port 0. ToConnectionDescriptor builds the
 * matching TcpConnectionDescriptor, so the two types convert into each other.
 */
using System;
using System.Net;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class TcpConnectionParameters : ConnectionParameters
	{
		#region Fields
		IPAddress	_ipAddress;
		ushort		_port;

		#endregion Fields

		#region Public Methods

		internal TcpConnectionParameters(
			string		name,
			string		friendlyName,
			string		description,
			IPAddress	ipAddress,
			ushort		port
			)
			: base(name, friendlyName, description)
		{
			_ipAddress = ipAddress;
			_port = port;
		}

		public TcpConnectionParameters() : base() { }

		#endregion

		#region ConnectionDescriptor Members

		public override ConnectionType ConnectionType
		{
			get
			{
				return ConnectionType.Tcp;
			}
		}

		#endregion

		#region Configuration Properties

		/// <summary>
		/// Gets the printer IP address
		/// </summary>
		[XConfigurationProperty("", true, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead,
			ValidationRegexString=@"^(?:(?:25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){3}(?:25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$",
			PrivateFieldName="_ipAddress"
			)]
		public IPAddress IPAddress
		{
			get { return _ipAddress; }
		}

		/// <summary>
		/// Gets the printer port (default setting on most GLink printers is 9100)
		/// </summary>
		[XConfigurationProperty("", true, ValidDirectives = XConfigurationDirectives.PassToAllChildren | XConfigurationDirectives.IsParentRead)] 
		public ushort Port
		{
			get { return _port; }
		}

		#endregion Configuration Properties
		public override ConnectionDescriptor ToConnectionDescriptor()
		{
			return new TcpConnectionDescriptor()
			{
				IPAddress = IPAddress,
				Port = Port
			};
		}
	}
}
