/*
 * Registers the master-agent operation and its configuration as singletons, so one instance of
 * each is shared for the container's lifetime.
 */
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.DependencyInjection;

namespace MasterAgentIntegration.Di;

public static class MasterAgentIntegrationInfrastructure
{
    public static IServiceCollection AddMasterAgentIntegration(this IServiceCollection serviceCollection)
    {
        return serviceCollection
            .AddSingleton<IMasterAgentOperation, MasterAgentOperation>()
            .AddSingleton<IMasterAgentIntegrationConfiguration, MasterAgentIntegrationConfiguration>();
    }
}
