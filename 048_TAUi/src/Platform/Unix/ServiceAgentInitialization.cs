using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Ui.InitServer;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;

namespace TA.Ui.Platform.Unix;

/// <summary>
/// The agent's server on Linux, with the Linux UI classes.
/// </summary>
public class ServiceAgentInitialization : ServerInitializer
{
    public ServiceAgentInitialization(INotifyIcon notifyIcon) : base(notifyIcon)
    {
    }

    public override void DeploySystemDependency(IServiceCollection services)
    {
        // [Agent services] services.DeployLinux(); joins here when 041's Infrastructure.cs is in the build.
        services.AddSingleton<IUiOperation, UnixUiOperation>();
        // [Agent software] the Linux TraySettingsActions/TrayHelpActions (ITraySettingsActions,
        // ITrayHelpActions) need TA.SW.Abstractions (042) and join here once it builds; until then
        // the tray actions get none and the settings/help items do nothing.
        services.AddSingleton<ITrayActions>(sp => new TrayIcon.UnixTrayActions(
            sp.GetRequiredService<ILogger<TrayIcon.UnixTrayActions>>(),
            sp.GetService<ITraySettingsActions>(),
            sp.GetService<ITrayHelpActions>(),
            sp,
            sp.GetRequiredService<IUiOperation>()));
    }
}
