/*
 * Unix tray action set that adds no behaviour of its own and passes its logger, settings and help
 * actions, service provider and UI operation straight to TrayActions.
 */
using System;
using Microsoft.Extensions.Logging;
using TA.Ui.Interfaces;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Unix.TrayIcon;

public class UnixTrayActions : TrayActions
{
    public UnixTrayActions(
        ILogger<UnixTrayActions> logger,
        ITraySettingsActions traySettingsActions,
        ITrayHelpActions trayHelpActions,
        IServiceProvider serviceProvider,
        IUiOperation uiOperation) : base(logger, traySettingsActions, trayHelpActions, serviceProvider, uiOperation)
    {
    }
}
