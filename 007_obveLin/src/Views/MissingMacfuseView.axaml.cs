/*
 * Avalonia user control whose content comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class MissingMacfuseView : UserControl
{
    public MissingMacfuseView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads that markup into this instance at construction.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
