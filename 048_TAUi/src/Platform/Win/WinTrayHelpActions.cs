using System;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Win;

/// <summary>
/// Windows help actions: log folder, archive and service data as the base class does them.
/// </summary>
public class WinTrayHelpActions : TrayHelpActions
{
    public WinTrayHelpActions(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
