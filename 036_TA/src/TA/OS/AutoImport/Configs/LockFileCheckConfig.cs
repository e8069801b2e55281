/*
 * Reads lock-file polling settings from a configuration section: the pause between checks (default
 * 750 ms) and the maximum number of checks (default 5).
 */
using System;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using Microsoft.Extensions.Configuration;

namespace TA.OS.AutoImport.Configs
{
    /// <inheritdoc cref="ILockFileCheckConfig"/>
    public class LockFileCheckConfig : ILockFileCheckConfig
    {
        /// <summary>
        /// Both properties resolve their values from this section when they are read, so each
        /// access performs a fresh lookup with its own default.
        /// </summary>
        private readonly IConfigurationSection _configurationSection;
        public LockFileCheckConfig(IConfigurationSection configurationSection)
        {
            _configurationSection = configurationSection;
            var timeBetweenCheck = configurationSection.GetValue<TimeSpan>("TimeBetweenCheck");
        }

        /// <inheritdoc />
        public TimeSpan TimeBetweenCheck
            => _configurationSection.GetValue<TimeSpan>("TimeBetweenCheck", TimeSpan.FromMilliseconds(750));

        /// <inheritdoc />
        public int MaxCountOfCheck => _configurationSection.GetValue<int>("MaxCountOfCheck", 5);
    }
}
