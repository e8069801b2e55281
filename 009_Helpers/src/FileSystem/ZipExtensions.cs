using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Helpers.FileSystem
{
    public static class ZipExtensions
    {
        /// <summary>
        /// Adds every file under dir to the archive, named by its path relative to dir behind
        /// entryPrefix. Sub-folders whose name is in excludeSubDirNames are skipped with all they
        /// hold.
        /// </summary>
        public static void CreateEntryFromDirectory(this ZipArchive archive, DirectoryInfo dir, string entryPrefix, string[] excludeSubDirNames = null)
        {
            foreach (FileInfo file in dir.EnumerateFiles())
            {
                archive.CreateEntryFromFile(file.FullName, entryPrefix + file.Name);
            }
            foreach (DirectoryInfo subDir in dir.EnumerateDirectories())
            {
                if (excludeSubDirNames != null && excludeSubDirNames.Contains(subDir.Name))
                {
                    continue;
                }
                archive.CreateEntryFromDirectory(subDir, entryPrefix + subDir.Name + "/", excludeSubDirNames);
            }
        }

        /// <summary>
        /// Writes a zip of the whole folder dirPath into the stream.
        /// </summary>
        public static void ArchiveDirectory(this Stream stream, string dirPath)
        {
            using var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true);
            archive.CreateEntryFromDirectory(new DirectoryInfo(dirPath), string.Empty);
        }

        /// <summary>
        /// Writes the stream, from its current position, as the one entry entryName of a new zip
        /// file at zipFilePath.
        /// </summary>
        public static void ArchiveFile(this Stream data, string zipFilePath, string entryName)
        {
            using var fileStream = new FileStream(zipFilePath, FileMode.Create, FileAccess.ReadWrite);
            using var archive = new ZipArchive(fileStream, ZipArchiveMode.Create);
            using var entryStream = archive.CreateEntry(entryName).Open();
            data.CopyTo(entryStream);
        }
    }
}
