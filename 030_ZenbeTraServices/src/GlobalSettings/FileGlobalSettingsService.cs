/*
 * Stores each settings key as its own file under a per-user root:
 * Library/Preferences/Callazo/ZenbeTra in the user profile on macOS, and the local application
 * data folder elsewhere. The key is used as a relative path, so slashes in it become subfolders.
 * Values are raw byte arrays passed from the base class. The constructor makes sure the root
 * exists and SetValue creates any missing subfolders. A missing file or an IO failure surfaces as
 * StorageKeyNotFoundException.
 */
using System.Text.Json;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.Storage.Exceptions;
using System.Runtime.InteropServices;

namespace ZenbeTra.Services.GlobalSettings
{
    public class FileGlobalSettingsService : BaseGlobalSettingsService
    {
        /// <summary>
        /// A relative segment appended to the platform folder in the constructor.
        /// </summary>
        private static string FILE_PATH = Path.Combine("Callazo", "ZenbeTra");

        private readonly string _filePath;

        public FileGlobalSettingsService(ICryptographyService cryptographyService) : base(cryptographyService)
        {
            string platformPath = GetPlaformFolder();
            _filePath = Path.Combine(platformPath, FILE_PATH);

            CreateDirectory();
        }

        protected override byte[] GetValue(string key)
        {
            key.Split('/');
            string file = GetFolder(key);

            // An absent file is logged at Trace level, since a missing key is an expected case for
            // callers.
            if (!File.Exists(file))
            {
                Logging.Log.Trace("File does not exist: {0}", file);
                throw new StorageKeyNotFoundException(key);
            }

            try
            {
                using (FileStream sourceStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        sourceStream.CopyTo(memStream);
                        // The whole file is buffered and returned as one array.
                        return memStream.ToArray();
                    }
                }
            }
            catch (IOException e)
            {
                Logging.Log.Error(e, "Error getting value: {0}", e.Message);
                // IO errors are wrapped as key-not-found with the original exception attached.
                throw new StorageKeyNotFoundException(key, e);
            }
        }

        protected override void SetValue(string key, byte[] value)
        {
            string file = GetFolder(key, true);

            try
            {
                // FileMode.Create truncates an existing file, so a shorter value leaves no old
                // bytes behind.
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(value);
                }
            }
            catch (IOException e)
            {
                Logging.Log.Error(e, "Error setting value: {0}", e.Message);
                throw new StorageKeyNotFoundException(key, e);
            }
        }

        

        protected override void RemoveValue(string key)
        {
            string file = GetFolder(key);
            // Removing a key that has no file does nothing.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        private string GetPlaformFolder()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences");
            }

            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        private string GetFolder(string key, bool create = false)
        {
            string file = _filePath;

            file = Path.Combine(file, key);

            if (create)
            {
                var parts = key.Split('/');
                // Example: root "/r", key "user/token" gives file "/r/user/token", and cutting at
                // the last "token" leaves dir "/r/user/". A key without a slash yields the root
                // itself.
                var dir = file.Remove(file.LastIndexOf(parts[parts.Length - 1]));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            return file;
        }

        private void CreateDirectory()
        {
            Directory.CreateDirectory(_filePath);
        }

        protected override void ClearSettings()
        {
            // The root is deleted recursively and then recreated, so later reads and writes still
            // have a directory to work in.
            Directory.Delete(_filePath, true);
            CreateDirectory();
        }
    }
}
