/*
 * Declares owner changes for one file or a whole directory tree.
 */
namespace Helpers.Interfaces
{
    public interface IFileOwnerChanger
    {
        void ChangeDirectoryOwnerRecursive(string dirPath);
        void ChangeFileOwner(string filePath);
    }
}
