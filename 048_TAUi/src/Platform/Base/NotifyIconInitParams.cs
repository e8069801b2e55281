using TA.Ui.Common.Constants;

namespace TA.Ui.Platform.Base;

/// <summary>
/// The tray icon's picture and the texts of its menu.
/// </summary>
public class NotifyIconInitParams
{
    public string IconPath { get; set; } = "/Assets/taAvaloniaSupport.ico";
    public string ToolTipText { get; set; } = "Garnetix-Агент";
    public string TextOfButtonVersion { get; set; } = ContextItemsInfo.ToolTipVersionText;
    public string ToolTipSettingsText { get; set; } = "Настройки";
    public string ToolTipSetupProxyServer { get; set; } = "Настроить прокси-сервер";
    public string ToolTipSetupWorkplace { get; set; } = "Настроить рабочее место";
    public string ToolTipSwitchProtocolText { get; set; } = "Переключить протокол";
    public string ToolTipInstallCertText { get; set; } = "Установить сертификат";
    public string ToolTipAutoImportFilesInOnlineSprinter { get; set; } = "Автозагрузка файлов в Онлайн-Спринтер";
    public string ToolTipAutoSignDocs { get; set; } = "Автоподписание документов";
    public string ToolTipHelpText { get; set; } = "Помощь";
    public string ToolTipOpenLogsDirectory { get; set; } = "Открыть папку с логами";
    public string ToolTipPrepareArchiveWithServiceData { get; set; } = "Сформировать архив со служебными данными";
    public string ToolTipPrepareArchiveWithServiceDataProgress { get; set; } = "Идет формирование архива...";
    public string ToolTipSendServiceData { get; set; } = "Отправить служебные данные";
    public string ToolTipTestWindows { get; set; } = "Тестовые окна";
    public string ToolTipExit { get; set; } = "Выход";
}
