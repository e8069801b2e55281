/*
 * Backs a dialog shown when macFUSE is missing or out of date, and lets the user recheck or switch
 * to SMB. IsOutdated is set once in the constructor and picks the wording of the install step and
 * the confirm button. Rechecking asks MacHelper for the current status: a non-null result is shown
 * as the new requirement text and keeps the dialog open, while null closes it. Choosing SMB saves
 * that choice to the mount configuration and then closes. Both ways out report NavArg.Submit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using Egor92.MvvmNavigation.Abstractions;

namespace obveLin.ViewModels;

public partial class MissingMacfuseViewModel : ViewModelBase
{
    [ObservableProperty]
    private string _requirementText;

    /// <summary>
    /// Get-only, so the two texts derived from it never change and need no change notification.
    /// </summary>
    public bool IsOutdated { get; }

    // Derived display texts based on whether fuse is outdated or not installed
    public string InstallStepText => IsOutdated
        ? "1. Please download and update macFUSE."
        : "1. Please download and install macFUSE.";
    
    public string ConfirmButtonText => IsOutdated
        ? "I updated macFUSE"
        : "I already installed macFUSE";

    private readonly MountConfigService _mountConfigService;

    public MissingMacfuseViewModel(
        string navKey,
        INavigationManagerContainer navigationManagerContainer,
        MountConfigService mountConfigService,
        bool isOutdated = false,
        string requirementText = null
    ) : base(navKey, navigationManagerContainer)
    {
        _mountConfigService = mountConfigService;
        IsOutdated = isOutdated;
        // A null requirementText falls back to the "not installed" message.
        _requirementText = requirementText ?? "Requirement: macFUSE is not installed";
    }
    
    [RelayCommand]
    public void OnInstalledClick()
    {
        var resultRequirement = MacHelper.RecheckMacfuseStatus();
        // A non-null result means the requirement is still unmet, so the message updates and the
        // dialog stays open.
        if (resultRequirement != null)
        {
            RequirementText = resultRequirement;
            return;
        }

        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Submit);
    }

    [RelayCommand]
    public void OnTrySmbClick()
    {
        // Set before SaveConfiguration so the saved configuration includes the SMB choice.
        _mountConfigService.MountsConfig.UseSmbOnMac = true;
        _mountConfigService.SaveConfiguration();
        
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Submit);
    }
}
