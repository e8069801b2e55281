using BelsaNia.Interfaces.SystemInfo;
using CommonInfoProvider.Windows;
using Microsoft.Extensions.DependencyInjection;
using TA.Services;
using TA.SW.Services;
using TA.Ui.InitServer;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;

namespace TA.Ui.Platform.Win;

/// <summary>
/// The agent's server on Windows, with the Windows UI classes.
/// </summary>
public class ServiceAgentInitialization : ServerInitializer
{
    public ServiceAgentInitialization(INotifyIcon notifyIcon) : base(notifyIcon)
    {
    }

    public override void DeploySystemDependency(IServiceCollection services)
    {
        services.AddSingleton<CommonInfoWindows>();
        services.AddSingleton<ICommonInfo>(x => x.GetRequiredService<CommonInfoWindows>());
        services.AddSingleton<IAgentVersionInfo>(x => x.GetRequiredService<CommonInfoWindows>());
        services.AddSingleton<IFolderInfo>(x => x.GetRequiredService<CommonInfoWindows>());
        services.DeployWindows();
        services.AddWindowsSwServices();
        services.AddSingleton<IUiOperation, WinUiOperation>();
        services.AddSingleton<ITraySettingsActions, WinTraySettingsActions>();
        services.AddSingleton<ITrayHelpActions, WinTrayHelpActions>();
        services.AddSingleton<ITrayActions, WinTrayActions>();
    }
}
