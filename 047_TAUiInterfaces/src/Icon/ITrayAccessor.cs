/*
 * Switches the tray icon on or off and appends terminal flag and master version.
 */
namespace TA.Ui.Interfaces.Icon;

public interface ITrayAccessor
{
    void AppendModeInfo(bool isTerminal, string masterVersion);
    
    void TurnOnTrayIcon();

    void TurnOffTrayIcon();
}
