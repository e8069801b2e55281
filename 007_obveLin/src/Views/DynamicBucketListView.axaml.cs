/*
 * Avalonia user control whose layout comes from its paired XAML at construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class DynamicBucketListView : UserControl
{
    public DynamicBucketListView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the paired markup into this instance, so its controls exist only afterwards.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
