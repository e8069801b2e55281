/*
 * Read-only settings that supply the API base address and the proxy settings.
 */
namespace TxCollector.Desktop.Abstractions.Interfaces.Settings
{
    public interface ITxCollectorDesktopSettings
    {
        string ApiBaseAddress { get; }
        IProxySettings ProxySettings { get; }
    }
}
