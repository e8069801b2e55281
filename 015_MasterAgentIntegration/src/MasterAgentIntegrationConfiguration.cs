/*
 * Reads the MaxConnectionAttempts limit from the MasterAgentIntegrationConfiguration section,
 * using 10 when the key is absent.
 */
using Microsoft.Extensions.Configuration;
using MasterAgentIntegration.Interface;

namespace MasterAgentIntegration
{
    public class MasterAgentIntegrationConfiguration : IMasterAgentIntegrationConfiguration
    {
        public MasterAgentIntegrationConfiguration(IConfiguration config)
        {
            var section = config.GetSection("MasterAgentIntegrationConfiguration");
            MaxConnectionAttempts = section.GetValue("MaxConnectionAttempts", 10);
        }

        /// <summary>
        /// Number of consecutive unavailability checks after which the agent shows an error window
        /// and exits.
        /// </summary>
        public int MaxConnectionAttempts { get; }
    }
}
