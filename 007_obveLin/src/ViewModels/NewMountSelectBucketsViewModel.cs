/*
 * Lets the user pick buckets from the payload's provider pairs, narrowed by free text, and turns
 * the selection into the mount's cloud root and per-provider bucket list. The list's predicate
 * reads the current filter text, so typing refreshes it. Item updates re-check Continue, and each
 * navigation to this view's key reloads the list from the payload. Continue writes into the
 * payload's Mount and then closes the dialog forward.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DynamicData;
using Egor92.MvvmNavigation.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using obveLin.ViewModels.Misc;

namespace obveLin.ViewModels
{

  public partial class NewMountSelectBucketsViewModel : ViewModelBase
  {
    [ObservableProperty]
    private NewMountPayLoad _newMountPayLoad;

    public DynamicBucketListViewModel BucketListVM { get; }

    private string _filterBucket = "";

    public string FilterBucket
    {
      get
      {
        return _filterBucket;
      }
      set
      {
        // The list's filter predicate reads FilterBucket, so the list must be refreshed after
        // every change.
        SetProperty(ref _filterBucket, value, true);
        BucketListVM.Refresh();
      }
    }

    public NewMountSelectBucketsViewModel(
      string navKey,
      INavigationManagerContainer navigationManagerContainer,
      NewMountPayLoad newMountPayLoad
    ) : base(navKey, navigationManagerContainer)
    {
      ValidationContext = new ValidationContext(this);
      NewMountPayLoad = newMountPayLoad;

      BucketListVM = new DynamicBucketListViewModel(
        $"SelectBucketsForMounts_DynamicBucketList",
        navigationManagerContainer,
        NewMountPayLoad.SelectedProviderPairs, false, (b) =>
        {
          // Matches the provider or bucket name without regard to case. A blank filter trims to ""
          // and matches every bucket, and "PHO" matches bucket "photos".
          return b.ProviderName.Contains(FilterBucket.Trim(), StringComparison.OrdinalIgnoreCase) ||
                 b.BucketName.Contains(FilterBucket.Trim(), StringComparison.OrdinalIgnoreCase);
        }, true
      );

      BucketListVM.SourceItems.Connect().OnItemUpdated(
        (before, after) =>
        {
          ContinueCommand.NotifyCanExecuteChanged();
        }
      ).Subscribe();

      navigationManagerContainer.DialogNavigationManager.Navigated += delegate (object? _, NavigationEventArgs navArgs)
      {
        if ((string?)navArgs.NavigationKey != NavKey)
        {
          return;
        }

        BucketListVM.FilterTo(NewMountPayLoad.SelectedProviderPairs);
        BucketListVM.AddItemsNoUpdate(NewMountPayLoad.SelectedProviderPairs);
      };
    }

    public bool CanContinue()
    {
      return BucketListVM.SourceItems.Items.Any((b) => b.IsSelected);
    }

    [RelayCommand(CanExecute =nameof(CanContinue))]
    private void Continue()
    {
      List<string> otherBuckets = BucketListVM.SelectedItems
        .Select((b) => b.BucketPath)
        .ToList();

      // The cloud root is the common prefix folded across all selected bucket paths. With one
      // selected bucket, Aggregate returns that path unchanged.
      string cloudRoot = otherBuckets.Aggregate(PathUtil.PathCommonPrefix);
      NewMountPayLoad.Mount.CloudRoot = cloudRoot;

      // Groups the selected buckets by provider name, compared ordinally, and keeps each
      // provider's buckets in selection order.
      Dictionary<string, List<BucketInfo>> providerBucketDic = new(StringComparer.Ordinal);
      foreach (FilterableBucket fb in BucketListVM.SelectedItems)
      {
        BucketInfo bi = fb.ToBucketInfo();

        if (!providerBucketDic.ContainsKey(fb.ProviderName))
        {
          providerBucketDic[fb.ProviderName] = [bi];
        }
        else
        {
          providerBucketDic[fb.ProviderName].Add(bi);
        }
      }

      NewMountPayLoad.Mount.FilteredBuckets = QuaronexManagerInterop.DictToProviderBucketList(providerBucketDic, true);
      ClearModal(NavArg.Forward);
    }

    protected virtual void ClearModal(NavArg navArg)
    {
      NavigationManagerContainer.DialogNavigationManager.ClearView(navArg);
    }

    [RelayCommand]
    public void Back()
    {
      ClearModal(NavArg.Backward);
    }

  }
}
