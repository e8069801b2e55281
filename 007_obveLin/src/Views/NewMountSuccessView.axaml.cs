/*
 * Avalonia user control whose constructor loads its paired XAML markup, adding no behavior.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class NewMountSuccessView : UserControl
{
    public NewMountSuccessView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the control tree from the matching XAML at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
