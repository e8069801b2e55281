/*
 * Keeps the same byte-array key/value settings in the Windows registry under
 * HKCU\SOFTWARE\Callazo\ZenbeTra. GetPath splits each key into a subkey path and a value name, and
 * values are stored as binary. Every access opens the subkey with CreateSubKey, so even a read or
 * remove creates missing subkeys.
 */
using Microsoft.Win32;
using ZenbeTra.Core.Extension;
using ZenbeTra.Logging;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.Storage.Exceptions;

namespace ZenbeTra.Services.GlobalSettings
{
    public class RegistryGlobalSettingsService : BaseGlobalSettingsService
    {
        private const string REGISTRY_KEY = @"SOFTWARE\Callazo\ZenbeTra";

        public RegistryGlobalSettingsService(ICryptographyService cryptographyService) : base(cryptographyService)
        {

        }

        protected override byte[] GetValue(string key)
        {
            byte[]? value = null;

            (var folder, var path) = GetPath(key);

            using (var keyPath = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY + @"\" + folder))
            {
                // The cast gives null both for an absent value and for a non-binary one, and
                // either case becomes key-not-found.
                value = keyPath.GetValue(path, RegistryValueKind.Binary) as byte[];

            }

            if (value is null)
            {
                throw new StorageKeyNotFoundException(key);
            }

            return value;
        }

        protected override void SetValue(string key, byte[] value)
        {

            (var folder, var path) = GetPath(key);

            using (var keyPath = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY + @"\" + folder))
            {
                keyPath.SetValue(path, value, RegistryValueKind.Binary);
            }
        }


        protected override void RemoveValue(string key)
        {
            try
            {
                (var folder, var path) = GetPath(key);

                using (var keyPath = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY + @"\" + folder))
                {
                    // DeleteValue throws ArgumentException for an absent value, and that is logged
                    // as a warning rather than rethrown.
                    keyPath.DeleteValue(path);
                }
            }
            catch (ArgumentException)
            {
                Log.Warning("Key did not exist: {0}", key);
            }
        }

        private (string folder, string value) GetPath(string fullpath)
        {
            // Forward slashes are normalised to backslashes, so "user/token" and "user\token"
            // address the same entry; the last segment, "token", becomes the value name.
            fullpath = fullpath.Replace('/', '\\');

            var splits = fullpath.Split('\\');
            var valueKey = splits.Last();

            return (string.Join('\\', splits.DropLast()), valueKey);
        }

        protected override void ClearSettings()
        {
            // Removes the whole tree; it is not recreated because CreateSubKey rebuilds it on the
            // next access.
            Registry.CurrentUser.DeleteSubKeyTree(REGISTRY_KEY);
        }
    }
}
