/*
 * Avalonia user control whose content is defined entirely in its markup.
 */
using Avalonia.Controls;

namespace obveLin.Views;

public partial class EditMountView : UserControl
{
    public EditMountView()
    {
        // Builds the markup-defined controls; they don't exist before this call.
        InitializeComponent();
    }
}
