using Avalonia.Controls;

namespace obveLin.Views;

public partial class PreferencesView : UserControl
{
    public PreferencesView()
    {
        InitializeComponent();
    }
}
