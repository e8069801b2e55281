using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Navigation;

namespace obveLin.ViewModels;

/// <summary>
/// The settings page the tray opens: the mounts table, the notifications drawer, and the licence
/// and report-issue dialogs.
/// </summary>
public partial class PreferencesViewModel : ViewModelBase
{
    public MountsViewModel Mounts { get; }
    public NotificationDrawerViewModel Notifications { get; }

    [ObservableProperty]
    private bool _isDrawerOpen;

    public PreferencesViewModel(INavigationManagerContainer navigationManagerContainer, MountsViewModel mounts, NotificationDrawerViewModel notifications)
        : base("PreferencesView", navigationManagerContainer)
    {
        Mounts = mounts;
        Notifications = notifications;
    }

    [RelayCommand]
    private void ToggleDrawer() => IsDrawerOpen = !IsDrawerOpen;

    [RelayCommand]
    private void OpenLicense() => NavigationManagerContainer.DialogNavigationManager.Navigate("LicenseView");

    [RelayCommand]
    private void ReportIssue() => NavigationManagerContainer.DialogNavigationManager.Navigate("ReportIssue");
}
