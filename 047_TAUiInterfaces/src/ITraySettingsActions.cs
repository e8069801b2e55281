using System.Threading.Tasks;

namespace TA.Ui.Interfaces;

/// <summary>
/// Only certificate install and protocol switch are awaitable; the window-opening actions return
/// void.
/// </summary>
public interface ITraySettingsActions
{
    // Вызов окна с настройками прокси-сервера
    void SetupProxyServer();

    // Вызов окна с настройками рабочего места
    void SetupWorkplace();
    
    // Вызов окна с настройкой автоматической подгрузки файлов в online спринтере
    void AutoImportFilesInOnlineSprinter();
   
    // Вызор настроек авто подписи
    void AutoSignDocs();

    // Установить сертификат
    Task InstallCertificate();

    // Переключить клиента на работу по протоколу
    Task SwitchProtocol();
}
