using System.Threading.Tasks;
using Updater.Interfaces;

namespace Updater.Internal.Interfaces
{
    /// <summary>
    /// Checks the server, downloads and extracts the new version and updates the tracked files.
    /// </summary>
    internal interface IUpdateDownloader
    {
        Task<IUpdateDownloadInfo> DownloadUpdateAsync();
    }

    internal interface IUpdateDownloadInfo
    {
        bool DownloadSuccess { get; }
        IExtractUpdateInfo ExtractUpdateInfo { get; }
        string NewVersion { get; }
    }

    internal interface IUpdatePossibilityChecker
    {
        Models.DiskSpaceInfo CheckDiskSpace(int minFreeSpaceMb);
    }
}

namespace Updater.Internal.Models
{
    internal class UpdateDownloadInfo : Interfaces.IUpdateDownloadInfo
    {
        public bool DownloadSuccess { get; set; }
        public IExtractUpdateInfo ExtractUpdateInfo { get; set; }
        public string NewVersion { get; set; }

        public static UpdateDownloadInfo FailedUpdateGenerator() => new UpdateDownloadInfo { DownloadSuccess = false };
    }

    internal class DiskSpaceInfo
    {
        public bool IsEnoughSpace { get; set; }
        public string DiskName { get; set; }
    }
}
