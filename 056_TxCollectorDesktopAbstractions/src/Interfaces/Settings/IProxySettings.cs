/*
 * Proxy address with login and password, reached through
 * ITxCollectorDesktopSettings.ProxySettings.
 */
namespace TxCollector.Desktop.Abstractions.Interfaces.Settings
{
	public interface IProxySettings
	{
		string Address { get; }
		string Login { get; }
		string Password { get; }
	}
}
