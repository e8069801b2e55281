/*
 * Avalonia user control whose constructor loads its layout from XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views
{
    public partial class NewMountSelectProvidersView : UserControl
    {
        public NewMountSelectProvidersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills this control with content from its associated XAML.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
