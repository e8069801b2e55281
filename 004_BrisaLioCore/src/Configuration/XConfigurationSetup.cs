using System;

namespace BrisaLio.Core.Configuration
{
    /// <summary>What XConfiguration.LoadConfiguration needs to load one named configuration set.</summary>
    public class XConfigurationSetup
    {
        public XConfigurationSetup(string configurationName, Type configurationStorageType, XConfigurationStorageSettings storageSettings,
            bool encryptValues)
        {
            XArgumentChecker.ThrowIfNullOrWhitespace(configurationName, "configurationName");
            ConfigurationName = configurationName;
            ConfigurationStorageType = configurationStorageType;
            StorageSettings = storageSettings;
            EncryptionProviderType = encryptValues ? typeof(XSimpleConfigurationEncryptionProvider) : typeof(XDefaultConfigurationEncryptionProvider);
        }

        public string ConfigurationName { get; }
        public Type ConfigurationStorageType { get; }
        public XConfigurationStorageSettings StorageSettings { get; }
        public Type EncryptionProviderType { get; }
    }

    /// <summary>Base of the settings an IXConfigurationStorage reads (e.g. XXmlConfigurationFileSettings).</summary>
    public abstract class XConfigurationStorageSettings
    {
    }

    /// <summary>The one lock that guards every loaded configuration set; a thread may enter it again.</summary>
    public static class XConfigurationReaderWriterLock
    {
        private static readonly System.Threading.ReaderWriterLockSlim _lock =
            new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

        public static void EnterReadLock() { _lock.EnterReadLock(); }
        public static void ExitReadLock() { _lock.ExitReadLock(); }
        public static void EnterWriteLock() { _lock.EnterWriteLock(); }
        public static void ExitWriteLock() { _lock.ExitWriteLock(); }
    }
}
