using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// Licence activation: the key is typed or read from a file and handed to the back-end, which
/// checks it; a refused key shows the error and nothing is installed.
/// </summary>
public partial class LicenseViewModel : ViewModelBase, ILicenseSuccessViewModel
{
    private readonly IQuaronexManagerInterop _interop;
    private readonly IFilesService? _filesService;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _licenseText = "";

    public LicenseViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexManagerInterop interop, IFilesService? filesService)
        : base("LicenseView", navigationManagerContainer)
    {
        _interop = interop;
        _filesService = filesService;
    }

    public string CancelButtonText => CurrentLicense is { Valid: true } ? "Close" : "Cancel";
    public License? CurrentLicense => _interop.InstalledLicense;
    public string LicenseExpiryDate => CurrentLicense is { Valid: true } l ? l.ExpiryTime.ToLocalTime().ToString("d") : "";
    public string LicenseType => CurrentLicense is { Valid: true } l ? l.Type : "";
    public string LicenseStatus => CurrentLicense switch
    {
        { Valid: true, IsActive: true } => "Active",
        { Valid: true } => "Expired",
        { Installed: true } => "Invalid",
        _ => "Not installed",
    };

    private bool CanActivate() => !string.IsNullOrWhiteSpace(LicenseText);

    [RelayCommand(CanExecute = nameof(CanActivate))]
    private async Task Activate()
    {
        try
        {
            string key = LicenseText;
            await Task.Run(() => _interop.InstallNewLicense(key));
            NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Submit);
        }
        catch (Exception e)
        {
            DisplayErrorIfFail(e, "License activation failed");
        }
        finally
        {
            OnPropertyChanged(nameof(LicenseStatus));
            OnPropertyChanged(nameof(CancelButtonText));
        }
    }

    [RelayCommand]
    private async Task ImportLicenseFile()
    {
        if (_filesService == null) return;
        var file = await _filesService.OpenFileAsync(new FilePickerOpenOptions { Title = "Open license file", AllowMultiple = false });
        if (file == null) return;
        await using var stream = await file.OpenReadAsync();
        using var reader = new StreamReader(stream);
        LicenseText = (await reader.ReadToEndAsync()).Trim();
    }

    [RelayCommand]
    private void Cancel()
    {
        LicenseText = "";
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
    }
}
