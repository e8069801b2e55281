/*
 * Deletes the folders of older agent versions. Clean takes a threshold equal to the current
 * version minus CountMicroVersionsToKeep, then walks every version folder from IVersionsAssistant,
 * parses the folder name as an AgentVersion and removes each folder below the threshold. When
 * ArchiveLogs is on, the folder's log or logs subfolder is first zipped into
 * ArchivedLogsPath/<version>/Logs.zip; if there is none, a LogsNotFound marker is left there
 * instead. A failed threshold aborts the whole run with ServiceFailedException, while errors on a
 * single folder are logged and that folder is skipped.
 */
using BackgroundAgentTask.Interfaces.Exceptions;
using BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground;
using Helpers.FileSystem;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using TA.Services.Interfaces.Support;
using BelsaNia.Interfaces.SystemInfo;

namespace BackgroundAgentTask.OldVersionsCleanerBackground
{
    /// <summary>
    /// Очистка старых версий Такском-Агент
    /// </summary>
    public class OldVersionsCleaner : IOldVersionsCleaner
    {
        private readonly ILogger<OldVersionsCleaner> _logger;
        private readonly IOldVersionsCleanerConfig _config;
        private readonly ICommonInfo _commonInfo;
        private readonly IVersionsAssistant _versionsAssistant;

        /// <summary>
        /// Name of the marker file written into an archive folder when the removed version had no
        /// log folder.
        /// </summary>
        public const string LogsNotFoundFileName = "LogsNotFound";
        public const string ArchiveFileName = "Logs.zip";

        public OldVersionsCleaner(ILogger<OldVersionsCleaner> logger, IOldVersionsCleanerConfig config,
            ICommonInfo commonInfo, IVersionsAssistant versionsAssistant)
        {
            _logger = logger;
            _config = config;
            _commonInfo = commonInfo;
            _versionsAssistant = versionsAssistant;
        }

