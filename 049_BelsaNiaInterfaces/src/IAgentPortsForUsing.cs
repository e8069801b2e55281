/*
 * Exposes the HTTPS, HTTP and WSS ports in use, plus a check against defaults.
 */
namespace BelsaNia.Interfaces
{
    public interface IAgentPortsForUsing
    {
        int ActualHttpsPort { get; }
        int ActualHttpPort { get; }
        int ActualWssPort { get; }

        bool IsAllPortsDefault();
    }
}
