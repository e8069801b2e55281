/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class ImportCredentialsGlobalLicenseWarning : UserControl
{
    public ImportCredentialsGlobalLicenseWarning()
    {
        InitializeComponent();
    }
}