        public void Clean()
        {
            // Computed before the loop, so if it fails, ServiceFailedException leaves Clean before
            // any folder is touched.
            var minVersion = GetMinVersion();

            int countCleaned = 0;

            _logger.LogInformation($"Начато удаление директорий со старыми версиями Такском-Агента! Минимальная версия: [{minVersion}].");

            var paths = _versionsAssistant.GetAllVersionPaths();

            foreach (var dirPath in paths)
            {
                _logger.LogTrace("Начинаем работать над директорией " + dirPath);
                try
                {
                    // Only the last path segment is parsed, so the folder name itself must be the
                    // version.
                    var version = AgentVersion.Parse(Path.GetFileName(dirPath));

                    // An extra step for this one exact version only: its Log/RequestTrace
                    // subfolder (name compared case-insensitively) is deleted. This step has its
                    // own catch, so a failure here still lets the age check below run.
                    if ((version == AgentVersion.Parse("3.2.5.27")))
                    {
                        try
                        {
                            var logSubdirectories = Directory.GetDirectories(Path.Combine(dirPath, "Log"));
                            foreach (var logSubdirectory in logSubdirectories)
                            {
                                var dir = new DirectoryInfo(logSubdirectory);
                                if (dir.Name.Equals("RequestTrace", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    _logger.LogInformation("Удаляем не нужные вещи после бага");
                                    dir.Delete(true);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.LogWarning(e, "Не удалось удалить не нужные данные после бага(");
                        }
                    }

                    if (version < minVersion)
                    {
                        // The count is increased before archiving and deleting, so the logged
                        // total includes folders whose removal then throws.
                        countCleaned++;

                        if (_config.ArchiveLogs)
                        {
                            // Archiving happens before Directory.Delete. If archiving throws, the
                            // delete is skipped and the folder stays for the next run.
                            ArchiveLogs(dirPath, version.ToString());
                        }

                        Directory.Delete(dirPath, recursive: true);
                        _logger.LogInformation($"Удалена директория Такском-агента по пути: [{dirPath}]");
                    }
                }
                catch (ServiceFailedException)
                {
                    // Rethrown so that a service-level failure stops the run instead of being
                    // logged as a per-folder warning.
                    throw;
                }
                catch (Exception e)
                {
                    // Выброшена ошибка, когда имя директории не соответствует формату версии
                    _logger.LogWarning(e, $"Не удалось обработать директорию по пути: [{dirPath}]");
                }
            }

            _logger.LogInformation($"Количество папок ТА, которые были обработаны: [{countCleaned}]");
        }

        /// <summary>
        /// Архивирование логов в папку с конфигом
        /// </summary>
        /// <param name="dirPath">Куда архивировать</param>
        /// <param name="versionToArchive">Версия, которая архивируется</param>
        private void ArchiveLogs(string dirPath, string versionToArchive)
        {
            var archiveDir = Path.Combine(_config.ArchivedLogsPath, versionToArchive);
            // Creates ArchivedLogsPath/<version> so that both the zip and the marker file have a
            // folder to go into.
            if (!Directory.Exists(archiveDir))
            {
                Directory.CreateDirectory(archiveDir);
            }

            // Takes the first immediate subfolder named log or logs in any letter case; subfolders
            // with other names are not searched.
            var foundLogsDirs = Directory.GetDirectories(dirPath).FirstOrDefault(q 
                => new DirectoryInfo(q).Name.Equals("log", StringComparison.OrdinalIgnoreCase)
                   || new DirectoryInfo(q).Name.Equals("logs", StringComparison.OrdinalIgnoreCase));

            if (foundLogsDirs == null)
            {
                CreateLogsNotFoundFile(archiveDir);
                return;
            }

            CopyDir(foundLogsDirs, archiveDir);
        }

        /// <summary>
        /// Копирование логов из одной папки в другую
        /// </summary>
        /// <param name="dirFrom">Откуда копируем</param>
        /// <param name="dirTo">Куда копируем</param>
        private void CopyDir(string dirFrom, string dirTo)
        {
            var archFile = Path.Combine(dirTo, ArchiveFileName);
            // An existing archive is kept as it is, so a repeated attempt for the same version
            // does not overwrite it.
            if (File.Exists(archFile))
            {
                _logger.LogInformation($"Архив уже логов есть по пути [{archFile}]. Делать ничего не будем");
                return;
            }
            // Because the check above returned when the file exists, this creates a new file,
            // which ArchiveDirectory fills with the contents of dirFrom.
            using (var fileStream = new FileStream(archFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                fileStream.ArchiveDirectory(dirFrom);
                _logger.LogInformation($"Архив старых логов успешно создан по пути [{archFile}]");
            }
        }

        /// <summary>
        /// Создание файла, если не удалось обнаружить файлы логов
        /// </summary>
        /// <param name="dirPath">Директория, куда пытались скопировать логи</param>
        private void CreateLogsNotFoundFile(string dirPath)
        {
            _logger.LogInformation("Не найдено логов для архивирования по пути: [" + dirPath + "]");
            // File.Create returns an open stream. Disposing it at once leaves an empty marker file
            // and releases the handle.
            File.Create(Path.Combine(dirPath, LogsNotFoundFileName)).Dispose();
        }

        /// <summary>
        /// Получить минимальную версию, которую необходимо не удалять
        /// </summary>
        private AgentVersion GetMinVersion()
        {
            try
            {
                // The subtraction is done by AgentVersion; with the default setting, 2 is
                // subtracted from the current version. Versions below the result are deleted,
                // while the result itself and newer versions are kept.
                return AgentVersion.Parse(_commonInfo.CurrentVersion) - _config.CountMicroVersionsToKeep;
            }
            catch (Exception e)
            {
                // Не сумели определить версию
                throw new ServiceFailedException($"Ошибка при попытке инициализировать значение, ниже которого должно происходить удаление. Текущая версия: [{_commonInfo.CurrentVersion}]." +
                                                 $" Сколько микроверсий" +
                                                 $" относительно неё планировалось сохранять: [{_config.CountMicroVersionsToKeep}]",
                    e);
            }
        }
    }
}
