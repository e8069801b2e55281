/*
 * Avalonia user control whose visual content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class EditCacheOptionsView : UserControl
{
    public EditCacheOptionsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds this control's content from its XAML; without this call the view stays empty.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
