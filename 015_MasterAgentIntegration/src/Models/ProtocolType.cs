/*
 * Chooses the URL scheme PingData uses for a master endpoint.
 */
namespace MasterAgentIntegration.Models
{
    public enum ProtocolType
    {
        Https,
        Http
    }
}
