/*
 * Periodically hands ownership of configured files and directories to another user through
 * IFileOwnerChanger. After the base class startup delay, ExecuteLogicAsync loops: each pass
 * resolves every ChangePaths entry to an absolute path, calls the file changer or the recursive
 * directory changer, then sleeps for ChangePeriod. Failures are handled per path, so one bad entry
 * does not stop the others.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Helpers.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using BelsaNia.Interfaces.SystemInfo;

namespace BackgroundAgentTask.LinuxFileOwnerChangerBackground
{
    /// <summary>
    /// Фоновый сервис, который периодически меняет владельца для директории логов
    /// </summary>
    public class LinuxFileOwnerChangerService : TaBackgroundService
    {
        private readonly IFolderInfo _folderInfo;
        private readonly IFileOwnerChanger _fileOwnerChanger;
        private readonly FileOwnerChangerConfig _config;

        public LinuxFileOwnerChangerService(
            FileOwnerChangerConfig config,
            IFileOwnerChanger fileOwnerChanger,
            ILogger<LinuxFileOwnerChangerService> logger,
            IFolderInfo folderInfo,
            IConfiguration configuration) : base(configuration, logger)
        {
            _config = config;
            _fileOwnerChanger = fileOwnerChanger;
            _folderInfo = folderInfo;
        }

        /// <summary>
        /// Startup delay that TaBackgroundService waits before the first pass, but only when
        /// UseDelay is on.
        /// </summary>
        protected override TimeSpan Delay => TimeSpan.FromMinutes(minutes: 1);

        protected override async Task ExecuteLogicAsync(CancellationToken stoppingToken)
        {
            Logger.LogInformation("Начало работы сервиса проставления настроек файлам");

            while (!stoppingToken.IsCancellationRequested)
            {
                PerformOwnerChange();

                // ChangePeriod is re-read from configuration on every pass (default 30 minutes).
                // Stopping the host makes Task.Delay throw, which ends the loop.
                await Task.Delay(_config.ChangePeriod, stoppingToken);
            }
        }

        /// <summary>
        /// Выполнить смену прав для файлов или директорий в домашней папке
        /// </summary>
        private void PerformOwnerChange()
        {
            foreach (var relativePath in _config.ChangePaths)
            {
                try
                {
                    // A leading "../" means the home folder, and every "../" in the entry is
                    // removed, so "../nohup.out" becomes HomeFolder/nohup.out. Any other entry,
                    // such as "Log", is taken relative to ExecutableFolder.
                    var filePath = relativePath.StartsWith("../")
                        ? Path.Combine(_folderInfo.HomeFolder, relativePath.Replace("../", ""))
                        : Path.Combine(_folderInfo.ExecutableFolder, relativePath);

                    Logger.LogTrace($"Работа над данными [{relativePath}]:[{filePath}]");
                    if (File.Exists(filePath))
                    {
                        Logger.LogTrace($"Меняем настройки для файла [{filePath}]");
                        _fileOwnerChanger.ChangeFileOwner(filePath);
                    }

                    // This is not an else, so both checks run. An entry that is neither a file nor
                    // a directory is skipped with nothing logged.
                    if (Directory.Exists(filePath))
                    {
                        Logger.LogTrace($"Меняем настройки для директории [{filePath}]");
                        _fileOwnerChanger.ChangeDirectoryOwnerRecursive(filePath);
                    }
                }
                catch (Exception e)
                {
                    // Не фатальная ошибка
                    Logger.LogWarning(e, $"Не удалось сменить права файлам или директории [{relativePath}]");
                }
            }
        }
    }
}
