/*
 * Exposes the current version as a string and an integer protocol version.
 */
namespace BelsaNia.Interfaces.SystemInfo
{
    public interface IAgentVersionInfo
    {
        string CurrentVersion { get; }
        int ProtocolVersion { get; }
    }
}
