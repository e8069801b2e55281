using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using obveLin.Services;
using obveLin.ViewModels;

namespace obveLin.Views;

/// <summary>
/// Debug-only tool for simulating background-process and user-error
/// notifications without a real daemon.
/// </summary>
public partial class NotificationSimulatorWindow : Window
{
    /// <summary>
    /// Parameterless constructor leaves DataContext unset, so every compiled binding stays empty
    /// and the buttons do nothing until a view model is assigned.
    /// </summary>
    public NotificationSimulatorWindow()
    {
        InitializeComponent();
    }

    public NotificationSimulatorWindow(INotificationService notifications)
    {
        InitializeComponent();
        // Each window builds its own view model over the shared notification service.
        DataContext = new NotificationSimulatorViewModel(notifications);
    }
}
