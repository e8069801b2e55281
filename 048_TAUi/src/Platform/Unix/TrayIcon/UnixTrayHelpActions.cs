using System;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Unix.TrayIcon;

/// <summary>
/// Linux help actions: log folder, archive and service data as the base class does them.
/// </summary>
public class UnixTrayHelpActions : TrayHelpActions
{
    public UnixTrayHelpActions(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
