using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// Edits one mount: name, folder (a drive letter on Windows), the cloud path below its bucket, and
/// its options. The options and the folder can't change while the mount is up.
/// </summary>
public partial class EditMountViewModel : ViewModelBase
{
    public const string Key = "EditMount";

    private readonly IQuaronexMountService _mountService;
    private readonly IFilesService? _filesService;
    private readonly QuaronexMount _mount;
    private readonly string _bucketRoot;

    [ObservableProperty] private string _mountName;
    [ObservableProperty] private string _mountPath;
    [ObservableProperty] private string _keyPrefix;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasKeyPrefixError))] private string _keyPrefixError = "";
    [ObservableProperty] private bool _isReadOnly;
    [ObservableProperty] private bool _enablePosix;
    [ObservableProperty] private bool _enableChangeNotifications;
    [ObservableProperty] private bool _mountUnderVolumes;
    [ObservableProperty] private char? _selectedDriveLetter;

    public EditMountViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexMountService mountService, QuaronexMount mount, IFilesService? filesService)
        : this(Key, navigationManagerContainer, mountService, mount, filesService)
    {
    }

    protected EditMountViewModel(string navKey, INavigationManagerContainer navigationManagerContainer, IQuaronexMountService mountService, QuaronexMount mount, IFilesService? filesService)
        : base(navKey, navigationManagerContainer)
    {
        _mountService = mountService;
        _filesService = filesService;
        _mount = mount;
        _mountName = mount.MountName;
        _mountPath = mount.MountPath;
        var root = mount.CloudRoot ?? "/quaronex/";
        // The bucket root is /quaronex/<type>/<bucket> (two segments for Azure: account/container).
        var segments = root.Trim('/').Split('/');
        int bucketSegments = segments.Length > 1 && segments[1] == "az" ? 4 : 3;
        _bucketRoot = segments.Length >= bucketSegments ? "/" + string.Join('/', segments.Take(bucketSegments)) : "";
        _keyPrefix = _bucketRoot.Length > 0 ? CloudPathUtil.ExtractKeyPrefix(root, _bucketRoot) : "";
        _isReadOnly = mount.ReadOnly;
        _enablePosix = mount.PosixMetadata;
        _enableChangeNotifications = mount.CollaborationSync;
        _mountUnderVolumes = OperatingSystem.IsMacOS() && mount.MountPath.StartsWith("/Volumes/", StringComparison.Ordinal);
        if (IsWindows && mount.MountPath.Length >= 2 && mount.MountPath[1] == ':') _selectedDriveLetter = char.ToUpperInvariant(mount.MountPath[0]);
    }

    public bool IsWindows => OperatingSystem.IsWindows();
    public bool IsMounted => _mount.Enabled || _mount.InProgress;
    public bool ShowKeyPrefix => _bucketRoot.Length > 0;
    public bool HasKeyPrefixError => KeyPrefixError.Length > 0;

    /// <summary>Drive letters D to Z not taken by another mount.</summary>
    public List<char> AvailableDriveLetters => Enumerable.Range('D', 23).Select(c => (char)c)
        .Where(c => !_mountService.MountsConfig.Mounts.Any(m => m != _mount && m.MountPath.StartsWith($"{c}:", StringComparison.OrdinalIgnoreCase)))
        .ToList();

    [RelayCommand]
    private void ValidateKeyPrefix()
    {
        var segments = KeyPrefix.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        KeyPrefixError = segments.Any(s => s is "." or "..") ? "The cloud path can't hold \".\" or \"..\"." : "";
    }

    [RelayCommand]
    private async Task BrowseMountPath()
    {
        if (_filesService == null) return;
        var folders = await _filesService.OpenFolderAsync(new FolderPickerOpenOptions { Title = "Mount folder", AllowMultiple = false });
        if (folders.Count > 0 && folders[0].TryGetLocalPath() is { } path) MountPath = path;
    }

    /// <summary>
    /// Checks the values, writes them into the mount and saves the configuration; an error is shown
    /// and nothing is changed when a check fails.
    /// </summary>
    [RelayCommand]
    private void Save()
    {
        if (!Apply()) return;
        _mountService.SaveConfiguration();
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Submit);
    }

    protected bool Apply()
    {
        ValidateKeyPrefix();
        string path = IsWindows ? (SelectedDriveLetter is { } letter ? $"{letter}:" : MountPath)
            : MountUnderVolumes ? Path.Combine("/Volumes", MountName.Trim()) : MountPath;
        var others = _mountService.MountsConfig.Mounts.Where(m => m != _mount).ToList();
        string? error = string.IsNullOrWhiteSpace(MountName) ? "The mount needs a name."
            : others.Any(m => m.MountName.Equals(MountName.Trim(), StringComparison.OrdinalIgnoreCase)) ? $"A mount named \"{MountName.Trim()}\" already exists."
            : string.IsNullOrWhiteSpace(path) ? "The mount needs a folder."
            : others.Any(m => PathUtil.PathCompare(m.MountPath, path)) ? $"Another mount already uses {path}."
            : HasKeyPrefixError ? KeyPrefixError
            : IsMounted && (!PathUtil.PathCompare(path, _mount.MountPath) || IsReadOnly != _mount.ReadOnly || EnablePosix != _mount.PosixMetadata
                            || EnableChangeNotifications != _mount.CollaborationSync || (ShowKeyPrefix && CloudPathUtil.AppendKeyPrefix(_bucketRoot, KeyPrefix) != _mount.CloudRoot))
                ? "Unmount the mount before changing its folder, cloud path or options."
            : null;
        if (error != null)
        {
            DisplayErrorIfFail(new InvalidOperationException(error), "Editing mount");
            return false;
        }
        _mount.MountName = MountName.Trim();
        _mount.MountPath = path;
        if (ShowKeyPrefix) _mount.CloudRoot = CloudPathUtil.AppendKeyPrefix(_bucketRoot, KeyPrefix);
        _mount.ReadOnly = IsReadOnly;
        _mount.PosixMetadata = EnablePosix;
        _mount.CollaborationSync = EnableChangeNotifications;
        return true;
    }

    [RelayCommand]
    private void Cancel() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
}

