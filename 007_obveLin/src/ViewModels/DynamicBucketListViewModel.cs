using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DynamicData;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.ViewModels.Misc;

namespace obveLin.ViewModels;

/// <summary>
/// The buckets of the chosen providers as a list the wizard filters and ticks. SourceItems holds
/// every bucket; Buckets the rows the filter lets through.
/// </summary>
public partial class DynamicBucketListViewModel : ViewModelBase
{
    private readonly Func<FilterableBucket, bool> _filter;
    private readonly bool _selectedByDefault;

    public SourceCache<FilterableBucket, string> SourceItems { get; } = new(b => b.ProviderName + "\n" + b.BucketName);
    public ObservableCollection<BucketItemViewModel> Buckets { get; } = [];
    public bool IsMultiSelectMode { get; }

    public IEnumerable<FilterableBucket> SelectedItems => SourceItems.Items.Where(b => b.IsSelected);

    public DynamicBucketListViewModel(string navKey, INavigationManagerContainer navigationManagerContainer,
        List<ProviderBucketPairs> providerBucketPairs, bool selectedByDefault, Func<FilterableBucket, bool> filter, bool isMultiSelectMode)
        : base(navKey, navigationManagerContainer)
    {
        _filter = filter;
        _selectedByDefault = selectedByDefault;
        IsMultiSelectMode = isMultiSelectMode;
        AddItemsNoUpdate(providerBucketPairs);
    }

    /// <summary>Drops the buckets of providers that are no longer chosen.</summary>
    public void FilterTo(List<ProviderBucketPairs> providerBucketPairs)
    {
        var providers = providerBucketPairs.Select(p => p.ProviderName).ToHashSet(StringComparer.Ordinal);
        SourceItems.Remove(SourceItems.Items.Where(b => !providers.Contains(b.ProviderName)).ToList());
        Refresh();
    }

    /// <summary>Adds the buckets not listed yet; ticks already given are kept.</summary>
    public void AddItemsNoUpdate(List<ProviderBucketPairs> providerBucketPairs)
    {
        foreach (var pair in providerBucketPairs)
        {
            foreach (var bucket in pair.Buckets)
            {
                var item = new FilterableBucket
                {
                    ProviderName = pair.ProviderName,
                    BucketName = bucket.Name,
                    Type = string.IsNullOrEmpty(bucket.Type) ? pair.Type : bucket.Type,
                    HasLicense = bucket.Licensed,
                    LicenseType = bucket.LicenseType,
                    LicenseExpiresAt = bucket.LicenseExpiresAt,
                    LicenseExpired = bucket.LicenseExpired,
                    LicenseWarning = bucket.LicenseWarning,
                    LicenseCheckError = bucket.LicenseCheckError,
                    CanMount = bucket.CanMount,
                };
                item.IsSelected = _selectedByDefault && item.CanSelect;
                AddToList(item, refresh: false);
            }
        }
        Refresh();
    }

    public void AddToList(FilterableBucket bucket) => AddToList(bucket, refresh: true);

    private void AddToList(FilterableBucket bucket, bool refresh)
    {
        if (SourceItems.Lookup(bucket.ProviderName + "\n" + bucket.BucketName).HasValue) return;
        // A tick changes the item, which the cache reports as an update of that item.
        bucket.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(FilterableBucket.IsSelected)) SourceItems.AddOrUpdate(bucket);
        };
        SourceItems.AddOrUpdate(bucket);
        if (refresh) Refresh();
    }

    /// <summary>Re-applies the filter to the rows shown.</summary>
    public void Refresh()
    {
        Buckets.Clear();
        foreach (var bucket in SourceItems.Items.Where(_filter).Order())
        {
            Buckets.Add(new BucketItemViewModel(bucket));
        }
    }

    [RelayCommand]
    private void ToggleBucketSelection(BucketItemViewModel item)
    {
        if (item.IsAccessible) item.IsSelected = !item.IsSelected;
    }

    [RelayCommand]
    private void SelectAll()
    {
        foreach (var item in Buckets.Where(b => b.IsAccessible)) item.IsSelected = true;
    }

    [RelayCommand]
    private void DeselectAll()
    {
        foreach (var item in Buckets) item.IsSelected = false;
    }
}

/// <summary>
/// One bucket row: its name, provider, tick and licence state.
/// </summary>
public partial class BucketItemViewModel : ObservableObject
{
    public FilterableBucket Bucket { get; }

    public BucketItemViewModel(FilterableBucket bucket)
    {
        Bucket = bucket;
        bucket.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(FilterableBucket.IsSelected)) OnPropertyChanged(nameof(IsSelected));
        };
    }

    public string Name => Bucket.BucketName;
    public string Region => Bucket.ProviderName;
    public bool IsAccessible => Bucket.CanSelect;
    public string StatusText => Bucket.LicenseWarning;
    public string StatusTooltip => Bucket.LicenseCheckError;

    public bool IsSelected
    {
        get => Bucket.IsSelected;
        set => Bucket.IsSelected = value;
    }
}
