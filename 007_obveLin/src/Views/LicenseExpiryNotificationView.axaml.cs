/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace obveLin.Views;

public partial class LicenseExpiryNotificationView : UserControl
{
    public LicenseExpiryNotificationView()
    {
        InitializeComponent();
    }
}
