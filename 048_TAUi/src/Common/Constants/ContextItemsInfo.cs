using TA.Services;

namespace TA.Ui.Common.Constants;

/// <summary>
/// Texts of the tray menu items.
/// </summary>
public static class ContextItemsInfo
{
    public static string ToolTipVersionText { get; } = $"Версия: {AgentActualVersion.Version}";

    public const string ContextMenuEnableExtendedLogging = "Включить расширенное логирование";
    public const string ContextMenuDisableExtendedLogging = "Выключить расширенное логирование";
}
