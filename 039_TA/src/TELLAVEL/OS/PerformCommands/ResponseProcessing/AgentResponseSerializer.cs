using TELLAVEL.OS.PerformCommands.Abstractions;
using TELLAVEL.OS.PerformCommands.Abstractions.Interfaces.Models;
using TELLAVEL.OS.PerformCommands.Models;

namespace TELLAVEL.OS.PerformCommands.ResponseProcessing;

/// <summary>
/// Wraps any agent response object as a command object without changing it.
/// </summary>
public class AgentResponseSerializer : IAgentResponseSerializer
{
    public ICommandObject SerializeResponse(object response)
    {
        return new AgentCommandObject(response);
    }
}
