using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Win;

/// <summary>
/// Windows settings actions: the setup pages come from the base class. Nothing in the agent says
/// what the certificate install and the protocol switch do: the click is logged.
/// </summary>
public class WinTraySettingsActions : TraySettingsActions
{
    public WinTraySettingsActions(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Task InstallCertificate()
    {
        Logger.LogInformation("Установка сертификата из меню не выполняется");
        return Task.CompletedTask;
    }

    public override Task SwitchProtocol()
    {
        Logger.LogInformation("Переключение протокола из меню не выполняется");
        return Task.CompletedTask;
    }
}
