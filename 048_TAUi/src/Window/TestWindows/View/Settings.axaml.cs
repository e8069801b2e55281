/*
 * Window whose content comes entirely from its paired markup file.
 */
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TestWindows.View;

public partial class Settings : BaseCustomWindow
{
    #region Ctor

    public Settings()
    {
        // Loads the markup; named controls exist only after this call.
        InitializeComponent();
    }

    #endregion
}
