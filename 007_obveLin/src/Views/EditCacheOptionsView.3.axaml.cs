/*
 * Code-behind for an Avalonia user control; its constructor builds the XAML-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace obveLin.Views
{
    public partial class EditCacheOptionsView : UserControl
    {
        public EditCacheOptionsView()
        {
            InitializeComponent();
        }
    }
}
