/*
 * Reads the integration API base address from the "OSEndPointInfo" subsection of the section it is
 * given, falling back to a built-in default address.
 */
using Microsoft.Extensions.Configuration;
using TA.OS.Abstractions.Interfaces.Configs;

namespace TA.OS.Configs
{
    /// <summary>
    /// OS service endpoints info configuration.
    /// </summary>
    public class OSEndPointInfo : IOSEndPointInfo
    {
        public OSEndPointInfo(IConfigurationSection configurationSection)
        {
            var config = configurationSection.GetSection("OSEndPointInfo");
            // When the key is missing, GetValue returns the supplied default.
            IntegrationApiAddress = config.GetValue("IntegrationApiAddress", "https://api-online.example/");
        }

        public string IntegrationApiAddress { get; private set; }
    }
}
