using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;

namespace obveLin.ViewModels;

/// <summary>
/// First step of the new-mount wizard: the providers (credential files) to mount buckets from.
/// A provider none of whose buckets may mount (no licence) is greyed out and can't be chosen.
/// </summary>
public partial class NewMountSelectProvidersViewModel : ViewModelBase
{
    public const string Key = "NewMountSelectProviders";

    private readonly NewMountPayLoad _payload;

    public DynamicProviderListViewModel ProviderListViewModel { get; }

    public NewMountSelectProvidersViewModel(INavigationManagerContainer navigationManagerContainer, NewMountPayLoad payload, List<ProviderBucketPairs> providers)
        : base(Key, navigationManagerContainer)
    {
        _payload = payload;
        ProviderListViewModel = new DynamicProviderListViewModel(providers);
        ProviderListViewModel.SelectionChanged += () => NextCommand.NotifyCanExecuteChanged();
    }

    private bool CanNext() => ProviderListViewModel.Providers.Any(p => p.IsSelected);

    [RelayCommand(CanExecute = nameof(CanNext))]
    private void Next()
    {
        _payload.SelectedProviderPairs = ProviderListViewModel.Providers.Where(p => p.IsSelected).Select(p => p.Pairs).ToList();
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Forward);
    }

    [RelayCommand]
    private void Back() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Backward);

    [RelayCommand]
    private void AddNewCredentials() => NavigationManagerContainer.DialogNavigationManager.Navigate("ImportCredentials");
}

/// <summary>The providers as rows to tick.</summary>
public partial class DynamicProviderListViewModel : ObservableObject
{
    public ObservableCollection<ProviderItemViewModel> Providers { get; }
    public event Action? SelectionChanged;

    public DynamicProviderListViewModel(IEnumerable<ProviderBucketPairs> providers)
    {
        Providers = new(providers.Select(p => new ProviderItemViewModel(p)));
    }

    [RelayCommand]
    private void ToggleProvider(ProviderItemViewModel item)
    {
        if (item.Provider.IsGreyedOut) return;
        item.IsSelected = !item.IsSelected;
        SelectionChanged?.Invoke();
    }
}

/// <summary>What a provider row shows: its name, its kind of storage, and whether it may be chosen.</summary>
public record ProviderInfo(string Name, string Category, bool IsGreyedOut);

public partial class ProviderItemViewModel(ProviderBucketPairs pairs) : ObservableObject
{
    public ProviderBucketPairs Pairs { get; } = pairs;
    public ProviderInfo Provider { get; } = new(pairs.ProviderName, TextCredTypeToLongNameConverter.ToLongName(pairs.Type), !pairs.CanMount);

    [ObservableProperty]
    private bool _isSelected;
}

/// <summary>Last step of the wizard: the mount was created.</summary>
public partial class NewMountSuccessViewModel(INavigationManagerContainer navigationManagerContainer) : ViewModelBase("NewMountSuccess", navigationManagerContainer)
{
    [RelayCommand]
    private void Finish() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.OK);
}
