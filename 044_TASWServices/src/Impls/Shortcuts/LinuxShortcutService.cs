using System.Text;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Models.Shortcut;
using TA.SW.Abstractions.Services.Common;

namespace TA.SW.Services.Impls.Shortcuts
{
    /// <summary>
    /// Linux twin of WindowsShortcutService: desktop .desktop entries that open the URL through
    /// "xdg-open " (the nine characters the base class drops after "Exec="), icons downloaded into
    /// ~/Jalmevo/Icons, whose file names carry the icon version.
    /// </summary>
    public class LinuxShortcutService : ShortcutServiceBase
    {
        private readonly ILogger<LinuxShortcutService> _logger;

        public LinuxShortcutService(ILogger<LinuxShortcutService> logger, IFileDownloader fileDownloader) : base(logger, fileDownloader)
        {
            _logger = logger;
        }

        private static string DesktopPath => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify);

        public override IEnumerable<ShortcutInfo> GetShortcuts() =>
            Directory.Exists(DesktopPath) ? GetShortcutsInternal(".desktop", DesktopPath) : Array.Empty<ShortcutInfo>();

        public override async Task<bool> AddShortcuts(IEnumerable<NewShortcutInfo> addInfo)
        {
            var deskDir = Directory.CreateDirectory(DesktopPath).FullName;
            var success = true;
            foreach (var shortcutInfo in addInfo)
            {
                try
                {
                    var oldPath = Path.Combine(deskDir, shortcutInfo.OldName + ".desktop");
                    if (!shortcutInfo.Name.Equals(shortcutInfo.OldName) && File.Exists(oldPath))
                        File.Delete(oldPath);

                    var iconPath = await DownloadIcon(shortcutInfo.IconPath,
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), "Jalmevo", "Icons"),
                        shortcutInfo.IconVersion);
                    var entry = new StringBuilder()
                        .AppendLine("[Desktop Entry]")
                        .AppendLine("Type=Application")
                        .AppendLine($"Name={shortcutInfo.Name}")
                        .AppendLine($"Exec=xdg-open {shortcutInfo.TargetUrl}")
                        .AppendLine($"Icon={iconPath}")
                        .ToString();
                    var shortcutPath = Path.Combine(deskDir, shortcutInfo.Name + ".desktop");
                    await File.WriteAllTextAsync(shortcutPath, entry);
                    File.SetUnixFileMode(shortcutPath, File.GetUnixFileMode(shortcutPath) | UnixFileMode.UserExecute);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Не удалось создать ярлык " + shortcutInfo.Name + " на рабочем столе.");
                    success = false;
                }
            }

            return success;
        }

        protected override string GetIconPath(string shortcutFile) => GetShortcutTarget(shortcutFile, "Icon=");
    }
}
