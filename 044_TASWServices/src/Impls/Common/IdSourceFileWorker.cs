/*
 * Keeps an installer id recorded only as a file name, <id>.source or <id>.sourceWithRestart, where
 * the id is the part of the name before the suffix. Reading from the home folder picks the newest
 * matching file, takes the id and the restart flag from its name, then moves the record: every
 * matching file in the home and executable folders is deleted and an empty <id>.source is written
 * into the executable folder. Reading from the executable folder looks only at plain .source
 * files. Listing and deleting errors are logged and rethrown, while a failed re-save is only
 * logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Models.Common;
using TA.SW.Abstractions.Services.Common;
using BelsaNia.Interfaces.SystemInfo;

namespace TA.SW.Services.Impls.Common
{
    public class IdSourceFileWorker : IIdSourceFileWorker
    {
        private readonly ICommonInfo _commonInfo;
        private readonly ILogger<IdSourceFileWorker> _logger;

        /// <summary>
        /// The lookahead keeps the suffix out of the match, so "abc123.source" yields "abc123",
        /// while a name containing whitespace or parentheses, such as "abc (1).source", does not
        /// match at all.
        /// </summary>
        private readonly Regex _regex = new("^([^ \f\n\r\t\v()]+)(?=\\.source$)");
        private readonly Regex _regexWithRestart = new("^([^ \f\n\r\t\v()]+)(?=.sourceWithRestart$)");

        public IdSourceFileWorker(ILogger<IdSourceFileWorker> logger,
                                  ICommonInfo commonInfo)
        {
            _logger = logger;
            _commonInfo = commonInfo;
        }

        public SourceFileInfo GetActualIdFromHomeDir()
        {
            var fileInfo = GetIdSourceFile(_commonInfo.HomeFolder, includeRestart: true);
            if (fileInfo == null)
                return null;

            // A name ending in sourceWithRestart gives the restart flag true; a plain .source name
            // gives false.
            var restartMatch = _regexWithRestart.Match(fileInfo.Name);
            if (restartMatch.Success)
            {
                return ReSaveIdInVersionDir(new SourceFileInfo(restartMatch.Value, true));
            }

            var match = _regex.Match(fileInfo.Name);
            if (!match.Success)
                return null;

            return ReSaveIdInVersionDir(new SourceFileInfo(match.Value, false));
        }

        public string GetActualIdFromVersionDir()
        {
            var fileInfo = GetIdSourceFile(_commonInfo.ExecutableFolder, includeRestart: false);

            // For "abc123.source" this returns "abc123"; when no file is found, the null name
            // passes through and the result is null.
            return Path.GetFileNameWithoutExtension(fileInfo?.Name);
        }

        private SourceFileInfo ReSaveIdInVersionDir(SourceFileInfo sourceFileInfo)
        {
            ReSaveIdInVersionDir(sourceFileInfo.Id);
            return sourceFileInfo;
        }

        /// <summary>
        /// The deletions must come before the write, so that the new file survives even when the
        /// home and executable folders coincide.
        /// </summary>
        private void ReSaveIdInVersionDir(string id)
        {
            try
            {
                DeleteAllIdSourceFiles(_commonInfo.HomeFolder);
                DeleteAllIdSourceFiles(_commonInfo.ExecutableFolder);
                // Appending empty text creates an empty file; only its name carries the id.
                File.AppendAllText(Path.Combine(_commonInfo.ExecutableFolder, id + ".source"), "");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при попытке пере-сохранить id инсталлятора ");
            }
        }

        private FileInfo GetIdSourceFile(string path, bool includeRestart)
        {
            try
            {
                var files = GetAllIdSourceFiles(path, includeRestart).ToList();
                // Aggregate without a seed throws on an empty sequence, hence the Any check; it
                // keeps the file with the later LastWriteTime, and on a tie it keeps the one
                // listed first.
                return files.Any() 
                    ? files.Aggregate((a, b) => a.LastWriteTime < b.LastWriteTime ? b : a) 
                    : null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при попытке получить файл <id>.source с наиболее поздними изменениями! Директория: " + path);
                throw;
            }
        }

        private void DeleteAllIdSourceFiles(string path)
        {
            try
            {
                // Both file kinds are deleted here, whatever the caller's includeRestart would be.
                foreach (var fileInfo in GetAllIdSourceFiles(path, includeRestart: true))
                {
                    fileInfo.Delete();
                    _logger.LogTrace("Успешно удалён файл " + fileInfo.FullName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при попытке удалить файлы формата <id>.source! Директория: " + path);
                throw;
            }
        }
        private IEnumerable<FileInfo> GetAllIdSourceFiles(string path, bool includeRestart)
        {
            try
            {
                Func<FileInfo, bool> func = q => _regex.IsMatch(q.Name);
                if (includeRestart)
                {
                    func = q => _regex.IsMatch(q.Name) || _regexWithRestart.IsMatch(q.Name);
                }

                // GetFiles runs at this point, so a missing or unreadable directory is logged by
                // this catch; the regex filter runs only later, when the caller enumerates the
                // result. The wildcard pattern is only a coarse prefilter, and the regexes decide
                // which files count.
                return new DirectoryInfo(path)
                           .GetFiles("*.source*").Where(func);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при попытке получить файлы формата <id>.source! Директория: " + path);
                throw;
            }
        }
    }
}
