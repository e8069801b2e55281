using System.Collections.ObjectModel;
using Avalonia.Platform.Storage;
using obveLin.Models;

namespace obveLin.Services;

/// <summary>
/// Credentials, bucket pairings and the installed licence, as the back-end keeps them.
/// </summary>
public interface IQuaronexManagerInterop
{
    string CredsLocation { get; set; }
    License InstalledLicense { get; }
    CredentialsListing CredentialsListing { get; }
    int PurgeCredentialFile(string credFileName);
    int ImportCredentialFile(string filePath, out List<string> newlyPairedBuckets, out QuaronexCredential newCredentials);
    void InstallNewLicense(string newLicenseKey);
    void RemoveLicense();
    int PairBucket(string uri, string secondParam);
    int UnpairBucket(string uri, string credFile = "");
    int PairS3Bucket(string bucketName, string selectedCredentialFile);
    int PairPublicS3Bucket(string bucketName);
    int PairPublicAzureBucket(string accountName, string bucketName);
    int PairAzureBucketWithSas(string accountName, string bucketName, string sharedAccessSignature);
    int PairAzureBucket(string accountName, string bucketName, string selectedCredentialFile);
    int PairPublicGoogleBucket(string bucketName);
    int PairGoogleBucket(string bucketName, string selectedCredentialFile);
    void ReReadInstalledLicense();
    void ReReadCredentialsAndPairings();
    void SetPosixAsBucketTag(string bucketUri, PosixModeSetting posixMode);
    void SetPosixInBucketStore(QuaronexPairing pairing, PosixModeSetting posixSetting);
    CredentialsListing ReadCredentialsAndPairings();
}

/// <summary>
/// The configured mounts and their start and stop.
/// </summary>
public interface IQuaronexMountService
{
    MountsConfiguration MountsConfig { get; }
    void SaveConfiguration(MountsConfiguration? config = null);
    void ReloadConfiguration();
    void UnmountAllForShutdown();
    Task Unmount(QuaronexMount mount);
    Task ForceUnmount(QuaronexMount mount);
    void AddMountsCollectionChangedHandler(Action onChange);
}

/// <summary>
/// Cache and attribute operations on mounted folders.
/// </summary>
public interface IQuaronexService
{
}

/// <summary>
/// The notifications drawer's rows and toasts.
/// </summary>
public interface INotificationService
{
    ObservableCollection<Notification> Notifications { get; }
    void AddNotification(Notification notification);
    void ReportError(string title, Exception e, string? tag = null, string? subject = null,
        NotificationCollapseMode collapseMode = NotificationCollapseMode.Combine);
    void RemoveNotification(string id);
    void Dismiss(string tag, string? subject = null);
    void DismissAllWithTag(string tag);
    void ClearAll();
}

/// <summary>
/// How the back-end is run and a mount is started and stopped on this operating system.
/// </summary>
public interface IPlatformOperations
{
    event EventHandler<MountFailedEventArgs>? MountFailed;
    string GetExecutableName(MountsConfiguration mountsConfig);
    ForegroundProcess CreateMountProcess(MountExe exe, QuaronexMount mount, MountsConfiguration mountsConfig, CancellationToken cancellationToken);
    Task<bool> WaitForMountReady(string mountPath, ForegroundProcess process, int timeoutSeconds);
    Task Unmount(string mountPath, bool force, bool isLastMount);
    void OnMountSucceeded(string mountPath);
    void CheckMountPrerequisites(QuaronexMount mount, MountsConfiguration mountsConfig);
    void CheckCloudPath(string cloudRoot, string cloudRootProtocolStyle, MountsConfiguration mountsConfig);
}

public interface IFilesService
{
    Task<IStorageFile?> OpenFileAsync(FilePickerOpenOptions openOptions);
    Task<IReadOnlyList<IStorageFolder>> OpenFolderAsync(FolderPickerOpenOptions folderPickerOpenOptions);
    Task<IStorageFile?> SaveFileAsync(FilePickerSaveOptions saveOptions);
}

public interface IUrlOpenerService
{
    void OpenUrl(string url);
}

public interface ISystemInfoService
{
    Task<string> GetSystemInfoAsync();
}

public enum FileOperationType { Copy, Move }

public enum PosixModeSetting { Disabled, Enabled }
