using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using obveLin.ViewModels;
using obveLin.Views;

namespace obveLin.Tests;

public class ScreenTests
{
    private static (Window Window, NavigationManagerContainer Navigation) Host()
    {
        var window = new MainWindow();
        var navigation = new NavigationManagerContainer(new MainNavigationManager(window.FindControl<ContentControl>("MainFrame")!),
            new DialogNavigationManager(window.FindControl<ContentControl>("DialogFrame")!));
        window.Show();
        return (window, navigation);
    }

    [AvaloniaFact]
    public void SettingsPageShowsTheMountsAndTheirSelectionDrivesMountAndUnmount()
    {
        var (window, navigation) = Host();
        var service = new MockQuaronexMountService();
        var a = new QuaronexMount { MountName = "a", MountPath = "/tmp/a", Enabled = true };
        var b = new QuaronexMount { MountName = "b", MountPath = "/tmp/b" };
        service.MountsConfig.Mounts.Add(a);
        service.MountsConfig.Mounts.Add(b);
        var mounts = new MountsViewModel(navigation, service, new MockQuaronexManagerInterop());
        navigation.MainNavigationManager.Register("PreferencesView", () => new PreferencesView(),
            () => new PreferencesViewModel(navigation, mounts, new NotificationDrawerViewModel(new NotificationService(), new UrlOpenerService()), service));

        navigation.MainNavigationManager.Navigate("PreferencesView");
        Assert.IsType<PreferencesView>(window.FindControl<ContentControl>("MainFrame")!.Content);

        Assert.False(mounts.HasSelectedMounts);
        a.IsSelected = true;
        Assert.Null(mounts.IsSelectAllStateChecked);
        Assert.True(mounts.CanUnmountSelected);
        Assert.False(mounts.MountSelectedCommand.CanExecute(null));

        mounts.IsSelectAllStateChecked = true;
        mounts.MountSelectedCommand.Execute(null);
        Assert.True(b.Enabled);
        mounts.UnmountSelectedCommand.Execute(null);
        Assert.Equal(2, service.UnmountCallCount);
    }

    [AvaloniaFact]
    public void MountRowsShowEachMountWithItsStateAndMountAndEditActions()
    {
        var (window, navigation) = Host();
        var service = new MockQuaronexMountService();
        var a = new QuaronexMount { MountName = "a", MountPath = "/tmp/a", Enabled = true, ReadOnly = true };
        var b = new QuaronexMount { MountName = "b", MountPath = "/tmp/b", CloudRoot = "/quaronex/s3/photos" };
        service.MountsConfig.Mounts.Add(a);
        service.MountsConfig.Mounts.Add(b);
        var mounts = new MountsViewModel(navigation, service, new MockQuaronexManagerInterop());
        navigation.MainNavigationManager.Register("MountsView", () => new MountsView(), () => mounts);
        navigation.DialogNavigationManager.Register(EditMountViewModel.Key, () => new EditMountView());
        navigation.MainNavigationManager.Navigate("MountsView");
        window.UpdateLayout();

        var rows = window.GetVisualDescendants().OfType<Grid>().Where(g => g.Name == "MountRow").ToList();
        Assert.Equal(2, rows.Count);
        string[] Texts(Grid row) => row.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text!).ToArray();
        Assert.Equal(["a", "Open Mount", "Read-Only", "POSIX Off", "Off", "Multi-cloud"], Texts(rows[0]));
        Assert.Equal(["b", "●", "Not mounted", "Read/Write", "POSIX Off", "Off", "s3://photos"], Texts(rows[1]));

        // The switch mounts and unmounts its row's mount.
        var toggle = rows[1].GetVisualDescendants().OfType<ToggleSwitch>().Single();
        Assert.False(toggle.IsChecked);
        toggle.IsChecked = true;
        Assert.True(b.Enabled);
        a.Enabled = false;
        Assert.False(rows[0].GetVisualDescendants().OfType<ToggleSwitch>().Single().IsChecked);

