using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;

namespace obveLin.ViewModels;

/// <summary>
/// The wizard's last step before the mount is created: what was chosen, and whether to mount it
/// right away.
/// </summary>
public partial class NewMountSummaryViewModel : ViewModelBase
{
    public const string StepKey = "NewMountSummary";

    /// <summary>What the summary page reads of the wizard's choices.</summary>
    public record WizardSummary(MountSummary Mount, List<string> SelectedBuckets);

    public record MountSummary(string Name, string MountPoint, bool ReadOnly, bool PosixMetadata, bool CollaborationSync, int SelectedBucketCount);

    public WizardSummary Wizard { get; }

    [ObservableProperty]
    private bool _enableAfterCreation = true;

    public NewMountSummaryViewModel(INavigationManagerContainer navigationManagerContainer, NewMountPayLoad payload)
        : base(StepKey, navigationManagerContainer)
    {
        var mount = payload.Mount;
        var buckets = mount.FilteredBuckets.SelectMany(p => p.Buckets.Select(b => $"{p.Type}://{b.Name}")).ToList();
        Wizard = new WizardSummary(new MountSummary(mount.MountName, mount.MountPath, mount.ReadOnly, mount.PosixMetadata,
            mount.CollaborationSync, buckets.Count), buckets);
    }

    public bool ShowEnableOption => true;
    public bool ShowSingleBucket => Wizard.SelectedBuckets.Count == 1;
    public string SingleBucketName => ShowSingleBucket ? Wizard.SelectedBuckets[0] : "";
    public string BucketCountLabel => Wizard.SelectedBuckets.Count == 0 ? "All buckets"
        : Wizard.SelectedBuckets.Count == 1 ? "1 bucket" : $"{Wizard.SelectedBuckets.Count} buckets";
    public string BucketsLabel => ShowSingleBucket ? "Bucket" : "Buckets";

    [RelayCommand]
    private void CreateMount() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Forward);

    [RelayCommand]
    private void Back() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Backward);

    [RelayCommand]
    private void Close() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
}
