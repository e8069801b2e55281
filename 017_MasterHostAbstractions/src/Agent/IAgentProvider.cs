/*
 * Contract for a disposable registry of agent endpoints keyed by session id, with an async
 * availability check.
 */
using System;
using System.Threading.Tasks;

namespace MasterHost.Abstractions.Agent
{
	public interface IAgentProvider : IDisposable
	{
		void RegisterOrUpdate(AgentEndpoint agentEndpoint);
		
		void Remove(int sessionId);

		AgentEndpoint GetAgentEndpoint(int sessionId);

		AgentEndpoint[] GetAllConnections();

		Task<bool> IsAgentAvailableAsync(AgentEndpoint agentInfo);
	}
}
