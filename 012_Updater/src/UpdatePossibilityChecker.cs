using System.IO;
using Updater.Interfaces;
using Updater.Internal.Interfaces;
using Updater.Internal.Models;

namespace Updater
{
    /// <summary>
    /// Free space on the disk of the home folder.
    /// </summary>
    internal class UpdatePossibilityChecker : IUpdatePossibilityChecker
    {
        private readonly IAgentUpdaterConfig _config;

        public UpdatePossibilityChecker(IAgentUpdaterConfig config)
        {
            _config = config;
        }

        public DiskSpaceInfo CheckDiskSpace(int minFreeSpaceMb)
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_config.HomePath)));
            return new DiskSpaceInfo
            {
                DiskName = drive.Name,
                IsEnoughSpace = drive.AvailableFreeSpace / (1024 * 1024) >= minFreeSpaceMb
            };
        }
    }
}
