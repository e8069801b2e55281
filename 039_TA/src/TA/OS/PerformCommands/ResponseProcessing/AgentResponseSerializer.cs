/*
 * Wraps any agent response object in an AgentCommandObject so that callers receive an
 * ICommandObject; no serialization happens here.
 */
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Models;
using TA.OS.PerformCommands.Models;

namespace TA.OS.PerformCommands.ResponseProcessing;

public class AgentResponseSerializer : IAgentResponseSerializer
{
    public ICommandObject SerializeResponse(object response)
    {
        return new AgentCommandObject(response);
    }
}
