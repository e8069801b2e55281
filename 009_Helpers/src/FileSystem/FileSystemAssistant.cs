using System;
using System.IO;
using Helpers.Interfaces;
using Microsoft.Extensions.Logging;

namespace Helpers.FileSystem
{
    /// <summary>
    /// <see cref="IFileSystemAssistant"/>
    /// </summary>
    public class FileSystemAssistant : IFileSystemAssistant
    {
        private readonly ILogger<FileSystemAssistant> _logger;

        public FileSystemAssistant(ILogger<FileSystemAssistant> logger)
        {
            _logger = logger;
        }

        public bool TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Не удалось удалить директорию " + path);
                return false;
            }
        }

        public bool TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Не удалось удалить файл " + path);
                return false;
            }
        }

        /// <summary>
        /// Writes and deletes a probe file in the folder.
        /// </summary>
        public bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                string probe = Path.Combine(dirPath, Path.GetRandomFileName());
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                if (throwIfFails)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Creates and removes a probe sub-folder in the folder.
        /// </summary>
        public bool IsDirectoryCanCreateNew(string dirPath)
        {
            try
            {
                string probe = Path.Combine(dirPath, Path.GetRandomFileName());
                Directory.CreateDirectory(probe);
                Directory.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
