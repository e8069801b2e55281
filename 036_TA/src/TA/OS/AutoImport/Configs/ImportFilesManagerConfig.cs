/*
 * Supplies the interval between saves from the SaveTimeInterval key of a configuration section,
 * defaulting to one minute when the key is missing.
 */
using System;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using Microsoft.Extensions.Configuration;

namespace TA.OS.AutoImport.Configs
{
    /// <inheritdoc cref="IImportFilesManagerConfig" />
    public class ImportFilesManagerConfig : IImportFilesManagerConfig
    {
        /// <summary>
        /// The section is kept rather than a copied value, so the interval is looked up again on
        /// each property read.
        /// </summary>
        private readonly IConfigurationSection _configurationSection;
        public ImportFilesManagerConfig(IConfigurationSection configurationSection)
        {
            _configurationSection = configurationSection;
        }
        
        /// <inheritdoc />
        public TimeSpan SaveTimeInterval
            => _configurationSection.GetValue<TimeSpan>("SaveTimeInterval", TimeSpan.FromMinutes(1));
    }
}
