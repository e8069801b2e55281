using System.Reflection;

namespace TA.Ui.Common.Constants;

/// <summary>
/// Texts of the tray menu items.
/// </summary>
public static class ContextItemsInfo
{
    public static string ToolTipVersionText { get; } =
        $"Версия: {(Assembly.GetEntryAssembly() ?? typeof(ContextItemsInfo).Assembly).GetName().Version}";

    public const string ContextMenuEnableExtendedLogging = "Включить расширенное логирование";
    public const string ContextMenuDisableExtendedLogging = "Выключить расширенное логирование";
}
