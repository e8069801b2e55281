using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// Pairs a bucket with its access: public, an imported credential file of the provider, or (Azure)
/// a shared access signature.
/// </summary>
public partial class PairBucketViewModel : ViewModelBase
{
    public const string PublicCredentials = "Public";
    public const string FileCredentials = "Imported credentials file";
    public const string SasCredentials = "Shared Access Signature";

    private static readonly Dictionary<string, string> ProviderPrefixes = new(StringComparer.Ordinal) { ["S3"] = "s3", ["GCS"] = "gs", ["Azure"] = "az" };

    private readonly IQuaronexManagerInterop _interop;

    public List<string> ProviderTypes { get; } = [.. ProviderPrefixes.Keys];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CredentialsTypes), nameof(CredentialsFiles))]
    private string _selectedCloudProvider = "S3";

    [ObservableProperty] private string _azureAccountName = "";
    [ObservableProperty] private string _azureBucketName = "";
    [ObservableProperty] private string _selectedCredentialsType = PublicCredentials;
    [ObservableProperty] private string _sharedAccessSignature = "";
    [ObservableProperty] private string? _selectedCredentialsFile;
    [ObservableProperty] private bool _isBusy;

    public PairBucketViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexManagerInterop interop)
        : base("PairBucket", navigationManagerContainer)
    {
        _interop = interop;
    }

    public List<string> CredentialsTypes => SelectedCloudProvider == "Azure"
        ? [PublicCredentials, FileCredentials, SasCredentials]
        : [PublicCredentials, FileCredentials];

    /// <summary>The imported credential files of the chosen provider.</summary>
    public List<string> CredentialsFiles => _interop.ReadCredentialsAndPairings().Credentials
        .Where(c => c.Type == ProviderPrefixes[SelectedCloudProvider]).Select(c => c.FileName).ToList();

    [RelayCommand]
    private async Task PairBucket()
    {
        string bucket = AzureBucketName.Trim(), account = AzureAccountName.Trim();
        string? error = bucket.Length == 0 ? "Enter the bucket name."
            : SelectedCloudProvider == "Azure" && account.Length == 0 ? "Enter the Azure account name."
            : SelectedCredentialsType == FileCredentials && string.IsNullOrEmpty(SelectedCredentialsFile) ? "Choose a credentials file."
            : SelectedCredentialsType == SasCredentials && SharedAccessSignature.Trim().Length == 0 ? "Enter the shared access signature."
            : null;
        if (error != null)
        {
            DisplayErrorIfFail(new InvalidOperationException(error), "Pairing bucket");
            return;
        }
        string provider = SelectedCloudProvider, type = SelectedCredentialsType, file = SelectedCredentialsFile ?? "", sas = SharedAccessSignature.Trim();
        IsBusy = true;
        try
        {
            await Task.Run(() => _ = (provider, type) switch
            {
                ("S3", PublicCredentials) => _interop.PairPublicS3Bucket(bucket),
                ("S3", _) => _interop.PairS3Bucket(bucket, file),
                ("GCS", PublicCredentials) => _interop.PairPublicGoogleBucket(bucket),
                ("GCS", _) => _interop.PairGoogleBucket(bucket, file),
                ("Azure", PublicCredentials) => _interop.PairPublicAzureBucket(account, bucket),
                ("Azure", SasCredentials) => _interop.PairAzureBucketWithSas(account, bucket, sas),
                _ => _interop.PairAzureBucket(account, bucket, file),
            });
            AzureBucketName = "";
            NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Submit);
        }
        catch (Exception e)
        {
            DisplayErrorIfFail(e, "Pairing bucket");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void DialogCancel() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
}
