/*
 * Avalonia user control that loads its markup-defined layout when constructed.
 */
using Avalonia.Controls;

namespace obveLin.Views;

public partial class NewMountSelectBucketsView : UserControl
{
    public NewMountSelectBucketsView()
    {
        InitializeComponent();
    }
}
