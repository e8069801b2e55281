/*
 * Plain settable holder for a proxy address and its login credentials.
 */
using TxCollector.Desktop.Abstractions.Interfaces.Settings;

namespace TA.Services.TxCollect.Models;

public class ProxySettings : IProxySettings
{
	public string Address { get; set; }

	public string Login { get; set; }

	public string Password { get; set; }
}
