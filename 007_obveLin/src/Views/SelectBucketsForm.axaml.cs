using Avalonia.Controls;

namespace obveLin.Views;

/// <summary>The bucket form inside the new-mount scope step; DataContext is a NewMountSelectBucketsViewModel.</summary>
public partial class SelectBucketsForm : UserControl
{
    public SelectBucketsForm()
    {
        InitializeComponent();
    }
}
