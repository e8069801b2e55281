/*
 * Tray icon contract extending ITrayAccessor with removal, tooltip updates and service provider
 * setup.
 */
using System;

namespace TA.Ui.Interfaces.Icon;

public interface INotifyIcon : ITrayAccessor
{
    void Remove();
    
    void UpdateToolTip(string text);

    void InitServiceCollection(IServiceProvider serviceProvider);
}
