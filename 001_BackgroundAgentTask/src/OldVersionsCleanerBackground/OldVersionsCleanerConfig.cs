using BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground;
using Microsoft.Extensions.Configuration;
using System.IO;
using BelsaNia.Interfaces.SystemInfo;

namespace BackgroundAgentTask.OldVersionsCleanerBackground
{
    /// <summary>
    /// Реализация настроек очистки фоновой задачи
    /// </summary>
    public class OldVersionsCleanerConfig : IOldVersionsCleanerConfig
    {
        /// <summary>
        /// Values are read on every property access, so configuration reloads take effect on the
        /// next run.
        /// </summary>
        private readonly IConfigurationSection _configSection;

        private readonly IFolderInfo _folderInfo;

        public OldVersionsCleanerConfig(IConfiguration config, IFolderInfo folderInfo)
        {
            _configSection = config.GetSection("OldVersionsCleanerConfig");
            _folderInfo = folderInfo;
        }

        /// <summary>
        /// Путь к архивированным логам
        /// </summary>
        public string ArchivedLogsPath => Path.Combine(_folderInfo.HomeFolder,
                                          _configSection.GetValue("ArchivedLogsFolderName", "OldTALogs"));

        /// <summary>
        /// Количество микроверсий, которое необходимо сохранить
        /// </summary>
        public int CountMicroVersionsToKeep => _configSection.GetValue("CountMicroVersionsToKeep", defaultValue: 2);

        /// <summary>
        /// Архивировать логи ТА перед удалением
        /// </summary>
        public bool ArchiveLogs => _configSection.GetValue("ArchiveLogs", defaultValue: true);
    }
}
