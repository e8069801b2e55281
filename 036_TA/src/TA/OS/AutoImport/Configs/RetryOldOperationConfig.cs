/*
 * Reads the retry settings from the subsection passed in by OSAutoImportConfig, looking each value
 * up on every access.
 */
using System;
using Microsoft.Extensions.Configuration;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;

namespace TA.OS.AutoImport.Configs;

public class RetryOldOperationConfig : IRetryOldOperationConfig
{
    private readonly IConfigurationSection _configurationSection;

    public RetryOldOperationConfig(IConfigurationSection configurationSection)
    {
        _configurationSection = configurationSection;
    }

    /// <summary>
    /// Three minutes by default; CheckOldFiles waits this long before each pass over old files.
    /// </summary>
    public TimeSpan RetryCheckDelay => _configurationSection.GetValue("RetryCheckDelay", TimeSpan.FromMinutes(3));

    /// <summary>
    /// Five by default when the key is missing from the subsection.
    /// </summary>
    public int RetryOneFileCount => _configurationSection.GetValue("RetryOneFileCount", 5);
}
