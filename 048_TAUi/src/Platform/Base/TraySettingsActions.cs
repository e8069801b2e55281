/*
 * Tray settings menu actions. Four of them only ask SwExplorer to open the matching URL, while
 * certificate installation and protocol switching are abstract, so each platform subclass must
 * supply them. Logger, configuration and explorer are resolved once in the constructor and shared
 * with subclasses.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Interfaces;

namespace TA.Ui.Platform.Base;

public abstract class TraySettingsActions : ITraySettingsActions
{
    protected readonly ILogger<TraySettingsActions> Logger;
    protected readonly ISwConfiguration SwConfiguration;
    protected readonly ISwExplorer SwExplorer;

    protected TraySettingsActions(IServiceProvider serviceProvider)
    {
        Logger = serviceProvider.GetRequiredService<ILogger<TraySettingsActions>>();
        SwConfiguration = serviceProvider.GetRequiredService<ISwConfiguration>();
        SwExplorer = serviceProvider.GetRequiredService<ISwExplorer>();
    }

    #region Abstract methods

    public abstract Task InstallCertificate();
    public abstract Task SwitchProtocol();

    #endregion

    public void SetupWorkplace()
    {
        SwExplorer.OpenSetupWorkplaceUrl();
    }

    public void AutoImportFilesInOnlineSprinter()
    {
        SwExplorer.OpenAutoImportFilesInOnlineSprinterUrl();
    }

    public void AutoSignDocs()
    {
        SwExplorer.OpenAutoSignDocsUrl();
    }

    public void SetupProxyServer()
    {
        SwExplorer.OpenSetupProxyServerUrl();
    }
}
