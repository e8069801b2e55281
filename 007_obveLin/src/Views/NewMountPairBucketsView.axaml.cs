/*
 * Avalonia user control whose visual content comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class NewMountPairBucketsView : UserControl
{
    public NewMountPairBucketsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads that markup into this instance at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
