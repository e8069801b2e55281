using System.IO;
using Helpers.Interfaces.Business;

namespace Helpers.Business
{
    /// <summary>
    /// <see cref="IApplicationLocker"/> on a lock file: while one instance holds the file open
    /// with no sharing, no other process can take it. The file itself stays.
    /// </summary>
    public class ApplicationLocker : IApplicationLocker
    {
        private readonly string _lockFilePath;
        private FileStream _lockFile;

        public ApplicationLocker(string lockFilePath)
        {
            _lockFilePath = lockFilePath;
        }

        /// <summary>
        /// True when this instance holds the lock, including when it held it already.
        /// </summary>
        public bool Lock()
        {
            if (_lockFile != null)
            {
                return true;
            }
            try
            {
                _lockFile = new FileStream(_lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void UnLock()
        {
            _lockFile?.Dispose();
            _lockFile = null;
        }

        public void Dispose()
        {
            UnLock();
        }
    }
}
