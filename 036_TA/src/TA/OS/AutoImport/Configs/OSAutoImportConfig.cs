/*
 * Reads auto-import settings from the OSAutoImportConfig section, falling back to a default for
 * any missing key. Scalar values are looked up in the section on every access. The three nested
 * configs are built once in the constructor from their subsections.
 */
using System;
using Microsoft.Extensions.Configuration;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;

namespace TA.OS.AutoImport.Configs;

public class OSAutoImportConfig : IOSAutoImportConfig
{
    private readonly IConfigurationSection _configSection;

    public OSAutoImportConfig(IConfiguration config)
    {
        _configSection = config.GetSection("OSAutoImportConfig");
        ImportFilesManager =
            new ImportFilesManagerConfig(_configSection.GetSection("ImportFilesManager"));

        RetryOldOperation = new RetryOldOperationConfig(_configSection.GetSection("RetryOldOperation"));

        LockFileCheck = new LockFileCheckConfig(_configSection.GetSection("LockFileCheck"));
    }

    public bool IsEnabled => _configSection.GetValue("IsEnabled", true);
    /// <summary>
    /// The default of 262_144_000 bytes is 250 × 1024 × 1024, that is 250 MiB.
    /// </summary>
    public long MaxFileSizeInBytes => _configSection.GetValue("MaxFileSizeInBytes", 262_144_000);
    public long MaxIndivisibleFileSize => _configSection.GetValue("MaxIndivisibleFileSize", 2_000_000);
    public long ChunkSize => _configSection.GetValue("ChunkSize", 1_000_000);

    /// <summary>
    /// False by default; ImportDraftInternal sends this value in the import query as True or False.
    /// </summary>
    public bool KeepOriginalFileName => _configSection.GetValue("KeepOriginalFileName", false);

    public ILockFileCheckConfig LockFileCheck { get; }

    public TimeSpan SleepingTime => _configSection.GetValue("SleepingTime", TimeSpan.FromMinutes(3));

    public IImportFilesManagerConfig ImportFilesManager { get; }
    public IRetryOldOperationConfig RetryOldOperation { get; }
}
