/*
 * Reads the PerformCommandsConfig section once, at construction, into read-only flags, so later
 * changes to the configuration are not picked up. Missing keys fall back to defaults: crypto
 * errors are rethrown, server errors are not, and all API bodies are logged.
 */
using Microsoft.Extensions.Configuration;
using TA.OS.PerformCommands.Abstractions.Config;

namespace TA.OS.PerformCommands.Config
{
    public class PerformCommandsConfig : IPerformCommandsConfig
    {
        public PerformCommandsConfig(IConfiguration configuration)
        {
            var configSection = configuration.GetSection("PerformCommandsConfig");

            ReThrowCryptoError = configSection.GetValue<bool>("ReThrowCryptoError", true);
            ReTrowServerError = configSection.GetValue<bool>("ReTrowServerError", false);
            
            LogAllApiBody = configSection.GetValue<bool>("LogAllApiBody", true);
            // Read as an int and widened into the long property; the default 10485760 equals 10 ×
            // 1024 × 1024.
            MaxInMemoryContentLength = configSection.GetValue<int>("MaxInMemoryContentLength", 10485760);
        }
        public bool ReTrowServerError { get; }
        public bool ReThrowCryptoError { get; }
        public bool LogAllApiBody { get; }
        public long MaxInMemoryContentLength { get; }
    }
}
