/*
 * Builds the client integration settings from the "OSIntegrationConfig" section of the application
 * configuration.
 */
using Microsoft.Extensions.Configuration;
using TA.OS.Abstractions.Interfaces.Configs;

namespace TA.OS.Configs
{
    /// <summary>
    /// OS client application integration config.
    /// </summary>
    public class OSIntegrationConfig : IOSIntegrationConfig
    {
        public OSIntegrationConfig(IConfiguration config)
        {
            var section = config.GetSection("OSIntegrationConfig");
            // Both readers get the same section and each reads its own named subsection beneath
            // it, so their keys must sit under "OSIntegrationConfig".
            EndPointInfo = new OSEndPointInfo(section);
            RetryApiOperation = new RetryOSApiOperation(section);
        }

        public IOSEndPointInfo EndPointInfo { get; }

        public IRetryOSApiOperation RetryApiOperation { get; }
    }
}