/// <summary>
/// The wizard's configure step: the same fields for the mount being created; Next keeps them in it.
/// </summary>
public partial class NewMountConfigureMountViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexMountService mountService, QuaronexMount mount, IFilesService? filesService)
    : EditMountViewModel(NewMountConfigureMountViewModel.StepKey, navigationManagerContainer, mountService, mount, filesService)
{
    public const string StepKey = "NewMountConfigureMount";

    public bool IsBusy => false;
    public string ReadOnlyCheckBoxAutomationId => "ReadOnlyCheckBox";
    public bool ShowMacPerformanceTip => OperatingSystem.IsMacOS();
    public bool IsMountPathInfoVisible => !IsWindows && !MountUnderVolumes;

    /// <summary>True when the chosen folder holds files, which the mount would hide while it is up.</summary>
    public bool IsMountPathInUse => Directory.Exists(MountPath) && Directory.EnumerateFileSystemEntries(MountPath).Any();
    public string MountPathInfoBackground => IsMountPathInUse ? "#FFFFFBEB" : "#FFEFF6FF";
    public string MountPathInfoBorderBrush => IsMountPathInUse ? "#FFFDE68A" : "#FFDBEAFE";
    public string MountPathInfoIconBrush => IsMountPathInUse ? "#FFD97706" : "#FF2563EB";
    public string MountPathInfoTextBrush => IsMountPathInUse ? "#FF92400E" : "#FF1E40AF";

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName is nameof(MountPath) or nameof(MountUnderVolumes))
        {
            foreach (var name in (string[])[nameof(IsMountPathInfoVisible), nameof(IsMountPathInUse), nameof(MountPathInfoBackground),
                         nameof(MountPathInfoBorderBrush), nameof(MountPathInfoIconBrush), nameof(MountPathInfoTextBrush)])
                base.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }

    [RelayCommand]
    private void Next()
    {
        if (Apply()) NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Forward);
    }

    [RelayCommand]
    private void Back() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Backward);

    [RelayCommand]
    private void Close() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
}
