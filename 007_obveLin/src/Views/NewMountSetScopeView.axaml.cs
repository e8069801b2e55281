/*
 * Avalonia user control whose constructor builds its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class NewMountSetScopeView : UserControl
{
    public NewMountSetScopeView()
    {
        // Loads the paired XAML markup; without it the control stays empty.
        InitializeComponent();
    }
}
