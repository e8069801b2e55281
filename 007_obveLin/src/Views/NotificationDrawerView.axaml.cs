/*
 * Code-behind for a user control whose content is defined in markup.
 */
using Avalonia.Controls;
using obveLin.ViewModels;
using obveLin.Models;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class NotificationDrawerView : UserControl
{
    public NotificationDrawerView()
    {
        // Loads the declared markup; without it the control renders empty.
        this.InitializeComponent();
    }
}
