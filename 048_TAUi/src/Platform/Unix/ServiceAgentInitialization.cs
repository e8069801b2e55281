using BelsaNia.Interfaces.SystemInfo;
using CommonInfoProvider.Linux;
using CryptoProvider.StandIn;
using Microsoft.Extensions.DependencyInjection;
using BackgroundAgentTask.Di;
using Helpers.FileSystem.Linux;
using Helpers.Interfaces;
using TA.Services;
using TA.SW.Services;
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

    /// <summary>
    /// The native crypto provider is not on this machine: its stand-in (stubs/CryptoProvider) is
    /// installed in its place before the provider is loaded.
    /// </summary>
    protected override void InitializeCrypto()
    {
        CryptoProviderStandIn.Install();
        base.InitializeCrypto();
    }

    public override void DeploySystemDependency(IServiceCollection services)
    {
        services.AddSingleton<CommonInfoLinux>();
        services.AddSingleton<ICommonInfo>(x => x.GetRequiredService<CommonInfoLinux>());
        services.AddSingleton<IAgentVersionInfo>(x => x.GetRequiredService<CommonInfoLinux>());
        services.AddSingleton<IFolderInfo>(x => x.GetRequiredService<CommonInfoLinux>());
        services.DeployLinux();
        services.AddSingleton<IFileOwnerChanger, LinuxFileOwnerChanger>();
        services.AddFileOwnerChangerBackgroundService();
        services.AddLinuxSwServices();
        services.AddSingleton<IUiOperation, UnixUiOperation>();
        services.AddSingleton<ITraySettingsActions, TrayIcon.UnixTraySettingsActions>();
        services.AddSingleton<ITrayHelpActions, TrayIcon.UnixTrayHelpActions>();
        services.AddSingleton<ITrayActions, TrayIcon.UnixTrayActions>();
    }
}
