namespace ZenbeTra.Services.Tunneling
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Threading;
	using ZenbeTra.Models;
	using ZenbeTra.Models.Enums;
	using ZenbeTra.Services.Tunneling.Exceptions;
	using VVEye.Libt2u;

	/// <summary>
	/// Service to create tunnels.
	/// </summary>
  public class TunnelingService : ITunnelingService
  {
		#region Constants
    /// <summary>
    /// The address, port and key are passed only to t2u_init, which Initialize calls once until
    /// every port is removed.
    /// </summary>
    private const string CLOUD_SERVER_ADDR = "p2p.example";
		private const ushort CLOUD_SERVER_PORT = 1250;
		private const string CLOUD_SERVER_KEY = "YOUR_CLOUD_SERVER_KEY";
		private const string CLOUD_SERVER_PWD = "YOUR_CLOUD_SERVER_PASSWORD";
		private const string CLOUD_SERVER_IP = "127.0.0.1";
		#endregion

		#region Fields
		/// <summary>
		/// Set by Initialize and cleared once the last tracked port is removed and t2u_exit has
		/// run, so the next AddPort or GetLocalDevices starts the SDK again.
		/// </summary>
		private bool _initialized = false;
		#endregion

		#region Properties
		/// <summary>
		/// Keyed by local mapped port; its count decides when the SDK is shut down.
		/// </summary>
		private Dictionary<ushort, T2uNetStat> _ports = [];
		private Dictionary<string, T2uNetStat> _info = [];
		/// <summary>
		/// Holds one port per serial; a later AddPort for the same serial keeps the first port here
		/// while _info is replaced.
		/// </summary>
		private Dictionary<string, ushort> _portsForDevice = [];
		#endregion

		#region Methods
		/// <summary>
		/// Create a tunnel, mapping the cloud service port to a local network port. 
		/// </summary>
		/// <param name="device">The device with which the tunnel will be established.</param>
		/// <param name="localPort">The local port.</param>
		/// <returns></returns>
		public ushort AddPort(Device device, ushort localPort = 0)
    {
			Initialize();

			// A result outside 1..65535 cannot be a local port, so it is reported as error -10
			// before any polling.
			int mappedPort = Libt2uNative.t2u_add_port_v3(device.Serial, CLOUD_SERVER_PWD, CLOUD_SERVER_IP, device.ServicePort, localPort);
			if (mappedPort <= 0 || mappedPort > ushort.MaxValue)
				throw new FailedTunnelException(device, -10);

			T2uNetStat info = default;
			ushort port = Convert.ToUInt16(mappedPort);
			int status = 0;
			int counter = 0;
			// Polls every 100 ms for at most 100 tries, so a tunnel gets about 10 seconds to leave
			// status 0; 1 means connected.
			do
			{
				Thread.Sleep(100);
				status = Libt2uNative.t2u_port_status(port, ref info);
				counter++;
			}
			while (status == 0 && counter < 100);

			// On success the first stat seen for a port is kept in _ports, while _info always gets
			// the latest stat for the serial.
			if (status == 1)
			{
				if (!_ports.ContainsKey(port))
					_ports.Add(port, info);

				if (!_portsForDevice.ContainsKey(device.Serial))
					_portsForDevice.Add(device.Serial, port);

				if (_info.ContainsKey(device.Serial))
					_info.Remove(device.Serial);

				if (!_info.ContainsKey(device.Serial))
					_info.Add(device.Serial, info);
			}
			else
			{
				// Status 0 after the polling limit is reported as -11, so callers can tell a
				// timeout from an SDK error code.
				if (status == 0)
					status = -11;

				// The port is deleted before throwing so a failed tunnel leaves no mapping behind.
				Libt2uNative.t2u_del_port(port);
				throw new FailedTunnelException(device, status);
			}

			return port;
		}

		/// <summary>
		/// Remove device info based on its serial.
		/// </summary>
		/// <param name="serial">The device serial.</param>
		public void RemoveInfo(string serial)
		{
			if (_info.ContainsKey(serial))
				_info.Remove(serial);
		}

		/// <summary>
		/// Remove port with serials device for a specific serial.
		/// </summary>
		/// <param name="serial">The device serial.</param>
		public void RemovePortForSerial(string serial)
		{
			// The dictionary holds at most one entry per serial, so this yields zero or one port.
			var keyPorts = _portsForDevice
				.Where(c => c.Key == serial)
				.ToList();

			if (keyPorts.Count > 0)
			{
				foreach (var keyPort in keyPorts)
				{
					Libt2uNative.t2u_del_port(keyPort.Value);
					_ports.Remove(keyPort.Value);
				}

				if (_portsForDevice.ContainsKey(serial))
					_portsForDevice.Remove(serial);

				// Once no tracked port remains the SDK is shut down; _info is left untouched.
				if (_ports.Count == 0)
				{
					Libt2uNative.t2u_exit();
					_initialized = false;
				}
			}
		}
		
		/// <summary>
		/// Remove the port created by VVPSDK to create the tunnel.
		/// </summary>
		/// <param name="port">The port created.</param>
		public void RemovePort(ushort port)
		{
			// The port is deleted in the SDK even when it is not tracked here.
			Libt2uNative.t2u_del_port(port);

			if (_ports.ContainsKey(port))
				_ports.Remove(port);

			if (_ports.Count == 0)
			{
				Libt2uNative.t2u_exit();
				_initialized = false;
			}
		}

		/// <summary>
		/// Get the connection type for the tunnel. 
		/// </summary>
		/// <param name="port">Port as the identifier for gettings info status.</param>
		/// <returns>The connection type used.</returns>
		public Connection GetConnectionType(ushort port)
		{
			if (!_ports.ContainsKey(port))
				return Connection.NoPeer;

			// A nonzero proxy field counts as a relayed link; zero counts as a direct hole-punched
			// one.
			return _ports[port].proxy != 0 ? Connection.Relay : Connection.HolePunching;
		}

		/// <summary>
		/// Get the list of all NAT devices in the same NAT network.
		/// </summary>
		/// <returns>The list of T2U devices.</returns>
		public List<LocalTunnelDevice> GetLocalDevices()
		{
			Initialize();

			// The search result is read as an ANSI string from a 1024-byte buffer, then split into
			// one LocalTunnelDevice per non-blank line.
			var count = 1024;
			nint localDevicesPtr = Marshal.AllocHGlobal(count);
			Libt2uNative.t2u_search(localDevicesPtr, count);
			string localDevices = Marshal.PtrToStringAnsi(localDevicesPtr);
			Marshal.FreeHGlobal(localDevicesPtr);

			if (string.IsNullOrWhiteSpace(localDevices))
				return new List<LocalTunnelDevice>();

			return localDevices
				.Split("\n")
				.Where(c => !string.IsNullOrWhiteSpace(c))
				.Select(v => new LocalTunnelDevice(v))
				.ToList();
		}

		/// <summary>
		/// Get the local IP for a corresponding port.
		/// </summary>
		/// <param name="port">The local port.</param>
		/// <returns>The IP.</returns>
		public string GetIPForPort(ushort port)
		{
			if (_ports.ContainsKey(port))
			{
				// Falls back to the IPv6 address when the IPv4 field is blank.
				return !string.IsNullOrWhiteSpace(_ports[port].ip)
					? _ports[port].ip
					: _ports[port].ip6;
			}

			return string.Empty;
		}

		/// <summary>
		///  Get the local IP for a corresponding device serial.
		/// </summary>
		/// <param name="serial">The device serial.</param>
		/// <returns>The IP.</returns>
		public string GetIPForSerial(string serial)
		{
			if (_info.ContainsKey(serial))
			{
				return !string.IsNullOrWhiteSpace(_info[serial].ip)
					? _info[serial].ip
					: _info[serial].ip6;
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Get the port for a corresponding serial.
		/// </summary>
		/// <param name="serial">The device serial.</param>
		/// <returns>The port.</returns>
		public ushort GetPortForSerial(string serial)
		{
			// Returns 0 for an unknown serial; the port comes from the stored stat, not from
			// _portsForDevice.
			if (!_info.ContainsKey(serial))
				return 0;

			return (ushort)_info[serial].port;
		}

		/// <summary>
		/// Initializing the SDK service.
		/// </summary>
		private void Initialize()
		{
			if (_initialized)
				return;

			Libt2uNative.t2u_init(CLOUD_SERVER_ADDR, CLOUD_SERVER_PORT, CLOUD_SERVER_KEY);
			_initialized = true;
		}
		#endregion
	}
}
