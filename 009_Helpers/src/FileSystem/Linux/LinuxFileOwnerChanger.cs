/*
 * Gives ownership of a file or directory tree back to the user who started the process through
 * sudo, by running chown through the terminal adapter. Both public methods reject a null or empty
 * path with a warning and then share one routine. That routine does nothing unless the process
 * runs as root and SUDO_USER is set. Standard error from the command is the only failure signal
 * checked, and it is logged rather than thrown.
 */
using System;
using Helpers.Interfaces;
using Helpers.UnixTerminal;
using Microsoft.Extensions.Logging;

namespace Helpers.FileSystem.Linux
{
    /// <summary>
    /// <see cref="IFileOwnerChanger"/>
    /// </summary>
    public class LinuxFileOwnerChanger : IFileOwnerChanger
    {
        private readonly ILogger<LinuxFileOwnerChanger> _logger;

        public LinuxFileOwnerChanger(ILogger<LinuxFileOwnerChanger> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// <see cref="IFileOwnerChanger.ChangeDirectoryOwnerRecursive"/>
        /// </summary>
        public void ChangeDirectoryOwnerRecursive(string dirPath)
        {
            if (String.IsNullOrEmpty(dirPath))
            {
                _logger.LogWarning("Передан пустой путь к директории.");
                return;
            }
            ChangeOwnerInternal(dirPath, true);
        }

        /// <summary>
        /// <see cref="IFileOwnerChanger.ChangeFileOwner"/>
        /// </summary>
        public void ChangeFileOwner(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                _logger.LogWarning("Передан пустой путь к файлу.");
                return;
            }
            ChangeOwnerInternal(filePath);
        }

        private void ChangeOwnerInternal(string path, bool recursive = false)
        {
            // When the process is not root, this returns without logging, so no owner change is
            // attempted.
            if (!GlobalDataProvider.IsAgentRunningAsRoot())
                return;
            string? sudoUser = Environment.GetEnvironmentVariable("SUDO_USER");
            if (String.IsNullOrEmpty(sudoUser))
            {
                _logger.LogWarning("Не удалось получить пользователя, запустившего Образец-Клиент из-под sudo");
                return;
            }
            // For user u, path /data/x and recursive set, this builds: chown -R "u:u" "/data/x",
            // setting both owner and group to the sudo user's name.
            string command = "chown" + (recursive == true ? " -R" : String.Empty) + " \"" + EscapeForDoubleQuotes(sudoUser) + ":" + EscapeForDoubleQuotes(sudoUser) + "\" \"" + EscapeForDoubleQuotes(path) + "\"";
            TerminalOutput result = TerminalAdapter.GetCommandResultTrimmed(command);
            if (String.IsNullOrEmpty(result.StdErr) != true)
            {
                _logger.LogWarning("Ошибка при попытке" + (recursive == true ? " рекурсивного" : String.Empty) + " обновления прав по пути: " + path + ", текст ошибки: " + result.StdErr);
            }
        }

        /// <summary>
        /// Backslash is replaced first so the backslashes added for quote, dollar and backtick are
        /// not doubled again; these are the characters a shell still interprets inside double
        /// quotes.
        /// </summary>
        private static string EscapeForDoubleQuotes(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$").Replace("`", "\\`");
        }
    }
}
