/*
 * Applies an unpacked update to the live home directory. For each configured source/destination
 * directory pair it walks every package file and keeps only those under script, icon or
 * OS-specific folders. It backs up the current working copy into the running version's directory,
 * then copies the package file over it when MD5 hashes differ or when it does not exist yet.
 * Afterwards, on an OS whose name contains "osnova", it sets a PaX flag on the agent executable in
 * the new version directory. Errors in either stage are logged, not rethrown, and the shared hash
 * object is released in Dispose.
 */
using System;
using System.Collections.Generic;
using Helpers.Interfaces;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions;
using Helpers.ProcessSup;
using TA.Constants;
using Updater.Interfaces;

namespace Updater
{
    /// <inheritdoc />
    public class UpdateFilesHandler : IUpdateFilesHandler, IDisposable
    {
        /// <summary>
        /// Created once and reused for every comparison. HashAlgorithm.Create returns null for an
        /// unavailable algorithm, which FileHashEquals reports by throwing.
        /// </summary>
        private readonly HashAlgorithm _hashEngine;
        
        private readonly IAgentUpdaterConfig _config;
        private readonly ILogger<UpdateFilesHandler> _logger;
        private readonly IDataCollector _dataCollector;
        private readonly IFileOwnerChanger _fileOwnerChanger;
        
        /// <inheritdoc />
        public UpdateFilesHandler(
            IAgentUpdaterConfig config,
            ILogger<UpdateFilesHandler> logger,
            IFileOwnerChanger fileOwnerChanger,
            IDataCollector dataCollector)
        {
            _config = config;
            _logger = logger;
            _fileOwnerChanger = fileOwnerChanger;
            _dataCollector = dataCollector;

            _hashEngine = HashAlgorithm.Create("MD5");
        }

        /// <summary>
        /// Обновляем файлы. Проставляем pax атрибуты если ОС Основа, обновляем файлы в домашней директории
        /// </summary>
        /// <param name="extractDir"></param>
        /// <param name="newVersion"></param>
        /// <param name="currentVersion"></param>
        public void Invoke(string extractDir, string newVersion, string currentVersion)
        {
            // Directory of the running version, used only as the backup target for files about to
            // be replaced.
            var pathToCurrentDir = Path.Combine(_config.HomePath, currentVersion);
            
            // UpdateTrackedFiles catches its own exceptions, so the PaX step runs even when file
            // updating fails.
            UpdateTrackedFiles(extractDir, pathToCurrentDir, _config.HomePath, _config.UpdateDirs);
            
            SetPaxAttributes(extractDir);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _hashEngine?.Dispose();
        }

