using System;
using System.Collections.Generic;
using System.Linq;
using BelsaNia.Interfaces.SystemInfo;
using Microsoft.Extensions.Configuration;
using Updater.Interfaces;

namespace Updater
{
    /// <summary>
    /// Settings of the "Updater" section; the home folder is the agent's.
    /// </summary>
    public class UpdaterConfig : IUpdaterConfig, IAgentUpdaterConfig
    {
        private readonly IConfigurationSection _section;
        private readonly IFolderInfo _folderInfo;

        public UpdaterConfig(IConfiguration configuration, IFolderInfo folderInfo)
        {
            _section = configuration.GetSection("Updater");
            _folderInfo = folderInfo;
        }

        public string UpdateServerAddress => _section.GetValue("UpdateServerAddress", "http://127.0.0.1:18012/update/");

        public string UpdateUri => UpdateServerAddress.TrimEnd('/');

        public TimeSpan CheckUpdatePeriod => TimeSpan.FromMinutes(_section.GetValue("CheckUpdatePeriodInMinutes", 60));

        public string HomePath => _folderInfo.HomeFolder;

        public string VersionFileName => _section.GetValue("VersionFileName", "version.json");

        public string LauncherFileNameSrc => _section.GetValue("LauncherFileNameSrc", "BelsaNiaLaunch.sh");

        public string LauncherFileNameDst => _section.GetValue("LauncherFileNameDst", "BelsaNiaLaunch.sh");

        public List<IUpdateDirInfo> UpdateDirs
        {
            get
            {
                var dirs = _section.GetSection("UpdateDirs").GetChildren()
                    .Select(q => (IUpdateDirInfo)new UpdateDirInfo(q.GetValue("Src", "/"), q.GetValue("Dst", "/")))
                    .ToList();
                return dirs.Count > 0 ? dirs : new List<IUpdateDirInfo> { new UpdateDirInfo("/", "/") };
            }
        }

        private record UpdateDirInfo(string UpdateDirSrc, string UpdateDirDst) : IUpdateDirInfo;
    }
}
