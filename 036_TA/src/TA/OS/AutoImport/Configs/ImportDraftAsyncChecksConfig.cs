/*
 * Exposes retry-delay settings from a configuration section. Each property re-reads its key on
 * every access and falls back to a default when the key is absent.
 */
using System;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using Microsoft.Extensions.Configuration;

namespace TA.OS.AutoImport.Configs
{
    /// <summary>
    /// MaxDelay is the last term of an arithmetic series of delays. With the defaults (Count 10,
    /// FirstDelay 2 s, step 2 s) it is 9 × 2 s + 2 s = 20 s.
    /// </summary>
    public class ImportDraftAsyncChecksConfig : IImportDraftAsyncChecksConfig
    {
        private readonly IConfigurationSection _config;

        public ImportDraftAsyncChecksConfig(IConfigurationSection config)
        {
            _config = config;
        }
        
        /// <inheritdoc />
        public int Count => _config.GetValue<int>("Count", 10);

        /// <inheritdoc />
        public TimeSpan FirstDelay
            => _config.GetValue<TimeSpan>("FirstDelay", TimeSpan.FromSeconds(2));

        /// <inheritdoc />
        public TimeSpan CommonDifferenceOfDelays
            => _config.GetValue<TimeSpan>("CommonDifferenceOfDelays", TimeSpan.FromSeconds(2));

        /// <inheritdoc />
        public TimeSpan MaxDelay => (Count - 1) * CommonDifferenceOfDelays + FirstDelay;
    }
}
