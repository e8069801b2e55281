/*
 * Renders arrays of agent endpoints or general endpoints into HTML strings.
 */
using MasterHost.Abstractions.Agent;
using MasterHost.Abstractions.Endpoint;

namespace MasterHost.Abstractions.Services
{
	public interface IHtmlFormatter
	{
		string Format(AgentEndpoint[] agentEndpoints);
		
		string Format(EndpointInfo[] endpointInfos);
	}
}
