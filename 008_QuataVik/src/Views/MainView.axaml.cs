/*
 * Code-behind for an Avalonia user control whose layout is declared in paired markup.
 */
using Avalonia.Controls;

namespace QuataVik.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            // Loads the markup-defined controls; named controls are unusable until this runs.
            InitializeComponent();
        }

        private void OnCertificateSelectChange(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
