using System;
using Microsoft.Extensions.Logging;
using TA.Ui.Interfaces;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Win;

/// <summary>
/// Windows tray actions: all menu handling comes from the base class.
/// </summary>
public class WinTrayActions : TrayActions
{
    public WinTrayActions(
        ILogger<WinTrayActions> logger,
        ITraySettingsActions traySettingsActions,
        ITrayHelpActions trayHelpActions,
        IServiceProvider serviceProvider,
        IUiOperation uiOperation) : base(logger, traySettingsActions, trayHelpActions, serviceProvider, uiOperation)
    {
    }
}
