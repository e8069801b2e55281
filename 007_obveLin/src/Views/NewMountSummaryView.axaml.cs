/*
 * Avalonia user control whose constructor builds its visual content from the paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class NewMountSummaryView : UserControl
{
    public NewMountSummaryView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Child controls declared in the markup exist only after this load has run.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
