/*
 * Runtime description of a TCP connection with a settable IP address and port. It converts back to
 * configuration form either as a pipe-separated "Key:=Value" string or as a
 * TcpConnectionParameters object, both named "ConnectionParameters".
 */
using System;
using System.Net;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class TcpConnectionDescriptor : ConnectionDescriptor
	{
		#region Private Fields

		IPAddress _ipAddress = null;
		ushort _port;

		#endregion Private Fields

		#region ConnectionDescriptor Members

		public override ConnectionType ConnectionType
		{
			get
			{
				return ConnectionType.Tcp;
			}
		}

		#endregion ConnectionDescriptor Members

		#region Public Properties

		public IPAddress IPAddress
		{
			get { return _ipAddress; }
			set { _ipAddress = value; }
		}

		public ushort Port
		{
			get { return _port; }
			set { _port = value; }
		}

		#endregion Public Properties

		public override string BuildConnectionParametersString()
		{
			return
				string.Format(@"Name:=ConnectionParameters|ClassName:={0}|IPAddress:={1}|Port:={2}",
							  @"TcpConnection",
							  IPAddress,
							  Port
				);
		}

		public override ConnectionParameters ToConnectionParameters()
		{
			return new TcpConnectionParameters(
				@"ConnectionParameters",
				@"ConnectionParameters",
				@"ConnectionParameters",
				IPAddress,
				Port
				);
		}
	}
}
