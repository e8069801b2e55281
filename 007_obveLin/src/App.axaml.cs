using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using Egor92.MvvmNavigation.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.ViewModels;
using obveLin.Views;

namespace obveLin;

/// <summary>
/// Tray app: the services, the settings window with its pages and dialogs, the tray icon, then the
/// enabled mounts and the entitlement check.
/// </summary>
public partial class App : Application
{
    private EntitlementCheckService? _entitlementCheck;

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var window = new MainWindow();
            var services = Compose(window);
            Ioc.Default.ConfigureServices(services);
            RegisterViews(services);

            bool quitting = false;
            var mountService = services.GetRequiredService<QuaronexMountService>();
            var tray = new TrayIconViewModel("Tray", services.GetRequiredService<INavigationManagerContainer>(), mountService,
                services.GetRequiredService<MountConfigService>(),
                () =>
                {
                    quitting = true;
                    _entitlementCheck?.Dispose();
                    mountService.UnmountAllForShutdown();
                    desktop.Shutdown();
                },
                () =>
                {
                    window.Show();
                    window.Activate();
                });
            window.QuitCommand = tray.QuitApplicationCommand;
            // Closing the window leaves the app in the tray; Quit ends it.
            window.Closing += (_, e) =>
            {
                if (quitting) return;
                e.Cancel = true;
                window.Hide();
            };
            desktop.MainWindow = window;
            tray.OpenSettings();

            mountService.MountEnabledMounts().FireAndForget();
            _entitlementCheck = new EntitlementCheckService(services.GetRequiredService<IQuaronexManagerInterop>(), mountService);
            _entitlementCheck.Start();
            ShowLicenseExpiryReminder(services);
        }
        base.OnFrameworkInitializationCompleted();
    }

    private static ServiceProvider Compose(MainWindow window)
    {
        QuaronexService.CreateAppDirectories(Locations.DefaultMetadataCacheLocation, Locations.DefaultDiskCacheLocation);
        var collection = new ServiceCollection();
        collection.AddSingleton<INavigationManagerContainer>(new NavigationManagerContainer(
            new MainNavigationManager(window.MainFrame), new DialogNavigationManager(window.DialogFrame)));
        collection.AddSingleton(new MountConfigService(Locations.ConfigurationFilePath));
        collection.AddSingleton<IQuaronexManagerInterop>(_ => new QuaronexManagerInterop(null));
        collection.AddSingleton<IPlatformOperations>(_ => OperatingSystem.IsMacOS() ? new MacPlatformOperations() : new LinuxPlatformOperations());
        collection.AddSingleton<INotificationService>(new NotificationService(toasts: true));
        collection.AddSingleton(sp => new QuaronexMountService(sp.GetRequiredService<MountConfigService>(),
            sp.GetRequiredService<IPlatformOperations>(), sp.GetRequiredService<INotificationService>()));
        collection.AddSingleton<IQuaronexMountService>(sp => sp.GetRequiredService<QuaronexMountService>());
        collection.AddSingleton<IQuaronexService, QuaronexService>();
        collection.AddSingleton<IUrlOpenerService, UrlOpenerService>();
        collection.AddSingleton<ISystemInfoService, SystemInfoService>();
        collection.AddSingleton<IFilesService>(new FilesService(window));
        return collection.BuildServiceProvider();
    }

    private static void RegisterViews(IServiceProvider services)
    {
        var navigation = services.GetRequiredService<INavigationManagerContainer>();
        var interop = services.GetRequiredService<IQuaronexManagerInterop>();
        navigation.MainNavigationManager.Register("PreferencesView", () => new PreferencesView(), () =>
        {
            PreferencesViewModel? preferences = null;
            var drawer = new NotificationDrawerViewModel(services.GetRequiredService<INotificationService>(),
                services.GetRequiredService<IUrlOpenerService>(), () => preferences!.IsDrawerOpen = false);
            preferences = new PreferencesViewModel(navigation,
                new MountsViewModel(navigation, services.GetRequiredService<IQuaronexMountService>(), interop), drawer,
                services.GetRequiredService<IQuaronexMountService>());
            return preferences;
        });
        var dialogs = navigation.DialogNavigationManager;
        dialogs.Register("LicenseView", () => new LicenseView(), () => new LicenseViewModel(navigation, interop, services.GetRequiredService<IFilesService>()));
        dialogs.Register("EditCacheOptions", () => new Border { Background = Avalonia.Media.Brushes.White, Padding = new Thickness(24), Width = 640, Child = new EditCacheOptionsView() },
            () => new EditCacheOptionsViewModel(navigation, services.GetRequiredService<IQuaronexMountService>()));
        dialogs.Register("ImportCredentials", () => new ImportCredentialsView(), () => new ImportCredentialsViewModel(navigation, interop, services.GetRequiredService<IFilesService>()));
        dialogs.Register("ReportIssue", () => new ReportIssueView(), () => new ReportIssueViewModel(navigation, services.GetRequiredService<ISystemInfoService>()));
        dialogs.Register("ReportIssueSuccess", () => new ReportIssueSuccessView(), () => new ReportIssueSuccessViewModel(navigation, services.GetRequiredService<IUrlOpenerService>()));
        dialogs.Register(NewMountSelectProvidersViewModel.Key, () => new NewMountSelectProvidersView());
        dialogs.Register(MountsViewModel.NewMountNavKey, () => new NewMountSelectBucketsView());
        dialogs.Register(MountsViewModel.PairBucketsNavKey, () => new NewMountPairBucketsView());
        dialogs.Register(NewMountConfigureMountViewModel.StepKey, () => new NewMountConfigureMountView());
        dialogs.Register(NewMountSetScopeViewModel.StepKey, () => new NewMountSetScopeView());
        dialogs.Register(NewMountSummaryViewModel.StepKey, () => new NewMountSummaryView());
        dialogs.Register("NewMountSuccess", () => new NewMountSuccessView());
        dialogs.Register(EditMountViewModel.Key, () => new EditMountView());
        dialogs.Register("PairBucket", () => new PairBucketView(), () => new PairBucketViewModel(navigation, interop));
        dialogs.Register("LicenseExpiryNotification", () => new LicenseExpiryNotificationView());
    }

    /// <summary>
    /// Reminds of an installed licence that ends within 30 days or has ended, unless the reminder
    /// was put off.
    /// </summary>
    private static void ShowLicenseExpiryReminder(IServiceProvider services)
    {
        var interop = services.GetRequiredService<IQuaronexManagerInterop>();
        var license = interop.InstalledLicense;
        if (!license.Valid && !license.DataErrors.Any(e => e.SourceException is ExpiredLicenseException)) return;
        var status = interop.InstalledLicense.GetExpiryStatus();
        if (!status.ShouldRenew || !LicenseNotificationHelper.ShouldShowLicenseNotification(status)) return;
        var navigation = services.GetRequiredService<INavigationManagerContainer>();
        navigation.DialogNavigationManager.NavigateEphemeral("LicenseExpiryNotification",
            new LicenseExpiryNotificationViewModel("LicenseExpiryNotification", navigation, interop));
    }
}
