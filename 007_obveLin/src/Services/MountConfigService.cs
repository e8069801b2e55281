using CommunityToolkit.Mvvm.ComponentModel;
using obveLin.Models;
using obveLin.Util;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using Microsoft.Extensions.Logging;
using System.Runtime.ExceptionServices;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Threading;


namespace obveLin.Services;
// Partial class for configuration management
public partial class MountConfigService : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    // Serializes writes of the configuration file within this process,
    // since they share the same .tmp path.
    private static readonly object _saveLock = new();

    [ObservableProperty]
    private MountsConfiguration mountsConfig;
    private readonly string configFilePath;

    /// <summary>
    /// Initializes a new instance of the MountConfigService class.
    /// </summary>
    /// <param name="configFilePath">Path to the configuration file.</param>
    public MountConfigService(string configFilePath)
    {
        this.configFilePath = configFilePath;
        MountsConfig = new MountsConfiguration();
        // MountsConfig is set first so that ReloadConfiguration has an error collection to carry
        // over.
        ReloadConfiguration();
    }

    /// <summary>
    /// Reloads the configuration from the file and applies log settings.
    /// </summary>
    public void ReloadConfiguration()
    {
        var previousConfig = MountsConfig;
        var newConfig = LoadMountsConfiguration();
        
        // Carry errors over into the existing error collection
        if (newConfig.DataErrors.Count > 0)
        {
            foreach (var err in newConfig.DataErrors)
            {
                previousConfig.DataErrors.Add(err);
            }
        }
        
        newConfig.DataErrors = previousConfig.DataErrors;
        
        MountsConfig = newConfig;
        // Log rotation settings follow each reload.
        Logger.SetLogSize(MountsConfig.LogFileSize, MountsConfig.LogFileCount);
    }

    /// <summary>
    /// Loads configuration from file with backward compatibility support.
    /// </summary>
    /// <param name="filePath">Path to the configuration file.</param>
    /// <param name="configUpgraded">Output parameter indicating if config was upgraded.</param>
    /// <returns>Loaded configuration.</returns>
    public static MountsConfiguration BackwardsCompatLoadMountConfigFile(string filePath, ref bool configUpgraded)
    {
        return BackwardsCompatLoadMountConfigFile<MountsConfiguration>(filePath, ref configUpgraded);
    }
    
    /// <summary>
    /// Reads the file as the config type of its "version" (the latest when it has none) and
    /// upgrades it one version at a time up to T.
    /// </summary>
    public static T BackwardsCompatLoadMountConfigFile<T>(string filePath, ref bool configUpgraded) where T : IVersionedConfig
    {
        string json = File.ReadAllText(filePath);
        int version;
        try
        {
            using var document = System.Text.Json.JsonDocument.Parse(json);
            version = document.RootElement.TryGetProperty("version", out var versionElement) ? versionElement.GetInt32() : T.GetVersion();
        }
        catch (Exception e) when (e is System.Text.Json.JsonException or InvalidOperationException or FormatException)
        {
            throw new InvalidDataException(e.Message, e);
        }
        return (T)LoadConfigVersion(typeof(T), json, version, ref configUpgraded);
    }

    private static object LoadConfigVersion(Type configType, string json, int version, ref bool configUpgraded)
    {
        int typeVersion = (int)configType.GetMethod(nameof(IVersionedConfig.GetVersion))!.Invoke(null, null)!;
        if (version == typeVersion)
        {
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize(json, configType) ?? throw new InvalidDataException("Configuration file is empty.");
            }
            catch (System.Text.Json.JsonException e)
            {
                throw new InvalidDataException(e.Message, e);
            }
        }
        if (version < 1 || version > typeVersion)
        {
            throw new InvalidVersionException(version);
        }
        Type upgradable = configType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IUpgradableConfig<>))
            ?? throw new InvalidUpgradePathException(version);
        Type previousType = upgradable.GetGenericArguments()[0];
        int previousVersion = (int)previousType.GetMethod(nameof(IVersionedConfig.GetVersion))!.Invoke(null, null)!;
        if (previousVersion != typeVersion - 1)
        {
            throw new ConfigUpgradeNotSequentialException(previousVersion, typeVersion);
        }
        object previousConfig = LoadConfigVersion(previousType, json, version, ref configUpgraded);
        object config = Activator.CreateInstance(configType)!;
        upgradable.GetMethod("UpgradeFromPreviousVersion")!.Invoke(config, [previousConfig]);
        configUpgraded = true;
        return config;
    }

    private void handleBackupAndError(ref MountsConfiguration config, Exception e, string message, out string? backupFile)
    {
        backupFile = null;
        try
        {
            backupFile = moveConfigToBackup();
            config.DataErrors.Add(ExceptionDispatchInfo.Capture(new Exception($"{message}\n\nMade a backup at {backupFile} and removed it.\n\nError:\n\n{e.Message}")));
        }
        catch (Exception)
        {
            config.DataErrors.Add(ExceptionDispatchInfo.Capture(new Exception($"Failed to back up configuration file after encountering an error.\n\nError:\n\n{e.Message}")));
        }
    }

    /// <summary>
    /// Loads the mounts configuration, applying any necessary upgrades.
    /// </summary>
    /// <returns>The loaded mounts configuration.</returns>
    public MountsConfiguration LoadMountsConfiguration()
    {
        bool configUpgraded = false;
        // Fallback used when loading fails, already at the latest version so it is never upgraded.
        MountsConfiguration config = new MountsConfiguration{ Version = MountsConfiguration.LatestVersion };
        string? backupFile = null;
       
        try
        {
            MountsConfiguration loadedConfig = BackwardsCompatLoadMountConfigFile(configFilePath, ref configUpgraded);

            // A version below the latest means the upgrade did not complete.
            if (loadedConfig.Version < MountsConfiguration.LatestVersion)
                throw new ConfigUpgradeFailedException(loadedConfig.Version, MountsConfiguration.LatestVersion);

            config = loadedConfig;
        }
        catch (FileNotFoundException)
        {
            Util.Logger.Log($"No config file found at {configFilePath}", LogLevel.Trace);
            // Return default config. No backup, no DataErrors entry.
        }
        catch (InvalidDataException e)
        {
            handleBackupAndError(ref config, e, "Configuration file is corrupted.", out backupFile);
        }
        catch (InvalidVersionException e)
        {
            handleBackupAndError(ref config, e, "Configuration file has an invalid version.", out backupFile);
        }
        catch (InvalidUpgradePathException e)
        {
            handleBackupAndError(ref config, e, "Configuration upgrade incomplete.", out backupFile);
        }
        catch (ConfigUpgradeFailedException e)
        {
            handleBackupAndError(ref config, e, "Configuration upgrade incomplete.", out backupFile);
        }
        catch (ConfigUpgradeNotSequentialException e)
        {
            handleBackupAndError(ref config, e, "Configuration upgrade incomplete.", out backupFile);
        }
        catch (Exception e)
        {
            handleBackupAndError(ref config, e, "Configuration file has an issue.", out backupFile);
        }
        
        // Ensure default value is set if missing
        if (string.IsNullOrEmpty(config.CacheOptions.DiskCacheLocation))
        {
            config.CacheOptions.DiskCacheLocation = Locations.DefaultDiskCacheLocation;
        }

        // Writes only after an upgrade or a backup; in the backup case this recreates the
        // moved-away file with defaults.
        if (configUpgraded || backupFile != null)
        {
            // serialize immediately to convert JSON from older formats
            SaveConfiguration(config);
        }
        return config;
    }

    /// <summary>
    /// Saves the configuration to file.
    /// </summary>
    /// <param name="config">Configuration to save.</param>
    public void SaveConfiguration(MountsConfiguration? config = null)
    {
        var options = new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.General) { WriteIndented = true, IgnoreReadOnlyProperties = true };
        if (config == null)
        {
            config = MountsConfig;
        }
        byte[] byteJSON = System.Text.Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(config, options));

        string tempFile = configFilePath + ".tmp";
        lock (_saveLock)
        {
            // Retries transient IO and access errors up to 12 times, 30 ms apart, or about 330 ms
            // at most; the last failure is thrown to the caller.
            const int maxRetries = 12;
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    File.WriteAllBytes(tempFile, byteJSON);
                    // Writing to a temporary file and then moving it over the target means readers
                    // never see a half-written config.
                    File.Move(tempFile, configFilePath, true);
                    return;
                }
                catch (Exception ex) when ((ex is IOException || ex is UnauthorizedAccessException)
                    && attempt < maxRetries)
                {
                    Thread.Sleep(30);
                }
            }
        }
    }

    /// <summary>
    /// Moves configuration file to backup with timestamp.
    /// </summary>
    /// <returns>Path to backup file.</returns>
    private string moveConfigToBackup()
    {
        var originalFile = configFilePath!;
        // A millisecond Unix timestamp suffix keeps successive backups from colliding, for example
        // config.1700000000000.bak.
        var backupFile = $"{originalFile}.{((DateTimeOffset)DateTime.UtcNow).ToUnixTimeMilliseconds()}.bak";
        File.Move(originalFile, backupFile);
        return backupFile;
    }
}
