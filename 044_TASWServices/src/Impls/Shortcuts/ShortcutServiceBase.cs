/*
 * Collects web-link shortcuts from a desktop folder and downloads their icons, leaving the file
 * extension, the icon location and the public entry points to subclasses. GetShortcutsInternal
 * reads each matching file, gets its URL through GetShortcutTargetUrl and GetShortcutTarget, and
 * reads an icon version from the file name that GetIconPath returns. DownloadIcon saves icons as
 * "name.version.ext", the form GetShortcutVersion reads back. Errors are logged and become empty
 * strings, nulls or partial lists instead of being thrown.
 */
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Models.Shortcut;
using TA.SW.Abstractions.Services.Common;
using TA.SW.Abstractions.Services.Shortcut;

namespace TA.SW.Services.Impls.Shortcuts
{
    public abstract class ShortcutServiceBase : IShortcutService
    {
        private readonly ILogger _logger;
        private readonly IFileDownloader _fileDownloader;

        public abstract IEnumerable<ShortcutInfo> GetShortcuts();

        public abstract Task<bool> AddShortcuts(IEnumerable<NewShortcutInfo> addInfo);

        /// <summary>
        /// Only the file name of the returned path is used, to read the icon version.
        /// </summary>
        protected abstract string GetIconPath(string shortcutFile);

        protected ShortcutServiceBase(ILogger logger, IFileDownloader fileDownloader)
        {
            _logger = logger;
            _fileDownloader = fileDownloader;
        }

        protected IEnumerable<ShortcutInfo> GetShortcutsInternal(string shortcutFileExtension, string desktopPath)
        {
            // The list is created outside the try so that a failure partway through the folder
            // still returns the shortcuts already read.
            var shortcutInfoList = new List<ShortcutInfo>();
            try
            {
                // Only the folder's top level is searched, and a missing folder throws here, which
                // gives an empty list.
                var desktopFiles = Directory.GetFiles(desktopPath, $"*{shortcutFileExtension}",
                    SearchOption.TopDirectoryOnly);

                foreach (var strCurFile in desktopFiles)
                {
                    var url = GetShortcutTargetUrl(strCurFile);
                    if (string.IsNullOrEmpty(url))
                        continue;
                    var version = GetShortcutVersion(strCurFile);
                    _logger.LogInformation($"URL-адрес из ярлыка: {url}");
                    shortcutInfoList.Add(new ShortcutInfo
                    {
                        TargetUrl = url,
                        IconVersion = version,
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Ошибка при чтении ярлыков.");
                return shortcutInfoList;
            }
            return shortcutInfoList;
        }

        private int? GetShortcutVersion(string shortcutFile)
        {
            var iconFullPath = GetIconPath(shortcutFile);
            // The version is the next-to-last dot-separated part of the icon file name, e.g. "icon.3.png"
            // gives 3. Fewer than three parts, or a part that is not a number, gives null.
            var iconNameParts = Path.GetFileName(iconFullPath).Split('.');
            if (iconNameParts.Length <= 2)
            {
                return null;
            }

            try
            {
                return Convert.ToInt32(iconNameParts[iconNameParts.Length - 2]);
            }
            catch
            {
                return null;
            }
        }

        protected async Task<string> DownloadIcon(string downloadUrl, string downloadDir, int iconVersion)
        {
            try
            {
                if (!Directory.Exists(downloadDir))
                {
                    Directory.CreateDirectory(downloadDir);
                }

                var fileNameDecorated = downloadUrl.Split('/').Last(x => !string.IsNullOrWhiteSpace(x));
                var extension = Path.GetExtension(fileNameDecorated);
                var fileName = $"{fileNameDecorated.Substring(0, fileNameDecorated.LastIndexOf('.'))}.{iconVersion}{extension}";
                var targetFilePath = Path.Combine(downloadDir, fileName);
                await _fileDownloader.Download(downloadUrl, targetFilePath);

                return targetFilePath;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Не удалось скачать иконку {downloadUrl} в {downloadDir}");
                // Callers get an empty string instead of a path when creating the folder, building
                // the name or downloading fails.
                return string.Empty;
            }
        }

        private string GetShortcutTargetUrl(string shortcutFile)
        {
            // для Windows
            var urlFor = GetShortcutTarget(shortcutFile, "URL=");
            if (string.IsNullOrEmpty(urlFor))
            {
                // для Linux
                urlFor = GetShortcutTarget(shortcutFile, "Exec=");
                if (string.IsNullOrEmpty(urlFor))
                {
                    return urlFor;
                }

                // The first nine characters after "Exec=" are dropped before parsing. Shorter
                // values give an empty result, and a value of exactly nine characters leaves an
                // empty string, which the Uri parse below rejects.
                if (urlFor.Length < 9)
                {
                    return string.Empty;
                }

                urlFor = urlFor.Substring(9, urlFor.Length - 9);
            }

            try
            {
                // The trimmed value must be an absolute URI, and AbsoluteUri returns it in
                // normalized form. Anything else is logged and becomes an empty string.
                var parsed = new Uri(urlFor.Trim());
                urlFor = parsed.AbsoluteUri;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex,
                    $"Возникла ошибка при попытке распарсить \"{urlFor}\" в файле {shortcutFile} как Url. Вероятно, оно им не является.");
                urlFor = string.Empty;
            }

            return urlFor;
        }
        protected string GetShortcutTarget(string shortcutFile, string targetPattern)
        {
            try
            {
                var fileLines = File.ReadAllLines(shortcutFile);
                foreach (var line in fileLines)
                {
                    // The pattern may appear anywhere in a line, and the first line that contains
                    // it wins. Everything after the pattern, up to the end of that line, is
                    // returned unchanged.
                    var targetPosition = line.IndexOf(targetPattern, StringComparison.CurrentCulture);
                    if (targetPosition >= 0)
                    {
                        return line.Substring(targetPosition + targetPattern.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Ошибка при попытке получить таргет {targetPattern} из ярлыка.");
                // A read failure and a missing pattern both give an empty string; only the log
                // entry differs.
                return string.Empty;
            }
            _logger.LogWarning($"Не удалось обнаружить таргет {targetPattern} в файле {shortcutFile}");
            return string.Empty;
        }
    }
}
