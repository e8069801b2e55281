namespace TA.Ui.Window.TestWindows.Model;

/// <summary>
/// The step of the test window settings: constructor parameters first, then the view model's properties.
/// </summary>
public enum SettingsType
{
    Parameters,
    Properties
}
