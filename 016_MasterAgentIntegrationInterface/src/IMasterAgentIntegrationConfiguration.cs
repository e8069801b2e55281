/*
 * Exposes a read-only cap on connection attempts for implementations to supply.
 */
namespace MasterAgentIntegration.Interface
{
    public interface IMasterAgentIntegrationConfiguration
    {
        int MaxConnectionAttempts { get; }
    }
}
