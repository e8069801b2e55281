/*
 * Checks port availability for a single port or for a set of ports.
 */
namespace MasterHost.Abstractions.Services
{
	public interface ITcpMonitorAdapter
	{
		bool IsPortAvailable(int port);
		bool IsPortsAvailable(params int[] ports);
	}
}