        // More actions → Edit Mount opens the edit dialog of that row's mount.
        var more = rows[1].GetVisualDescendants().OfType<Button>().Single(x => x.Name == "MoreActionsButton");
        more.Flyout!.ShowAt(more);
        var edit = ((MenuFlyout)more.Flyout).Items.OfType<MenuItem>().Single();
        edit.Command!.Execute(edit.CommandParameter);
        var dialog = Assert.IsType<EditMountView>(window.FindControl<ContentControl>("DialogFrame")!.Content);
        Assert.Equal("b", Assert.IsType<EditMountViewModel>(dialog.DataContext).MountName);
    }

    [AvaloniaFact]
    public async Task OpenMountHandsTheFileManagerAFolderWithASpaceAsOneArgument()
    {
        using var home = new ObveLinHome();
        var args = Path.Combine(home.Root, "args");
        var opener = Path.Combine(home.Root, "xdg-open");
        File.WriteAllText(opener, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{args}.part' && mv '{args}.part' '{args}'\n");
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", home.Root + Path.PathSeparator + path);
        try
        {
            var mounts = new MountsViewModel(Host().Navigation, new MockQuaronexMountService(), new MockQuaronexManagerInterop());
            mounts.OpenMountCommand.Execute(new QuaronexMount { MountName = "a", MountPath = "/tmp/my mounts/a" });
            for (var i = 0; i < 100 && !File.Exists(args); i++) await Task.Delay(50);
            Assert.Equal("/tmp/my mounts/a\n", File.ReadAllText(args));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [AvaloniaFact]
    public async Task TrayMenuOpensSettingsQuitsAndTogglesEachMount()
    {
        HeadlessApp.MountService.MountsConfig.Mounts.Clear();
        var mount = new QuaronexMount { MountName = "data", MountPath = "/tmp/data" };
        HeadlessApp.MountService.MountsConfig.Mounts.Add(mount);
        var (_, navigation) = Host();
        int shown = 0, quit = 0;
        var tray = new TrayIconViewModel("Tray", navigation, HeadlessApp.MountService, new MountConfigService(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")), () => quit++, () => shown++);
        navigation.MainNavigationManager.Register("PreferencesView", () => new ContentControl());
        // Off macOS the tray's menu is built at once: the Linux tray never asks for it.
        var menu = TrayIcon.GetIcons(Avalonia.Application.Current!)!.Last().Menu!;
        Assert.Equal(["-", "Mounts", "data", "-", "Open settings", "Quit"], menu.Items.OfType<NativeMenuItem>().Select(i => i.Header));

        tray.OpenSettingsCommand.Execute(null);
        Assert.Equal((1, "PreferencesView"), (shown, navigation.MainNavigationManager.Current));
        // No mount is up, so Quit needs no confirmation.
        await tray.QuitApplicationCommand.ExecuteAsync(null);
        Assert.Equal(1, quit);

        var item = Assert.Single(tray.EnabledMounts);
        Assert.Equal("data", item.Header);
        var open = item.Menu!.Items.OfType<NativeMenuItem>().First();
        var toggle = item.Menu.Items.OfType<NativeMenuItem>().Last();
        Assert.False(open.IsEnabled);
        Assert.Equal("Mount disabled", open.ToolTip);
        Assert.Equal("Mount", toggle.Header);

        toggle.Command!.Execute(null);

        Assert.True(mount.Enabled);
        Assert.Equal("Unmount", Assert.Single(tray.EnabledMounts).Menu!.Items.OfType<NativeMenuItem>().Last().Header);
    }

    [AvaloniaFact]
    public void NewMountWizardGreysOutProvidersWithoutALicence()
    {
        var (window, navigation) = Host();
        var interop = new MockQuaronexManagerInterop();
        interop.PairS3Bucket("data", "prod.s3c");
        var mounts = new MountsViewModel(navigation, new MockQuaronexMountService(), interop);
        navigation.DialogNavigationManager.Register(NewMountSelectProvidersViewModel.Key, () => new NewMountSelectProvidersView());

        mounts.CreateNewMountCommand.Execute(null);

        var step = Assert.IsType<NewMountSelectProvidersView>(window.FindControl<ContentControl>("DialogFrame")!.Content);
        var vm = Assert.IsType<NewMountSelectProvidersViewModel>(step.DataContext);
        var row = Assert.Single(vm.ProviderListViewModel.Providers);
        Assert.Equal(new ProviderInfo("prod", TextCredTypeToLongNameConverter.ToLongName("s3"), true), row.Provider);
        vm.ProviderListViewModel.ToggleProviderCommand.Execute(row);
        Assert.False(row.IsSelected);
        Assert.False(vm.NextCommand.CanExecute(null));
    }

    [AvaloniaFact]
    public void WizardStepsLeadFromProvidersToBucketsToANewMount()
    {
        var (window, navigation) = Host();
        var interop = new MockQuaronexManagerInterop();
        interop.PairS3Bucket("data", "prod.s3c");
        var service = new MockQuaronexMountService();
        var mounts = new MountsViewModel(navigation, service, interop);
        var dialogs = navigation.DialogNavigationManager;
        dialogs.Register(NewMountSelectProvidersViewModel.Key, () => new NewMountSelectProvidersView());
        dialogs.Register(MountsViewModel.NewMountNavKey, () => new NewMountSelectBucketsView());
        dialogs.Register(NewMountConfigureMountViewModel.StepKey, () => new NewMountConfigureMountView());
        dialogs.Register(NewMountSetScopeViewModel.StepKey, () => new NewMountSetScopeView());
        dialogs.Register(NewMountSummaryViewModel.StepKey, () => new NewMountSummaryView());
        dialogs.Register("NewMountSuccess", () => new NewMountSuccessView());
        mounts.CreateNewMountCommand.Execute(null);

        // Each step clears itself with Forward or Backward when its buttons are pressed.
        dialogs.ClearView(NavArg.Forward);
        Assert.Equal(MountsViewModel.NewMountNavKey, dialogs.Current);
        dialogs.ClearView(NavArg.Backward);
        Assert.Equal(NewMountSelectProvidersViewModel.Key, dialogs.Current);
        dialogs.ClearView(NavArg.Forward);
        dialogs.ClearView(NavArg.Forward);
        var configure = Assert.IsType<NewMountConfigureMountViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Equal("cloud", configure.MountName);
        configure.MountPath = Path.GetTempPath();
        Assert.True(configure.IsMountPathInUse);
        configure.MountPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Assert.False(configure.IsMountPathInUse);
        configure.MountName = "team";
        configure.IsReadOnly = true;
        configure.NextCommand.Execute(null);
        // Without a licence the bucket can't be mounted: the scope step offers none and stays.
        var scope = Assert.IsType<NewMountSetScopeViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Empty(scope.AvailableBuckets);
        Assert.False(scope.NextCommand.CanExecute(null));
        dialogs.ClearView(NavArg.Forward);
        var summary = Assert.IsType<NewMountSummaryViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Equal("team", summary.Wizard.Mount.Name);
        Assert.Equal("All buckets", summary.BucketCountLabel);
        summary.EnableAfterCreation = false;
        summary.CreateMountCommand.Execute(null);

        Assert.Equal("NewMountSuccess", dialogs.Current);
        var mount = Assert.Single(service.MountsConfig.Mounts);
        Assert.Equal("team", mount.MountName);
        Assert.True(mount.ReadOnly);
        Assert.False(mount.Enabled);
    }

    [AvaloniaFact]
    public async Task ProvidersWithoutBucketsLeadToPairingAndTheScopeMountsAllOrTheTickedBuckets()
    {
        var (window, navigation) = Host();
        var interop = new MockQuaronexManagerInterop();
        interop.PairS3Bucket("data", "team.s3c");
        interop.ImportCredentialFile("prod.s3c", out _, out _);
        interop.ImportCredentialFile("other.gsc", out _, out _);
        var mounts = new MountsViewModel(navigation, new MockQuaronexMountService(), interop);
        var dialogs = navigation.DialogNavigationManager;
        dialogs.Register(NewMountSelectProvidersViewModel.Key, () => new NewMountSelectProvidersView());
        dialogs.Register(MountsViewModel.PairBucketsNavKey, () => new NewMountPairBucketsView());
        mounts.CreateNewMountCommand.Execute(null);
        // Imported credentials with no pairing are offered as providers with no bucket.
        var providers = Assert.IsType<NewMountSelectProvidersViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Equal([("other", "gs", 0), ("prod", "s3", 0), ("team", "s3", 1)],
            providers.ProviderListViewModel.Providers.Select(p => (p.Pairs.ProviderName, p.Pairs.Type, p.Pairs.Buckets.Count)));
        providers.ProviderListViewModel.ToggleProviderCommand.Execute(providers.ProviderListViewModel.Providers[1]);
        providers.NextCommand.Execute(null);

        // The provider lists no bucket: the pair step names one, paired through the back end.
        var pair = Assert.IsType<NewMountPairBucketsViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Equal(MountsViewModel.PairBucketsNavKey, dialogs.Current);
        pair.FilterBucket = "bad name";
        Assert.False(pair.PairBucketCommand.CanExecute(null));
        pair.FilterBucket = "photos";
        await pair.PairBucketCommand.ExecuteAsync(null);
        Assert.True(pair.ContinueCommand.CanExecute(null));
        Assert.Equal(("s3://photos", "prod.s3c"), (interop.CredentialsListing.Pairings.Last().BucketName, interop.CredentialsListing.Pairings.Last().CredentialFile));

        // The scope step, given buckets the licence lets mount, over the view model directly.
        var payload = new NewMountPayLoad { SelectedProviderPairs = [new ProviderBucketPairs("prod", "s3",
            [new BucketInfo { Name = "a", CanMount = true }, new BucketInfo { Name = "b", CanMount = true }, new BucketInfo { Name = "c" }])] };
        var scope = new NewMountSetScopeViewModel(Host().Navigation, payload);
        Assert.Equal(["a", "b"], scope.AvailableBuckets.Select(b => b.BucketName));
        scope.NextCommand.Execute(null);
        Assert.Equal(("/quaronex/s3/", 0), (payload.Mount.CloudRoot, payload.Mount.FilteredBuckets.Count));

        scope.SelectSpecificBucketsCommand.Execute(null);
        Assert.False(scope.NextCommand.CanExecute(null));
        scope.SelectBucketsViewModel.BucketListVM.SourceItems.Items.Single(b => b.BucketName == "b").IsSelected = true;
        scope.NextCommand.Execute(null);
        Assert.Equal("/quaronex/s3/b", payload.Mount.CloudRoot);
        Assert.Equal(["b"], payload.Mount.FilteredBuckets.Single().BucketNames);
    }

    [AvaloniaFact]
    public async Task LicenceActivationIsRefusedAndTheDialogStays()
    {
        using var home = new ObveLinHome();
        var (window, navigation) = Host();
        var license = new LicenseViewModel(navigation, new QuaronexManagerInterop(null), null);
        navigation.DialogNavigationManager.Register("LicenseView", () => new LicenseView(), () => license);
        navigation.DialogNavigationManager.Navigate("LicenseView");
        Assert.False(license.ActivateCommand.CanExecute(null));

        license.LicenseText = "AAAA-BBBB-CCCC";
        await license.ActivateCommand.ExecuteAsync(null);

        Assert.Equal("LicenseView", navigation.DialogNavigationManager.Current);
        Assert.Equal("Not installed", license.LicenseStatus);
        Assert.False(File.Exists(Locations.LicenseFile));
    }

    [AvaloniaFact]
    public void NotificationsDrawerFoldsRepeatedErrorsAndDismissesThem()
    {
        var notifications = new NotificationService();
        var drawer = new NotificationDrawerViewModel(notifications, new UrlOpenerService());
        var window = new Window { Content = new NotificationDrawerView { DataContext = drawer } };
        window.Show();

        notifications.ReportError("Mount", new Exception("Mount A failed\nstderr text"), "background-error:mount", "a");
        notifications.ReportError("Mount", new Exception("Mount A failed again"), "background-error:mount", "a");
        notifications.ReportError("Mount", new Exception("Mount B failed"), "background-error:mount", "b");

        Assert.True(drawer.HasNotifications);
        Assert.Equal(2, drawer.Notifications.Count);
        var folded = drawer.Notifications.Single(n => n.Subject == "a");
        Assert.Equal(2, folded.OccurrenceCount);
        Assert.Equal("Mount A failed again", folded.Message);
        Assert.Equal(2, ((ErrorNotificationPayload)folded.Payload!).Occurrences.Count);

        notifications.Dismiss("background-error:mount", "b");
        drawer.DismissNotificationCommand.Execute(folded.Id);
        Assert.False(drawer.HasNotifications);
    }

    [AvaloniaFact]
    public void ErrorDialogShowsTheStderrLineAndOffersTheRecovery()
    {
        bool recovered = false;
        var e = new MountMightBeInUseException("miravio exit code 1 failed comparison.\n\nStdout:  \n\nStderr: device busy\nmore", new RecoveryOption(() => recovered = true, "Force unmount"));
        var dialog = new CustomErrorDialog("Unmount", e);
        dialog.Show();
        var model = Assert.IsType<CustomErrorDialogModel>(dialog.DataContext);

        Assert.Equal("device busy", model.Summary);
        Assert.True(model.HasDetails);
        Assert.Equal("Force unmount", model.RecoveryTitle);
        model.RecoveryCommand.Execute(null);
        Assert.True(recovered);
    }

    [AvaloniaFact]
    public async Task ReportIssueSuccessPageTellsWhereTheReportIs()
    {
        var (window, navigation) = Host();
        navigation.DialogNavigationManager.Register("ReportIssueSuccess", () => new ReportIssueSuccessView(),
            () => new ReportIssueSuccessViewModel(navigation, new UrlOpenerService()));

        navigation.DialogNavigationManager.Navigate("ReportIssueSuccess", new Dictionary<string, string>
        {
            ["title"] = "Mount fails", ["steps"] = "Enable it", ["path"] = "/tmp/reports/report.zip",
        });

        var vm = Assert.IsType<ReportIssueSuccessViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.Equal("report.zip", vm.ReportFileName);
        vm.FinishCommand.Execute(null);
        Assert.Null(navigation.DialogNavigationManager.Current);
        await Task.CompletedTask;
    }
}

public class CacheDialogTests
{
    [AvaloniaFact]
    public async Task PinnedTreeListsThePinsAndUnpinnedCacheClears()
    {
        using var home = new ObveLinHome();
        var cache = Path.Combine(home.Root, "disk-cache");
        var metadata = Path.Combine(home.Root, "metadata");
        Directory.CreateDirectory(Path.Combine(cache, "blocks"));
        Directory.CreateDirectory(metadata);
        File.WriteAllText(Path.Combine(metadata, "entry"), "m");
        File.WriteAllText(Path.Combine(cache, "blocks", "a"), "x");
        File.WriteAllText(Path.Combine(cache, "pinned.tsv"), "file\ts3://data/docs/a.txt\t1536\tcomplete\nfile\ts3://data/b.txt\t10\tpending\n");
        var vm = new ClearCachesDialogViewModel(metadata, cache, diskCacheEnabled: true);
        new ClearCachesDialog { DataContext = vm }.Show();

        await vm.ShowPinnedSelectionCommand.ExecuteAsync(null);
        var bucket = Assert.Single(vm.PinnedTreeRoots);
        bucket.IsChecked = true;
        Assert.Equal(["s3://data/b.txt", "s3://data/docs/a.txt"], bucket.GetCheckedUris().Order());
        Assert.Equal(PinnedFileStatus.Partial, bucket.AggregateStatus);

        await vm.ClearUnpinnedDiskCacheCommand.ExecuteAsync(null);
        await vm.ClearMetadataCacheCommand.ExecuteAsync(null);
        Assert.False(vm.HasError, vm.StatusMessage);
        Assert.False(Directory.Exists(Path.Combine(cache, "blocks")));
        Assert.Empty(Directory.GetFileSystemEntries(metadata));
        Assert.True(File.Exists(Path.Combine(cache, "pinned.tsv")));
    }

    [AvaloniaFact]
    public async Task UnpinningAFolderListedAfterAFileInsideItRemovesTheFolderPin()
    {
        using var home = new ObveLinHome();
        var cache = Path.Combine(home.Root, "disk-cache");
        Directory.CreateDirectory(cache);
        File.WriteAllText(Path.Combine(cache, "pinned.tsv"), "file\ts3://data/docs/a.txt\t1536\tcomplete\ndir\ts3://data/docs/\t2048\tcomplete\n");
        var vm = new ClearCachesDialogViewModel(Path.Combine(home.Root, "metadata"), cache, diskCacheEnabled: true);
        new ClearCachesDialog { DataContext = vm }.Show();

        await vm.ShowPinnedSelectionCommand.ExecuteAsync(null);
        Assert.Single(Assert.Single(vm.PinnedTreeRoots).Children).IsChecked = true;
        await vm.UnpinSelectedCommand.ExecuteAsync(null);

        Assert.False(vm.HasError, vm.StatusMessage);
        Assert.Equal("file\ts3://data/docs/a.txt\t1536\tcomplete\n", File.ReadAllText(Path.Combine(cache, "pinned.tsv")));
    }
}

public class CredentialsScreenTests
{
    [AvaloniaFact]
    public void ImportedCredentialFileIsListedAndOtherFilesAreRefused()
    {
        using var home = new ObveLinHome();
        var window = new MainWindow();
        var navigation = new NavigationManagerContainer(new MainNavigationManager(window.FindControl<ContentControl>("MainFrame")!),
            new DialogNavigationManager(window.FindControl<ContentControl>("DialogFrame")!));
        window.Show();
        var vm = new ImportCredentialsViewModel(navigation, new QuaronexManagerInterop(null), null);
        navigation.DialogNavigationManager.Register("ImportCredentials", () => new ImportCredentialsView(), () => vm);
        navigation.DialogNavigationManager.Navigate("ImportCredentials");
        var good = Path.Combine(home.Root, "prod.s3c");
        var bad = Path.Combine(home.Root, "notes.txt");
        File.WriteAllText(good, "[default]\n");
        File.WriteAllText(bad, "x");

        vm.Import(good);
        vm.Import(bad);

        var credential = Assert.Single(vm.Credentials);
        Assert.Equal("prod.s3c", credential.FileName);
        Assert.Equal("s3", credential.Type);
        Assert.True(vm.ShowGlobalLicenseWarning);
    }
}

public class CacheOptionsScreenTests
{
    [AvaloniaFact]
    public void CacheSizeAndEnvironmentVariablesAreValidatedAndSaved()
    {
        var service = new MockQuaronexMountService();
        service.MountsConfig.CustomEnvVars = new() { ["QUARONEX_OPTIONS"] = "-x", ["OLD"] = "1" };
        var vm = new EditCacheOptionsViewModel(null!, service);
        new Window { Content = new EditCacheOptionsView { DataContext = vm } }.Show();
        Assert.Equal(["QUARONEX_OPTIONS", "OLD", ""], vm.CustomEnvVars.Select(o => o.Key));

        vm.BlockStorageCacheSize = "lots";
        Assert.True(vm.HasErrors);
        Assert.Equal(10240, service.MountsConfig.CacheOptions.DiskCacheSizeMB);
        vm.BlockStorageCacheSize = "2048";
        Assert.Equal(2048, service.MountsConfig.CacheOptions.DiskCacheSizeMB);

        vm.CustomEnvVars[^1].Key = "BAD-NAME";
        Assert.DoesNotContain("BAD-NAME", service.MountsConfig.CustomEnvVars.Keys);
        vm.CustomEnvVars[^2].Key = "NEW_VAR";
        vm.CustomEnvVars[^2].Value = "2";
        vm.RemoveCustomEnvVarCommand.Execute(vm.CustomEnvVars[1]);
        vm.RemoveCustomEnvVarCommand.Execute(vm.CustomEnvVars[0]);

        Assert.Equal(new Dictionary<string, string> { ["QUARONEX_OPTIONS"] = "-x", ["NEW_VAR"] = "2" }, service.MountsConfig.CustomEnvVars);
    }
}

public class ReportIssueScreenTests
{
    [AvaloniaFact]
    public async Task ReportZipHoldsTheReportSystemInfoLogAndConfig()
    {
        using var home = new ObveLinHome();
        Logger.Log("report test line");
        File.WriteAllText(Locations.ConfigurationFilePath, "{}");
        var vm = new ReportIssueViewModel(null!, new SystemInfoService()) { Title = "Mount fails", StepsToReproduce = "Enable it" };
        new Window { Content = new ReportIssueView { DataContext = vm } }.Show();
        await vm.LoadSystemInfoTask;

        var zip = await vm.generateReportInternalAsync();

        using var archive = System.IO.Compression.ZipFile.OpenRead(zip);
        Assert.Superset(new HashSet<string> { "issue_report.txt", "system_info.txt", "config.json" }, archive.Entries.Select(e => e.FullName).ToHashSet());
        using var report = new StreamReader(archive.GetEntry("issue_report.txt")!.Open());
        Assert.Contains("Mount fails", report.ReadToEnd());
    }
}

public class EditMountScreenTests
{
    [AvaloniaFact]
    public void EditMountChecksItsValuesAndWritesThemIntoTheMount()
    {
        var window = new MainWindow();
        var navigation = new NavigationManagerContainer(new MainNavigationManager(window.FindControl<ContentControl>("MainFrame")!),
            new DialogNavigationManager(window.FindControl<ContentControl>("DialogFrame")!));
        window.Show();
        var service = new MockQuaronexMountService();
        var mount = new QuaronexMount { MountName = "data", MountPath = "/tmp/data", CloudRoot = "/quaronex/s3/data/reports" };
        service.MountsConfig.Mounts.Add(mount);
        service.MountsConfig.Mounts.Add(new QuaronexMount { MountName = "other", MountPath = "/tmp/other" });
        navigation.DialogNavigationManager.Register(EditMountViewModel.Key, () => new EditMountView());
        new MountsViewModel(navigation, service, new MockQuaronexManagerInterop()).EditMountCommand.Execute(mount);
        var vm = Assert.IsType<EditMountViewModel>(((Control)window.FindControl<ContentControl>("DialogFrame")!.Content!).DataContext);
        Assert.True(vm.ShowKeyPrefix);
        Assert.Equal("reports", vm.KeyPrefix);

        vm.KeyPrefix = "../secret";
        vm.SaveCommand.Execute(null);
        Assert.True(vm.HasKeyPrefixError);
        vm.KeyPrefix = "2024";
        vm.MountName = "OTHER";
        vm.SaveCommand.Execute(null);
        Assert.Equal("data", mount.MountName);

        vm.MountName = "data-2024";
        vm.IsReadOnly = true;
        vm.SaveCommand.Execute(null);

        Assert.Equal("data-2024", mount.MountName);
        Assert.Equal("/quaronex/s3/data/2024", mount.CloudRoot);
        Assert.True(mount.ReadOnly);
        Assert.Null(navigation.DialogNavigationManager.Current);
    }
}

public class PairBucketScreenTests
{
    [AvaloniaFact]
    public async Task BucketsArePairedWithTheChosenAccess()
    {
        using var home = new ObveLinHome();
        var window = new MainWindow();
        var navigation = new NavigationManagerContainer(new MainNavigationManager(window.FindControl<ContentControl>("MainFrame")!),
            new DialogNavigationManager(window.FindControl<ContentControl>("DialogFrame")!));
        window.Show();
        var interop = new QuaronexManagerInterop(null);
        File.WriteAllText(Path.Combine(home.Root, "prod.s3c"), "[default]\n");
        interop.ImportCredentialFile(Path.Combine(home.Root, "prod.s3c"), out _, out _);
        var vm = new PairBucketViewModel(navigation, interop);
        navigation.DialogNavigationManager.Register("PairBucket", () => new PairBucketView(), () => vm);
        navigation.DialogNavigationManager.Navigate("PairBucket");

        Assert.Equal(["prod.s3c"], vm.CredentialsFiles);
        await vm.PairBucketCommand.ExecuteAsync(null);
        Assert.Empty(interop.ReadCredentialsAndPairings().Pairings);

        vm.AzureBucketName = "data";
        vm.SelectedCredentialsType = PairBucketViewModel.FileCredentials;
        vm.SelectedCredentialsFile = "prod.s3c";
        await vm.PairBucketCommand.ExecuteAsync(null);
        vm.SelectedCloudProvider = "Azure";
        Assert.Empty(vm.CredentialsFiles);
        Assert.Contains(PairBucketViewModel.SasCredentials, vm.CredentialsTypes);
        vm.AzureAccountName = "acct";
        vm.AzureBucketName = "box";
        vm.SelectedCredentialsType = PairBucketViewModel.SasCredentials;
        vm.SharedAccessSignature = "sv=1&sig=x";
        await vm.PairBucketCommand.ExecuteAsync(null);

        var pairings = interop.ReadCredentialsAndPairings().Pairings.Select(p => (p.BucketName, p.CredentialFile)).ToList();
        Assert.Equal([("az://acct/box", "sv=1&sig=x"), ("s3://data", "prod.s3c")], pairings);
    }
}

public class LicenseReminderScreenTests
{
    [AvaloniaFact]
    public void ExpiredLicenceReminderOffersRenewalAndCloses()
    {
        var window = new MainWindow();
        var navigation = new NavigationManagerContainer(new MainNavigationManager(window.FindControl<ContentControl>("MainFrame")!),
            new DialogNavigationManager(window.FindControl<ContentControl>("DialogFrame")!));
        window.Show();
        navigation.DialogNavigationManager.Register("LicenseExpiryNotification", () => new LicenseExpiryNotificationView());
        // The test double's licence has no expiry time, so it reads as expired.
        var vm = new LicenseExpiryNotificationViewModel("LicenseExpiryNotification", navigation, new MockQuaronexManagerInterop());
        navigation.DialogNavigationManager.NavigateEphemeral("LicenseExpiryNotification", vm);

        Assert.Equal("Object Mount License Expired", vm.Title);
        var view = (Control)window.FindControl<ContentControl>("DialogFrame")!.Content!;
        Assert.All(Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(view).OfType<Button>(), b => Assert.NotNull(b.Command));
        Assert.Equal("Renew License", vm.SecondaryButtonText);
        vm.handleSecondaryActionCommand.Execute(null);
        Assert.Null(navigation.DialogNavigationManager.Current);
    }
}
