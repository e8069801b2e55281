using System.Collections.ObjectModel;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// Credential files: the ones imported so far, and importing a new one ("name.s3c", "name.gsc",
/// "name.azc"). Without a global licence only some providers may mount, which the warning tells.
/// </summary>
public partial class ImportCredentialsViewModel : ViewModelBase
{
    private readonly IQuaronexManagerInterop _interop;
    private readonly IFilesService? _filesService;

    public ObservableCollection<QuaronexCredential> Credentials { get; } = [];

    [ObservableProperty]
    private string _statusMessage = "";

    public bool ShowGlobalLicenseWarning => !_interop.InstalledLicense.Valid;

    public ImportCredentialsViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexManagerInterop interop, IFilesService? filesService)
        : base("ImportCredentials", navigationManagerContainer)
    {
        _interop = interop;
        _filesService = filesService;
        Reload();
    }

    private void Reload()
    {
        Credentials.Clear();
        foreach (var credential in _interop.ReadCredentialsAndPairings().Credentials) Credentials.Add(credential);
        OnPropertyChanged(nameof(ShowGlobalLicenseWarning));
    }

    [RelayCommand]
    private async Task ImportCredentialFile()
    {
        if (_filesService == null) return;
        var file = await _filesService.OpenFileAsync(new FilePickerOpenOptions
        {
            Title = "Import credential file",
            FileTypeFilter = [new FilePickerFileType("Credential files") { Patterns = ["*.s3c", "*.gsc", "*.azc"] }],
        });
        if (file?.TryGetLocalPath() is not { } path) return;
        Import(path);
    }

    public void Import(string path)
    {
        if (!DisplayErrorIfFail(() => _interop.ImportCredentialFile(path, out _, out _), "Importing credentials")) return;
        StatusMessage = $"Imported {Path.GetFileName(path)}.";
        Reload();
    }

    [RelayCommand]
    private void PairBucket() => NavigationManagerContainer.DialogNavigationManager.NavigateEphemeral("PairBucket",
        new PairBucketViewModel(NavigationManagerContainer, _interop));

    [RelayCommand]
    private void AddNewLicense() => NavigationManagerContainer.DialogNavigationManager.Navigate("LicenseView");

    [RelayCommand]
    private void Close() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
}
