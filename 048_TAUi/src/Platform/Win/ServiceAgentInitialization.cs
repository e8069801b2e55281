using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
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
        // [Agent services] services.DeployWindows(); joins here when 041's Infrastructure.cs is in the build.
        services.AddSingleton<IUiOperation, WinUiOperation>();
        // [Agent software] the Windows TraySettingsActions/TrayHelpActions (ITraySettingsActions,
        // ITrayHelpActions) need TA.SW.Abstractions (042) and join here once it builds; until then
        // the tray actions get none and the settings/help items do nothing.
        services.AddSingleton<ITrayActions>(sp => new WinTrayActions(
            sp.GetRequiredService<ILogger<WinTrayActions>>(),
            sp.GetService<ITraySettingsActions>(),
            sp.GetService<ITrayHelpActions>(),
            sp,
            sp.GetRequiredService<IUiOperation>()));
    }
}
