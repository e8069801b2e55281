/*
 * Declares delete attempts that report a bool, plus checks on whether a directory is writable or
 * can take new entries.
 */
namespace Helpers.Interfaces
{
    public interface IFileSystemAssistant
    {
        bool TryDeleteDirectory(string path);
        bool TryDeleteFile(string path);
        bool IsDirectoryWritable(string dirPath, bool throwIfFails = false);
        bool IsDirectoryCanCreateNew(string dirPath);
    }
}