        /// <summary>
        /// Обновление отслеживаемых в списке UpdateDirs файлов и папок
        /// </summary>
        /// <param name="extractDir"></param>
        /// <param name="currentDir"></param>
        /// <param name="homeDir"></param>
        /// <param name="configUpdateDirs"></param>
        private void UpdateTrackedFiles(string extractDir, string currentDir, string homeDir, List<IUpdateDirInfo> configUpdateDirs)
        {
            // One try covers all directories, so the first exception stops every remaining file
            // and directory. Files already copied stay replaced.
            try
            {
                foreach (var updateDir in configUpdateDirs)
                {
                    // Slashes are trimmed because Path.Combine drops the first part when the
                    // second is rooted. "/Scripts" would otherwise point at the filesystem root
                    // instead of into the package.
                    var pathToUpdFilesDir = Path.Combine(extractDir, updateDir.UpdateDirSrc.Trim('/'));

                    var infoFiles = Directory.EnumerateFiles(pathToUpdFilesDir, "*", SearchOption.AllDirectories);

                    foreach (var infoFile in infoFiles)
                    {
                        // Called once per file. A null or empty result makes ValidFilePath accept
                        // only script and icon paths.
                        var osPathName = GetOsDependenciesDir();
                        var localFile = Path.GetRelativePath(pathToUpdFilesDir, infoFile);

                        // With no OS-specific folder, "Scripts/a.sh" passes and "lib.dll" is
                        // skipped. Matching is by substring with forward slashes, anywhere in the
                        // relative path.
                        if (!ValidFilePath(localFile, osPathName)) continue;

                        // Runs before the package-file existence check. It copies the working
                        // file, if present, into the running version's directory at the same
                        // relative path, overwriting an earlier backup.
                        BackupFile(Path.Combine(updateDir.UpdateDirDst.Trim('/'),localFile), homeDir, currentDir);

                        var fileUpdPath = infoFile;
                        var fileWorkPath = Path.Combine(homeDir, updateDir.UpdateDirDst.Trim('/'), localFile);

                        if (!File.Exists(fileUpdPath))
                        {
                            _logger.LogWarning("Файл " + fileUpdPath + " не найден в пакете обновления.");
                            continue;
                        }

                        if (File.Exists(fileWorkPath))
                        {
                            // Identical content is left untouched; only differing content causes a
                            // delete and a fresh copy.
                            if (!FileHashEquals(fileUpdPath, fileWorkPath))
                            {
                                _logger.LogInformation("Обновляется файл " + fileUpdPath + " -> " + fileWorkPath + ".");

                                File.Delete(fileWorkPath);
                                File.Copy(fileUpdPath, fileWorkPath);
                                _fileOwnerChanger.ChangeFileOwner(fileWorkPath);
                            }
                            else
                            {
                                _logger.LogInformation("Обновление файла " + fileWorkPath + " пропущено, файл уже актуальной версии.");
                            }
                        }
                        else
                        {
                            var pathToDir = Path.GetDirectoryName(fileWorkPath);

                            // A newly created directory receives the same owner change as the
                            // copied files.
                            if (!Directory.Exists(pathToDir))
                            {
                                Directory.CreateDirectory(pathToDir);
                                _fileOwnerChanger.ChangeDirectoryOwnerRecursive(pathToDir);
                            }

                            _logger.LogInformation(fileWorkPath + " Не существует, создается новый из пакета обновления.");
                            File.Copy(fileUpdPath, fileWorkPath);
                            _fileOwnerChanger.ChangeFileOwner(fileWorkPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при обновлении файлов.");
            }
        }

        /// <summary>
        /// Установка PaX меток на файл
        /// </summary>
        /// <param name="pathToNewAgentDir"></param>
        private void SetPaxAttributes(string pathToNewAgentDir)
        {
            // Устанавливаем PaX-метку для обновленной ОСНоВНОЙ версии агента (для работы без ошибок запуска при установленном PaX)
            
            if (!_dataCollector.GetOsData.Name.Contains("osnova", StringComparison.InvariantCultureIgnoreCase)) return;

            _logger.LogInformation("Обновление происходит на OSnova. Проставляем PaX атрибуты для исполняемого файла агента.");

            try
            {
                var newFullName = Path.Combine(pathToNewAgentDir, "BelsaNia");

                // Double quotes inside the path are backslash-escaped so the path stays one quoted
                // argument. A non-zero exit code becomes an exception carrying the process's error
                // output, which the catch below only logs.
                using (var process = ProcessRunner.CreateProcessFor("/usr/bin/setfattr",
                    $"-n user.pax.flags -v m \"{newFullName.Replace("\"", "\\\"")}\""))
                {
                    process.Start();

                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        throw new Exception(process.StandardError.ReadToEnd());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Произошла ошибка при проставлении PaX атрибутов.");
            }
        }

        /// <summary>
        /// Returns the value of the first entry whose key occurs in the OS name, ignoring case.
        /// With no match, FirstOrDefault yields the default element.
        /// </summary>
        private string GetOsDependenciesDir() =>
            Linux.Processing.OsDependencyDirs.FirstOrDefault(os =>
                _dataCollector.GetOsData.Name.Contains(os.Key, StringComparison.InvariantCultureIgnoreCase)).Value;

        private bool ValidFilePath(string filePath, string osDependenciesDirName)
        {
            const string scriptsDir = "Scripts/";
            const string iconsDir = "Icons/";
            
            if(!string.IsNullOrEmpty(osDependenciesDirName))
                return filePath.Contains(scriptsDir) || filePath.Contains(iconsDir) || filePath.Contains(osDependenciesDirName + "/");
            
            return filePath.Contains(scriptsDir) || filePath.Contains(iconsDir);
        }

        private void BackupFile(string filePathRelative, string homeDir, string currentDir)
        {
            var filePath = Path.Combine(homeDir, filePathRelative);

            if (!File.Exists(filePath))
                return;

            // The backup keeps the relative layout: for "Scripts/a.sh" the existing home copy goes
            // to "Scripts/a.sh" under the running version's directory, creating folders as needed.
            var fileDir = Path.GetDirectoryName(Path.Combine(currentDir, filePathRelative));
            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }

            File.Copy(filePath, Path.Combine(fileDir, Path.GetFileName(filePath)), true);
        }

        private bool FileHashEquals(string firstFilePath, string secondFilePath)
        {
            // This exception is caught by UpdateTrackedFiles, which then stops processing all
            // remaining files.
            if (_hashEngine == null)
                throw new Exception("Неизвестный хэш-алгоритм: MD5");

            using (var fsThis = File.OpenRead(firstFilePath))
            using (var fsOther = File.OpenRead(secondFilePath))
            {
                // ComputeHash resets the algorithm's state when it finishes, so reusing one
                // instance for both streams still gives two independent digests.
                var hashThis = _hashEngine.ComputeHash(fsThis);
                var hashOther = _hashEngine.ComputeHash(fsOther);

                return hashThis.SequenceEqual(hashOther);
            }
        }
    }
}
