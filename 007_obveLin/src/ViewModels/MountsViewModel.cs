using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// The mounts table: rows to tick, mount and unmount, and the start of the new-mount wizard.
/// </summary>
public partial class MountsViewModel : ViewModelBase
{
    public const string NewMountNavKey = "NewMountSelectBuckets";
    public const string PairBucketsNavKey = "NewMountPairBuckets";

    private readonly IQuaronexMountService _mountService;
    private readonly IQuaronexManagerInterop _interop;
    private NewMountPayLoad? _newMount;
    private NewMountSummaryViewModel? _summary;
    private string _bucketsStep = NewMountNavKey;

    public MountsViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexMountService mountService, IQuaronexManagerInterop interop)
        : base("MountsView", navigationManagerContainer)
    {
        _mountService = mountService;
        _interop = interop;
        Mounts.CollectionChanged += OnMountsChanged;
        foreach (var mount in Mounts) mount.PropertyChanged += OnMountChanged;
        navigationManagerContainer.DialogNavigationManager.ViewCleared += OnDialogCleared;
    }

    public ObservableCollection<QuaronexMount> Mounts => _mountService.MountsConfig.Mounts;

    public bool HasSelectedMounts => Mounts.Any(m => m.IsSelected);
    public bool CanUnmountSelected => Mounts.Any(m => m.IsSelected && m.Enabled && !m.InProgress);

    /// <summary>True when every row is ticked, false when none is, null in between.</summary>
    public bool? IsSelectAllStateChecked
    {
        get => Mounts.Count > 0 && Mounts.All(m => m.IsSelected) ? true : Mounts.Any(m => m.IsSelected) ? null : false;
        set
        {
            bool select = value ?? false;
            foreach (var mount in Mounts) mount.IsSelected = select;
        }
    }

    private void OnMountsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (QuaronexMount mount in e.NewItems ?? Array.Empty<QuaronexMount>()) mount.PropertyChanged += OnMountChanged;
        foreach (QuaronexMount mount in e.OldItems ?? Array.Empty<QuaronexMount>()) mount.PropertyChanged -= OnMountChanged;
        RaiseSelectionChanged();
    }

    private void OnMountChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(QuaronexMount.IsSelected) or nameof(QuaronexMount.Enabled) or nameof(QuaronexMount.InProgress))
            RaiseSelectionChanged();
    }

    private void RaiseSelectionChanged()
    {
        OnPropertyChanged(nameof(HasSelectedMounts));
        OnPropertyChanged(nameof(CanUnmountSelected));
        OnPropertyChanged(nameof(IsSelectAllStateChecked));
        MountSelectedCommand.NotifyCanExecuteChanged();
        UnmountSelectedCommand.NotifyCanExecuteChanged();
    }

    private bool CanMountSelected() => Mounts.Any(m => m.IsSelected && !m.Enabled && !m.InProgress);

    /// <summary>Enabling a mount starts it through the mount service.</summary>
    [RelayCommand(CanExecute = nameof(CanMountSelected))]
    private void MountSelected()
    {
        foreach (var mount in Mounts.Where(m => m.IsSelected && !m.Enabled && !m.InProgress).ToList()) mount.Enabled = true;
    }

    [RelayCommand(CanExecute = nameof(CanUnmountSelected))]
    private async Task UnmountSelected()
    {
        foreach (var mount in Mounts.Where(m => m.IsSelected && m.Enabled && !m.InProgress).ToList())
        {
            try
            {
                await _mountService.Unmount(mount);
            }
            catch (Exception e)
            {
                DisplayErrorIfFail(e, $"Unmounting \"{mount.MountName}\"");
            }
        }
    }

    /// <summary>Opens a mounted folder in the file manager (the rows' Open Mount link).</summary>
    [RelayCommand]
    private void OpenMount(QuaronexMount mount) => PathUtil.OpenPathInFileManager(mount.MountPath);

    /// <summary>Opens the edit dialog of a mount (the rows' Edit action).</summary>
    [RelayCommand]
    private void EditMount(QuaronexMount mount) => NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(EditMountViewModel.Key,
        new EditMountViewModel(NavigationManagerContainer, _mountService, mount, Ioc.Default.GetService<IFilesService>()));

    /// <summary>
    /// Opens the wizard: providers, their buckets (or, when they list none, pairing buckets by
    /// name), the mount's name, folder and options, its scope (all buckets or some), then a summary;
    /// creating it there adds the mount (mounted at once when asked) and shows success.
    /// </summary>
    [RelayCommand]
    private void CreateNewMount()
    {
        _interop.ReReadInstalledLicense();
        _newMount = new NewMountPayLoad();
        OpenProviders();
    }

    private void OpenProviders() => NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(NewMountSelectProvidersViewModel.Key,
        new NewMountSelectProvidersViewModel(NavigationManagerContainer, _newMount!, QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(_interop, "")));

    private void OnDialogCleared(object? sender, NavigationEventArgs e)
    {
        if (_newMount == null) return;
        var step = (string)e.NavigationKey;
        var forward = e.NavigationArg is NavArg.Forward;
        if (step == NewMountSelectProvidersViewModel.Key && forward)
        {
            var nothingListed = _newMount.SelectedProviderPairs.Count > 0 && _newMount.SelectedProviderPairs.All(p => p.Buckets.Count == 0);
            _bucketsStep = nothingListed ? PairBucketsNavKey : NewMountNavKey;
            OpenBucketsStep();
        }
        else if (step is NewMountNavKey or PairBucketsNavKey && e.NavigationArg is NavArg.Backward)
        {
            OpenProviders();
        }
        else if (step is NewMountNavKey or PairBucketsNavKey && forward)
        {
            NameNewMount(_newMount.Mount);
            NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(NewMountConfigureMountViewModel.StepKey,
                new NewMountConfigureMountViewModel(NavigationManagerContainer, _mountService, _newMount.Mount, Ioc.Default.GetService<IFilesService>()));
        }
        else if (step == NewMountConfigureMountViewModel.StepKey && e.NavigationArg is NavArg.Backward)
        {
            OpenBucketsStep();
        }
        else if (step == NewMountConfigureMountViewModel.StepKey && forward)
        {
            OpenScope();
        }
        else if (step == NewMountSetScopeViewModel.StepKey && e.NavigationArg is NavArg.Backward)
        {
            NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(NewMountConfigureMountViewModel.StepKey,
                new NewMountConfigureMountViewModel(NavigationManagerContainer, _mountService, _newMount.Mount, Ioc.Default.GetService<IFilesService>()));
        }
        else if (step == NewMountSetScopeViewModel.StepKey && forward)
        {
            _summary = new NewMountSummaryViewModel(NavigationManagerContainer, _newMount);
            NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(NewMountSummaryViewModel.StepKey, _summary);
        }
        else if (step == NewMountSummaryViewModel.StepKey && e.NavigationArg is NavArg.Backward)
        {
            OpenScope();
        }
        else if (step == NewMountSummaryViewModel.StepKey && forward)
        {
            // Enabling the added mount starts it through the mount service.
            Mounts.Add(_newMount.Mount);
            _mountService.SaveConfiguration();
            _newMount.Mount.Enabled = _summary?.EnableAfterCreation == true;
            _newMount = null;
            NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral("NewMountSuccess", new NewMountSuccessViewModel(NavigationManagerContainer));
        }
        else if (step is NewMountConfigureMountViewModel.StepKey or NewMountSetScopeViewModel.StepKey or NewMountSummaryViewModel.StepKey
                 or NewMountNavKey or PairBucketsNavKey or NewMountSelectProvidersViewModel.Key)
        {
            _newMount = null;
        }
    }

    private void OpenBucketsStep() => NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(_bucketsStep, _bucketsStep == NewMountNavKey
        ? new NewMountSelectBucketsViewModel(NewMountNavKey, NavigationManagerContainer, _newMount!)
        : new NewMountPairBucketsViewModel(PairBucketsNavKey, NavigationManagerContainer, _newMount!, _interop));

    private void OpenScope() => NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral(NewMountSetScopeViewModel.StepKey,
        new NewMountSetScopeViewModel(NavigationManagerContainer, _newMount!));

    /// <summary>A free name after the bucket ("cloud" for all providers) and a folder under ~/miraVio.</summary>
    private void NameNewMount(QuaronexMount mount)
    {
        var name = mount.CloudRootProtocolStyle.Length == 0 ? "cloud" : CloudPathUtil.BucketNameFromUri(mount.CloudRootProtocolStyle).Replace('/', '_');
        var baseName = name;
        for (int i = 2; Mounts.Any(m => m.MountName == name); i++) name = $"{baseName}-{i}";
        mount.MountName = name;
        mount.MountPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "miraVio", name);
    }
}
