using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Unix.TrayIcon;

/// <summary>
/// Linux settings actions: the setup pages come from the base class. Nothing in the agent says
/// what the certificate install and the protocol switch do on Linux: the click is logged.
/// </summary>
public class UnixTraySettingsActions : TraySettingsActions
{
    public UnixTraySettingsActions(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Task InstallCertificate()
    {
        Logger.LogInformation("Установка сертификата из меню на Linux не выполняется");
        return Task.CompletedTask;
    }

    public override Task SwitchProtocol()
    {
        Logger.LogInformation("Переключение протокола из меню на Linux не выполняется");
        return Task.CompletedTask;
    }
}
