/*
 * Reads processor settings from the Processor configuration section and uses a built-in default
 * for any key that is absent.
 */
using Microsoft.Extensions.Configuration;
using Processor.Interfaces;
using System;

namespace Processor
{
    public class Config : IConfig
    {
        private readonly IConfiguration _configuration;
        private const string NameOfBlock = "Processor";

        public Config(IConfiguration configuration)
        {
            _configuration = configuration.GetSection(NameOfBlock);
        }

        public string DcServiceName => _configuration.GetValue("DcServiceName", "RefNetService");
        /// <summary>
        /// The value is parsed as a TimeSpan, so "15.00:00:00" gives fifteen days; an absent key
        /// gives thirty.
        /// </summary>
        public TimeSpan CpLicenseExpirationThreshold => _configuration.GetValue("CpLicenseExpirationThreshold", TimeSpan.FromDays(30));
    }
}
