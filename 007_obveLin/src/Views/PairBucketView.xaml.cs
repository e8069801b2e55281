/*
 * A user control whose whole visual content comes from its associated XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class PairBucketView : UserControl
{
    public PairBucketView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds this control's child elements from its associated markup.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
