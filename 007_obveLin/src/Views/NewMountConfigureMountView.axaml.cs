/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace obveLin.Views;

public partial class NewMountConfigureMountView : UserControl
{
    public NewMountConfigureMountView()
    {
        // Builds the child controls declared in the paired .axaml file.
        InitializeComponent(); 
    }
}
