/*
 * Lists and creates .url internet shortcuts on the desktop. For each requested shortcut, a file
 * under the old name is removed when the name changed, the icon is fetched through the base class,
 * and an INI-style file is written with the target URL and the icon path in three text forms. A
 * failure on one shortcut is logged and makes the result false without stopping the loop. The
 * shell is refreshed afterwards only if some shortcut was renamed, and the OS build number decides
 * how it is refreshed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Models.Shortcut;
using TA.SW.Abstractions.Services.Common;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.System;
using TA.SW.Services.Helpers;

namespace TA.SW.Services.Impls.Shortcuts
{
    /// <summary>
    /// Writes desktop .url shortcuts whose icons are downloaded into the per-user application data
    /// folder under Jalmevo\Icons.
    /// </summary>
    public class WindowsShortcutService : ShortcutServiceBase
    {
        private readonly ILogger<WindowsShortcutService> _logger;
        private readonly IOSData _systemInfo;

        public WindowsShortcutService(ILogger<WindowsShortcutService> logger, IFileDownloader fileDownloader,
            IDataCollector dataCollector) : base(logger, fileDownloader)
        {
            _logger = logger;
            // The OS data is read once, at construction, and used later by RefreshIcons.
            _systemInfo = dataCollector.GetOsData;
        }

        public override IEnumerable<ShortcutInfo> GetShortcuts()
        {
            return GetShortcutsInternal(".url", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        }

        public override async Task<bool> AddShortcuts(IEnumerable<NewShortcutInfo> addInfo)
        {
            var deskDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var success = true;
            var newIconVersionAcquired = false;
            foreach (var shortcutInfo in addInfo)
            {
                try
                {
                    // Any difference from OldName, including a null OldName, counts as a rename
                    // and triggers the shell refresh after the loop; a null Name throws here and
                    // fails only this shortcut.
                    if (!shortcutInfo.Name.Equals(shortcutInfo.OldName))
                    {
                        newIconVersionAcquired = true;

                        var oldPath = Path.Combine(deskDir, shortcutInfo.OldName + ".url");
                        if (File.Exists(oldPath))
                        {
                            _logger.LogInformation($"Обнаружена иконка со старым названием по пути {oldPath}. Удаляем.");
                            File.Delete(oldPath);
                        }
                    }

                    _logger.LogTrace("Создаем иконку " + shortcutInfo.Name);
                    var iconPath = await DownloadIcon(shortcutInfo.IconPath,
                                                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                                   "Jalmevo", "Icons"),
                                                      shortcutInfo.IconVersion);

                    var shortcutStringBuilder = new StringBuilder();
                    // The same icon path appears three times: converted for the two IconFile
                    // entries in [InternetShortcut] and [InternetShortcut.A], and in UTF-7 form
                    // for [InternetShortcut.W].
                    shortcutStringBuilder.Append($"[InternetShortcut]{Environment.NewLine}" +
                                                 $"URL={shortcutInfo.TargetUrl}{Environment.NewLine}" +
                                                 $"IconFile={ConvertUtf8ToAnsi(iconPath)}{Environment.NewLine}" +
                                                 $"IconIndex=0{Environment.NewLine}" +
                                                 $"HotKey=0{Environment.NewLine}" +
                                                 $"IDList={Environment.NewLine}" +
                                                 $"{Environment.NewLine}" +
                                                 $"[InternetShortcut.A]{Environment.NewLine}" +
                                                 $"IconFile={ConvertUtf8ToAnsi(iconPath)}{Environment.NewLine}" +
                                                 $"{Environment.NewLine}" +
                                                 $"[InternetShortcut.W]{Environment.NewLine}" +
                                                 $"IconFile={ConvertToUtf7(iconPath)}");

                    var shortcutPath = Path.Combine(deskDir, shortcutInfo.Name + ".url");
                    // An existing shortcut with the same name is overwritten;
                    // File.WriteAllTextAsync writes UTF-8 without a byte order mark.
                    await File.WriteAllTextAsync(shortcutPath, shortcutStringBuilder.ToString());
                    _logger.LogTrace($"Создали иконку {shortcutInfo.Name}. Содержимое [{Environment.NewLine}{shortcutStringBuilder}]");
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Не удалось создать ярлык " + shortcutInfo.Name + " на рабочем столе.");
                    success = false;
                }
            }

            _logger.LogInformation("Обновляем оболочку");
            // Shortcuts rewritten under an unchanged name do not cause a refresh.
            if (newIconVersionAcquired)
                RefreshIcons();

            return success;
        }

        protected override string GetIconPath(string shortcutFile)
        {
            return GetShortcutTarget(shortcutFile, "IconFile=");
        }

        private void RefreshIcons()
        {
            // The default of 9650 lies above the 9600 threshold, so an empty or unparsable build
            // takes the SHChangeNotify path. A build of "9200" is at or below 9600 and clears the
            // icon cache instead.
            var buildNumber = 9650;
            try
            {
                if (!string.IsNullOrEmpty(_systemInfo.Version.Build))
                {
                    buildNumber = Convert.ToInt32(_systemInfo.Version.Build);
                }
            }
            catch (Exception)
            {
            }
            if (buildNumber <= 9600)
            {
                MiscActions.ClearIconCache();
                return;
            }

            WinApiAdapter.SHChangeNotify(NativeEnums.HChangeNotifyEventID.SHCNE_ASSOCCHANGED,
                                         NativeEnums.HChangeNotifyFlags.SHCNF_IDLIST);

            // The last Win32 error code is logged whether or not the notification succeeded.
            _logger.LogInformation($"Код ошибки после обновления иконки [{Marshal.GetLastWin32Error()}]");
        }

        private string ConvertToUtf7(string dataToConvert)
        {
            // UTF-7 output contains only ASCII bytes, so decoding them as UTF-8 gives back the
            // UTF-7 text itself, with non-ASCII characters turned into runs that start with '+'.
            byte[] utf7Bytes = Encoding.UTF7.GetBytes(dataToConvert);
            return Encoding.UTF8.GetString(utf7Bytes);
        }

        private static string ConvertUtf8ToAnsi(string input)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);

            // The UTF-8 bytes are converted to the code page of Encoding.Default and decoded again
            // with that same encoding; characters that encoding cannot represent are replaced by
            // its fallback during the conversion.
            int fromCodepage = Encoding.Default.CodePage;
            Encoding fromEncoding = Encoding.GetEncoding(fromCodepage);

            byte[] outputBytes = Encoding.Convert(Encoding.UTF8, fromEncoding, inputBytes);
            return fromEncoding.GetString(outputBytes);
        }
    }
}
