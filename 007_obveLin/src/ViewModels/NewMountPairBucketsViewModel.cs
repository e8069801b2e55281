/*
 * Drives a dialog step where the user types a bucket name, pairs it with the first selected
 * provider, and then continues with the resulting bucket list. The typed text controls whether the
 * pair command is enabled and refreshes the shared bucket list. Pairing runs the interop call off
 * the UI thread, adds the new bucket as selected and re-checks Continue. Each navigation to this
 * view's key reloads the list from the payload. Continue writes one provider pair back into that
 * payload and closes the dialog forward.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DynamicData;
using Egor92.MvvmNavigation.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using obveLin.ViewModels.Misc;

namespace obveLin.ViewModels
{

  public partial class NewMountPairBucketsViewModel : ViewModelBase
  {
    [ObservableProperty]
    private NewMountPayLoad _newMountPayLoad;

    public DynamicBucketListViewModel BucketListVM { get; }

    /// <summary>
    /// Provider details come only from the first entry of SelectedProviderPairs, so the payload
    /// must hold at least one pair, because First throws on an empty list.
    /// </summary>
    private string _providerName
    {
      get
      {
        return NewMountPayLoad.SelectedProviderPairs.First().ProviderName;
      }
    }
    private string _providerType
    {
      get
      {
        return NewMountPayLoad.SelectedProviderPairs.First().Type.ToLowerInvariant();
      }
    }
    /// <summary>
    /// Joins the name, the lowercased type and a trailing c, so provider "main" of type "S3" gives
    /// "main.s3c".
    /// </summary>
    private string _providerFileName
    {
      get
      {
        return _providerName + "." + _providerType + "c";
      }
    }

    private readonly IQuaronexManagerInterop _quaronexManagerInterop;

    private string _filterBucket = "";
    public string FilterBucket
    {
      get
      {
        return _filterBucket;
      }
      set
      {
        // The pair command's enablement and the list both depend on this text, so each change
        // re-checks CanPairBucket and refreshes the list.
        SetProperty(ref _filterBucket, value, true);
        PairBucketCommand.NotifyCanExecuteChanged();
        BucketListVM.Refresh();
      }
    }

    private bool _isPairing = false;
    public bool IsPairing
    {
      get
      {
        return _isPairing;
      }
      set
      {
        _isPairing = value;
        OnPropertyChanged(nameof(IsPairing));
      }
    }
    public NewMountPairBucketsViewModel(
      string navKey,
      INavigationManagerContainer navigationManagerContainer,
      NewMountPayLoad newMountPayLoad,
      IQuaronexManagerInterop quaronexManagerInterop
    ) : base(navKey, navigationManagerContainer)
    {
      ValidationContext = new ValidationContext(this);
      NewMountPayLoad = newMountPayLoad;
      _quaronexManagerInterop = quaronexManagerInterop;

      BucketListVM = new DynamicBucketListViewModel(
        $"NewMountPairBuckets_DynamicBucketList",
        navigationManagerContainer,
        NewMountPayLoad.SelectedProviderPairs, false,
        (b) => { return true; }, false
      );

      // CanContinue reads IsSelected from the source items, so any item update re-evaluates the
      // Continue command.
      BucketListVM.SourceItems.Connect().OnItemUpdated(
        (before, after) =>
        {
          ContinueCommand.NotifyCanExecuteChanged();
        }
      ).Subscribe();

      // The handler runs for every dialog navigation, and only navigations to this view's key
      // reload the list from the current payload.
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

    public bool CanPairBucket()
    {
      if (_filterBucket.Trim().Length > 0)
      {
        return _filterBucket.Trim().All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ':' || c == '/' || c == '.');
      }
      else
      {
        return false;
      }
    }

    [RelayCommand(CanExecute = nameof(CanPairBucket))]
    public async Task PairBucket()
    {
      string bucketToPair = _filterBucket.StartsWith(_providerType + "://", StringComparison.Ordinal) ? _filterBucket : _providerType + "://" + _filterBucket;

      IsPairing = true;
      try
      {
        await Task.Run(() => {
            _quaronexManagerInterop.PairBucket(bucketToPair, _providerFileName);
        });

        // Clearing the text disables the pair command again before the new bucket is added as
        // selected.
        FilterBucket = "";

        BucketListVM.AddToList(new FilterableBucket
        {
          ProviderName = _providerName,
          BucketName = CloudPathUtil.BucketNameFromUri(bucketToPair),
          IsSelected = true,
          Type = _providerType,
        });

        ContinueCommand.NotifyCanExecuteChanged();
      }
      catch (Exception ex)
      {
        // Any failure is reported and swallowed, so IsPairing is reset below after both success
        // and error.
        ViewModelBase.DisplayErrorIfFail(ex, "Pairing bucket");
      }
      IsPairing = false;
    }

    public bool CanContinue()
    {
      return BucketListVM.SourceItems.Items.Any((b) => b.IsSelected);
    }

    [RelayCommand(CanExecute = nameof(CanContinue))]
    private void Continue()
    {
      // Every source item is kept, not only the selected ones, and the payload's provider pairs
      // are replaced by this single pair for the next step.
      List<BucketInfo> curBuckets = BucketListVM.SourceItems.Items.Select((fb) => fb.ToBucketInfo()).ToList();
      ProviderBucketPairs providerBucketPair = new ProviderBucketPairs(_providerName, _providerType, curBuckets);
      NewMountPayLoad.SelectedProviderPairs = new List<ProviderBucketPairs> { providerBucketPair };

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
