using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Views;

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

    private readonly IQuaronexMountService _mountService;

    public PreferencesViewModel(INavigationManagerContainer navigationManagerContainer, MountsViewModel mounts, NotificationDrawerViewModel notifications,
        IQuaronexMountService mountService)
        : base("PreferencesView", navigationManagerContainer)
    {
        Mounts = mounts;
        Notifications = notifications;
        _mountService = mountService;
    }

    /// <summary>
    /// Opens the cache dialog on the configured metadata and disk caches.
    /// </summary>
    [RelayCommand]
    private void ClearCaches()
    {
        var config = _mountService.MountsConfig;
        new ClearCachesDialog
        {
            DataContext = new ClearCachesDialogViewModel(config.MetadataCacheLocation, config.CacheOptions.DiskCacheLocation, config.CacheOptions.DiskCacheEnabled),
        }.Show();
    }

    [RelayCommand]
    private void ToggleDrawer() => IsDrawerOpen = !IsDrawerOpen;

    [RelayCommand]
    private void OpenLicense() => NavigationManagerContainer.DialogNavigationManager.Navigate("LicenseView");

    [RelayCommand]
    private void EditCacheOptions() => NavigationManagerContainer.DialogNavigationManager.Navigate("EditCacheOptions");

    [RelayCommand]
    private void ImportCredentials() => NavigationManagerContainer.DialogNavigationManager.Navigate("ImportCredentials");

    [RelayCommand]
    private void ReportIssue() => NavigationManagerContainer.DialogNavigationManager.Navigate("ReportIssue");
}
