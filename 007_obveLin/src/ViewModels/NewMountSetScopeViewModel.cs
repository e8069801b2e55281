using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DynamicData;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Util;
using obveLin.ViewModels.Misc;

namespace obveLin.ViewModels;

/// <summary>
/// The wizard's scope step: one mount over all the chosen providers' buckets, or the buckets ticked
/// in the form it holds (<see cref="SelectBucketsViewModel"/>).
/// </summary>
public partial class NewMountSetScopeViewModel : ViewModelBase
{
    public const string StepKey = "NewMountSetScope";

    private readonly NewMountPayLoad _payload;

    /// <summary>The bucket form; it lists the payload's buckets whenever this step is shown.</summary>
    public NewMountSelectBucketsViewModel SelectBucketsViewModel { get; }

    /// <summary>The buckets the licence lets this mount hold.</summary>
    public List<FilterableBucket> AvailableBuckets => SelectBucketsViewModel.BucketListVM.SourceItems.Items.Where(b => b.CanSelect).ToList();
    public string BucketCountLabel => AvailableBuckets.Count == 1 ? "bucket" : "buckets";
    public bool IsLoadingBuckets => false;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private bool _isMountAllSelected = true;

    public NewMountSetScopeViewModel(INavigationManagerContainer navigationManagerContainer, NewMountPayLoad payload)
        : base(StepKey, navigationManagerContainer)
    {
        _payload = payload;
        SelectBucketsViewModel = new ScopeBucketList(navigationManagerContainer, payload);
        SelectBucketsViewModel.BucketListVM.SourceItems.Connect().Subscribe(_ =>
        {
            OnPropertyChanged(nameof(AvailableBuckets));
            OnPropertyChanged(nameof(BucketCountLabel));
            NextCommand.NotifyCanExecuteChanged();
        });
    }

    [RelayCommand]
    private void MountAllBuckets() => IsMountAllSelected = true;

    [RelayCommand]
    private void SelectSpecificBuckets() => IsMountAllSelected = false;

    private bool CanNext() => IsMountAllSelected ? AvailableBuckets.Count > 0 : SelectBucketsViewModel.CanContinue();

    /// <summary>
    /// All buckets: the mount's root is the one the buckets share and it filters none; specific
    /// buckets: the form writes the root and the filter from the ticked ones.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanNext))]
    private void Next()
    {
        if (IsMountAllSelected)
        {
            _payload.Mount.CloudRoot = AvailableBuckets.Select(b => b.BucketPath).Aggregate(PathUtil.PathCommonPrefix);
            _payload.Mount.FilteredBuckets = [];
        }
        else
        {
            SelectBucketsViewModel.ContinueCommand.Execute(null);
        }
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Forward);
    }

    [RelayCommand]
    private void Back() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Backward);

    [RelayCommand]
    private void Close() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);

    /// <summary>The bucket form inside the scope step: its Continue writes the mount and leaves the step to the scope's Next.</summary>
    public sealed class ScopeBucketList(INavigationManagerContainer navigationManagerContainer, NewMountPayLoad payload)
        : NewMountSelectBucketsViewModel(StepKey, navigationManagerContainer, payload)
    {
        protected override void ClearModal(NavArg navArg)
        {
        }
    }
}
