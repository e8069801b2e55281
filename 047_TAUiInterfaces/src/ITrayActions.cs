/*
 * Groups tray settings and help actions with test-window and app-close commands.
 */
namespace TA.Ui.Interfaces;

public interface ITrayActions
{
    ITraySettingsActions SettingsActions { get; }
    
    ITrayHelpActions HelpActions { get; }
    
    void TestWindows();
    
    void CloseApp();
}
