/*
 * Backs an Avalonia window that browses one bucket of an object store as a tree and compares it
 * with a local folder. Connection values are loaded into fields on first need, and providers
 * connect on demand through EnsureConnectedAsync. Non-recursive listings are shaped by
 * BuildStorageLevelAsync into node view models that load their children when expanded. A
 * comparison walks remote and local folders level by level, marks each file with a DiffStatus and
 * rolls those up into folders, then replaces RootNodes. The last compared root and prefix are kept
 * as shared state, which later uploads, downloads, mirrors, watcher refreshes and the selection
 * details reuse. Transfers and the folder watch are handed to the data provider and to
 * IS3WatchRuntime, and failures mostly end in StatusText plus a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Primitives;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;
using System.Threading;
using static QuataVik.Services.Thumbs;
using NLog;
using System.Runtime.CompilerServices;
using System.IO;
using QuataVik.Services.Logging;



namespace QuataVik.ViewModels;

/// <summary>
/// Property setters raise change notifications on whatever thread runs them. Only the tree swaps in
/// OnExpandLoadAsync and CompareWithLocalAsync are explicitly sent to the UI thread through the
/// dispatcher.
/// </summary>
public class S3BrowserViewModel : ViewModelBase
{
    /// <summary>
    /// Shared by all instances and used only on the mirror completion path, to record profile
    /// lookup and per-file processing failures.
    /// </summary>
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    private readonly IS3WatchRuntime _watchRuntime;
    private readonly IWatcherFileCompletionProcessor? _fileCompletionProcessor;
    private readonly IAppSettings? _appSettings;
    private readonly IObjectStorageProviderFactory _storageProviderFactory;
    /// <summary>
    /// Provider for browsing, transfers and comparisons. SetStorageProviderKind replaces it with a
    /// new instance from the factory, and EnsureConnectedAsync connects that instance on its next
    /// use if it reports not connected.
    /// </summary>
    private IObjectStorageProvider _dataStorageProvider;
    /// <summary>
    /// Kept as its own instance and handed to the watch runtime at start, so its connection is
    /// tracked apart from the data provider even when both kinds are the same.
    /// </summary>
    private IObjectStorageProvider _watchStorageProvider;
    /// <summary>
    /// Only read for the status message when the watch provider fails to connect;
    /// SetStorageProviderKind keeps it equal to the data kind.
    /// </summary>
    private StorageProviderKind _watchProviderKind;
    private StorageProviderKind _selectedStorageProviderKind;
    private readonly IS3ConnectionProfileResolver _connectionProfileResolver;
    private S3NodeViewModel? _selectedNode;
    /// <summary>
    /// Percentage from 0 to 100, written only by the mirror progress handlers.
    /// </summary>
    private int _progressValue;
    /// <summary>
    /// Local folder of the most recent comparison, or null before the first one. Once it is set,
    /// uploads, downloads, the single-argument mirror-to-local and watcher refreshes rerun the
    /// comparison on it, and GetLocalPathForNode resolves selected nodes against it.
    /// </summary>
    private string? _lastComparedLocalRoot;

    /// <summary>
    /// These connection fields stay empty until TryApplyConnectionProfile copies a resolved profile
    /// into them; _prefix can later be overwritten by CompareWithLocalWatcherMappingAsync.
    /// </summary>
    private string _endpoint = string.Empty;
    private string _accessKey = string.Empty;
    private string _secretKey = string.Empty;
    private string _bucket = string.Empty;
    private string _prefix = string.Empty;
    private string _statusText = "Not connected";
    private string _progressText = string.Empty;
    private string _selectedItemStatus = string.Empty;
    private string _selectedItemLocalModified = string.Empty;
    private string _selectedItemRemoteModified = string.Empty;
    private string _selectedItemRemoteSavedMtime = string.Empty;
    /// <summary>
    /// Prefix that was active for the last comparison. It is kept apart from _prefix so that
    /// compared nodes still map to local paths if _prefix changes afterwards.
    /// </summary>
    private string _lastComparedPrefix = string.Empty;

    /// <summary>
    /// Tolerance for Greater and Less. A difference of one second or less counts as no ordering, so
    /// a local time of 10:00:00.8 against a remote time of 10:00:00 marks neither side as newer.
    /// </summary>
    private static readonly TimeSpan TimeTol = TimeSpan.FromSeconds(1);

    public S3NodeViewModel? SelectedNode
    {
        get => _selectedNode;
        set
        {
            // Change notification is raised only for a different reference.
            if (!ReferenceEquals(_selectedNode, value))
            {
                _selectedNode = value;
                this.RaisePropertyChanged(nameof(SelectedNode));
            }
            // The details refresh runs even when the same node is selected again. It is started
            // without awaiting, so the setter returns before any timestamps are read;
            // UpdateSelectedDetailsAsync catches its own failures.
            _ = UpdateSelectedDetailsAsync(value);
        }
    }

    public string StatusText
    {
        get => _statusText;
        set => this.RaiseAndSetIfChanged(ref _statusText, value);
    }

    public int ProgressValue
    {
        get => _progressValue;
        set => this.RaiseAndSetIfChanged(ref _progressValue, value);
    }

    public string ProgressText
    {
        get => _progressText;
        set => this.RaiseAndSetIfChanged(ref _progressText, value);
    }

    public string SelectedItemStatus
    {
        get => _selectedItemStatus;
        private set => this.RaiseAndSetIfChanged(ref _selectedItemStatus, value);
    }

    public string SelectedItemLocalModified
    {
        get => _selectedItemLocalModified;
        private set => this.RaiseAndSetIfChanged(ref _selectedItemLocalModified, value);
    }

    public string SelectedItemRemoteModified
    {
        get => _selectedItemRemoteModified;
        private set => this.RaiseAndSetIfChanged(ref _selectedItemRemoteModified, value);
    }

    public string SelectedItemSavedRemoteMtime
    {
        get => _selectedItemRemoteSavedMtime;
        private set => this.RaiseAndSetIfChanged(ref _selectedItemRemoteSavedMtime, value);
    }

    /// <summary>
    /// Top-level tree shown by the view. ListRootAsync (plain listing) and CompareWithLocalAsync
    /// (comparison tree) replace its contents wholesale, and the nodes placed here have no Parent.
    /// </summary>
    public ObservableCollection<S3NodeViewModel> RootNodes { get; } = new();

    // Commands for UI buttons
    public ReactiveCommand<RxVoid, RxVoid> ConnectCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ListRootCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> UploadCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> DownloadCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> MirrorToLocalCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> MirrorFromLocalCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> WatchFromLocalCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CancelCommand { get; }
    /// <summary>
    /// Kind of the data provider. It is set only inside the class: from the resolver at
    /// construction and by SetStorageProviderKind.
    /// </summary>
    public StorageProviderKind SelectedStorageProviderKind
    {
        get => _selectedStorageProviderKind;
        private set => this.RaiseAndSetIfChanged(ref _selectedStorageProviderKind, value);
    }

    public S3BrowserViewModel(
        IS3WatchRuntime watchRuntime,
        IObjectStorageProviderFactory storageProviderFactory,
        IS3StorageProviderSelectionResolver storageProviderSelectionResolver,
        IS3ConnectionProfileResolver connectionProfileResolver,
        IWatcherFileCompletionProcessor? fileCompletionProcessor = null,
        IAppSettings? appSettings = null)
    {
        _fileCompletionProcessor = fileCompletionProcessor;
        _appSettings = appSettings;
        _watchRuntime = watchRuntime;
        _storageProviderFactory = storageProviderFactory;
        // The data and watch kinds are resolved separately and may differ; each kind gets its own
        // provider instance from the factory.
        var dataProviderKind = storageProviderSelectionResolver.ResolveDataProviderKind();
        SelectedStorageProviderKind = dataProviderKind;
        _watchProviderKind = storageProviderSelectionResolver.ResolveWatchProviderKind();
        _dataStorageProvider = _storageProviderFactory.Create(dataProviderKind);
        _watchStorageProvider = _storageProviderFactory.Create(_watchProviderKind);
        _connectionProfileResolver = connectionProfileResolver;

        // Commands built with CreateFromTask report that they cannot execute while their task is
        // still running, so a second click does nothing until the first run has ended.
        ConnectCommand = ReactiveCommand.CreateFromTask(ConnectAsync);
        ListRootCommand = ReactiveCommand.CreateFromTask(ListRootAsync);
        UploadCommand = ReactiveCommand.CreateFromTask(UploadAsync);
        DownloadCommand = ReactiveCommand.CreateFromTask(DownloadAsync);
        MirrorToLocalCommand = ReactiveCommand.CreateFromTask(MirrorToLocalAsync);
        MirrorFromLocalCommand = ReactiveCommand.CreateFromTask(MirrorFromLocalAsync);
        WatchFromLocalCommand = ReactiveCommand.CreateFromTask(WatchFromLocalAsync);
        CancelCommand = ReactiveCommand.CreateFromTask(CancelAsync);

        // This runs after the resolver field is assigned because TryApplyConnectionProfile reads
        // it. The connection fields are still empty here, so the resolver is always consulted. A
        // failure is ignored at this point and is only reported by the first connect.
        _ = TryApplyConnectionProfile(out _);
    }

    public void SetStorageProviderKind(StorageProviderKind providerKind)
    {
        // Returns early only when both the data kind and the watch kind already match the
        // requested kind.
        if (SelectedStorageProviderKind == providerKind && _watchProviderKind == providerKind)
        {
            return;
        }

        SelectedStorageProviderKind = providerKind;
        _watchProviderKind = providerKind;
        _dataStorageProvider = _storageProviderFactory.Create(providerKind);
        // Both providers are recreated from the factory, so any connection held by the old
        // instances is no longer used by this view model.
        _watchStorageProvider = _storageProviderFactory.Create(providerKind);

        // A running watch keeps the provider instance it was started with, and this suffix tells
        // the user so.
        var suffix = _watchRuntime.IsRunning ? " Running watch keeps current provider until restarted." : string.Empty;
        StatusText = $"Storage provider set to {providerKind}.{suffix}";
    }

    /// <summary>
    /// Fills the connection fields from the resolver unless bucket, access key and secret key are
    /// all already set; the endpoint is not part of that check. If the resolver fails, the fields
    /// keep their old values and the resolver's error is passed out. A null profile prefix becomes
    /// an empty string, so later prefix checks need no null handling.
    /// </summary>
    private bool TryApplyConnectionProfile(out string? error)
    {
        if (!string.IsNullOrWhiteSpace(_bucket) && !string.IsNullOrWhiteSpace(_accessKey) && !string.IsNullOrWhiteSpace(_secretKey))
        {
            error = null;
            return true;
        }

        if (!_connectionProfileResolver.TryResolve(out var profile, out error))
        {
            return false;
        }

        _endpoint = profile.Endpoint;
        _bucket = profile.Bucket;
        _accessKey = profile.AccessKey;
        _secretKey = profile.SecretKey;
        _prefix = profile.Prefix ?? string.Empty;

        error = null;
        return true;
    }

    private Task<bool> EnsureDataConnectedAsync()
    {
        return EnsureConnectedAsync(_dataStorageProvider);
    }

    /// <summary>
    /// Returns true at once for a provider that is already connected; otherwise it makes one
    /// connect attempt and reports the provider's IsConnected afterwards. Connect failures never
    /// throw out of here, because ConnectProviderAsync turns them into StatusText and, when asked,
    /// a dialog. Callers therefore read StatusText to learn the reason.
    /// </summary>
    private async Task<bool> EnsureConnectedAsync(IObjectStorageProvider provider, bool showErrorDialog = true)
    {
        if (provider.IsConnected)
        {
            return true;
        }

        await ConnectProviderAsync(provider, showErrorDialog);
        return provider.IsConnected;
    }

    private async Task ConnectAsync()
    {
        await ConnectProviderAsync(_dataStorageProvider);
    }

    /// <summary>
    /// Applies the profile first, because the connection options are built from the fields it
    /// fills. Both the missing-profile path and the failed-connect path set StatusText before any
    /// dialog is awaited. The status therefore appears even when showErrorDialog is false, as it is
    /// for the watch provider.
    /// </summary>
    private async Task ConnectProviderAsync(IObjectStorageProvider provider, bool showErrorDialog = true)
    {
        if (!TryApplyConnectionProfile(out var profileError))
        {
            StatusText = profileError ?? "S3 connection is not configured.";
            if (showErrorDialog)
            {
                await MessageBoxManager
                    .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                    .ShowAsync();
            }
            return;
        }

        try
        {
            await provider.ConnectAsync(new ObjectStorageConnectionOptions(_endpoint, _accessKey, _secretKey));
            StatusText = "Connected.";
        }
        catch (Exception ex)
        {
            StatusText = "Connect failed: " + ex.Message;
            if (showErrorDialog)
            {
                await MessageBoxManager
                    .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                    .ShowAsync();
            }
        }
    }

    /// <summary>
    /// Connects on demand and otherwise throws InvalidOperationException carrying the current
    /// StatusText, so a caller's catch shows a message such as "List failed: Connect failed: …".
    /// The listing is non-recursive and has no versions. The caller enumerates the returned
    /// sequence later, so listing errors can also appear at that point.
    /// </summary>
    private async Task<IAsyncEnumerable<StorageObjectItem>> ListAsync(string bucket, string prefix)
    {
        if (!await EnsureDataConnectedAsync())
        {
            // StatusText here is the message left by the failed connect attempt.
            throw new InvalidOperationException(StatusText);
        }

        return _dataStorageProvider.ListObjectsAsync(bucket, prefix, recursive: false, versions: false);
    }

    private async Task ListRootAsync()
    {
        try
        {
            // Normalises the configured prefix to end in exactly one slash, or to stay empty:
            // "photos" and "photos/" both become "photos/", and "a//" becomes "a/".
            var prefix = string.IsNullOrEmpty(_prefix) ? string.Empty : _prefix.TrimEnd('/') + "/";
            var items = await ListAsync(_bucket, prefix);
            // BuildStorageLevelAsync gets the raw prefix and applies the same normalisation
            // itself, so it filters keys against the same string that was listed.
            var (dirs, files) = await BuildStorageLevelAsync(items, _prefix);

            // The old tree is cleared only after the listing has been fully read, so a failed
            // listing leaves the previous nodes on screen.
            RootNodes.Clear();
            foreach (var directory in dirs)
            {
                RootNodes.Add(CreateNodeViewModel(directory));
            }

            foreach (var file in files)
            {
                RootNodes.Add(CreateNodeViewModel(file));
            }

            StatusText = "Listed root.";
        }
        catch (Exception ex)
        {
            StatusText = "List failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    /// <summary>
    /// Lazy-load callback handed to every node created in this class; file nodes are ignored. The
    /// level is listed and converted before the dispatcher call, and only the swap of children runs
    /// on the UI thread. That swap also removes the placeholder added by CreateNodeViewModel.
    /// Failures only update StatusText and show no dialog.
    /// </summary>
    private async Task OnExpandLoadAsync(S3NodeViewModel node)
    {
        try
        {
            if (!node.IsDir)
            {
                return;
            }

            var parentFullPath = node.FullPath;
            // An empty FullPath lists the root. Otherwise the folder path is ended with one slash,
            // so "docs/img" lists "docs/img/".
            var prefix = string.IsNullOrEmpty(parentFullPath) ? string.Empty : parentFullPath.TrimEnd('/') + "/";
            var items = await ListAsync(_bucket, prefix);
            var (dirs, files) = await BuildStorageLevelAsync(items, parentFullPath);

            var newChildren = new List<S3NodeViewModel>();
            foreach (var directory in dirs)
            {
                newChildren.Add(CreateNodeViewModel(directory));
            }

            foreach (var file in files)
            {
                newChildren.Add(CreateNodeViewModel(file));
            }

            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                node.Children.Clear();
                foreach (var childNode in newChildren)
                {
                    // Parent links let UploadFromPathAsync fall back from a selected file to the
                    // folder that contains it.
                    childNode.Parent = node;
                    node.Children.Add(childNode);
                }
            });
        }
        catch (Exception ex)
        {
            StatusText = "Expand failed: " + ex.Message;
        }
    }

    /// <summary>
    /// Turns one listing into the direct children of parentFullPath: sub-folder names and the files
    /// directly under it, each sorted case-insensitively. Keys are filtered with an ordinal,
    /// case-sensitive prefix match, but names are merged case-insensitively, so "Docs" and "docs"
    /// under one parent become one entry.
    /// </summary>
    private static async Task<(IReadOnlyList<StorageTreeNode> Directories, IReadOnlyList<StorageTreeNode> Files)> BuildStorageLevelAsync(
        IAsyncEnumerable<StorageObjectItem> items,
        string? parentFullPath)
    {
        var parentPrefix = string.IsNullOrEmpty(parentFullPath)
            ? string.Empty
            : parentFullPath.TrimEnd('/') + "/";
        var dirNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var fileMap = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        await foreach (var item in items)
        {
            // A null key becomes empty. It passes the filter only at the root and is then dropped
            // as an empty relative name.
            var key = item.Key ?? string.Empty;
            if (!key.StartsWith(parentPrefix, StringComparison.Ordinal))
            {
                continue;
            }

            var relative = key[parentPrefix.Length..];
            if (relative.Length == 0)
            {
                continue;
            }

            // An entry counts as a folder when the provider flags it or its key ends in "/". Only
            // the first segment below the parent is kept, so with parent "a" the key "a/b/c/"
            // yields folder "b".
            if (item.IsDirectory || key.EndsWith("/", StringComparison.Ordinal))
            {
                var directoryParts = relative.TrimEnd('/').Split('/', 2, StringSplitOptions.RemoveEmptyEntries);
                if (directoryParts.Length > 0)
                {
                    dirNames.Add(directoryParts[0]);
                }
                continue;
            }

            // A relative name that still contains "/" belongs to a deeper level and is skipped.
            // Among names that differ only in case, the last one listed wins, and negative sizes
            // are clamped to zero.
            if (!relative.Contains('/'))
            {
                // Use storage-level reported size (valid even if provider did not set FileInfo.Length)
                fileMap[relative] = Math.Max(0, item.Size);
            }
        }

        // Folder nodes get the joined path as both FullPath and Prefix, with no trailing slash;
        // with parent "docs/" and folder "img", both are "docs/img".
        var directories = dirNames
            .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
            .Select(name => new StorageTreeNode(
                true,
                name,
                string.IsNullOrEmpty(parentFullPath) ? name : parentFullPath.TrimEnd('/') + "/" + name,
                string.IsNullOrEmpty(parentFullPath) ? name : parentFullPath.TrimEnd('/') + "/" + name))
            .ToArray();

        // File nodes keep the parent's slash-terminated prefix as Prefix and carry the size:
        // parent "docs" and file "a.txt" give FullPath "docs/a.txt" and Prefix "docs/".
        var files = fileMap
            .OrderBy(kv => kv.Key, StringComparer.OrdinalIgnoreCase)
            .Select(kv => new StorageTreeNode(
                false,
                kv.Key,
                string.IsNullOrEmpty(parentFullPath) ? kv.Key : parentFullPath.TrimEnd('/') + "/" + kv.Key,
                parentPrefix,
                kv.Value))
            .ToArray();

        return (directories, files);
    }
    /// <summary>
    /// Wraps a tree node in a view model that calls OnExpandLoadAsync to load its children. A
    /// folder receives one child flagged as a placeholder and linked back to it, so it has a child
    /// before its contents are listed; the real load replaces that child. The size is not passed to
    /// the view model.
    /// </summary>
    private S3NodeViewModel CreateNodeViewModel(StorageTreeNode node)
    {
        var vm = new S3NodeViewModel(
            node.IsDir,
            node.Name,
            node.FullPath,
            node.Prefix,
            OnExpandLoadAsync,
            addPlaceholder: false);
        if (node.IsDir)
        {
            var placeholder = new S3NodeViewModel(
                false,
                string.Empty,
                string.Empty,
                string.Empty,
                OnExpandLoadAsync,
                true)
            {
                Parent = vm
            };
            vm.Children.Add(placeholder);
        }
        return vm;
    }

    // Called by view for drag & drop
    public async Task UploadFromPathAsync(string localPath)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            // Only the file name is kept, so "/tmp/cat.png" is uploaded as "cat.png" under the
            // chosen folder.
            var filename = System.IO.Path.GetFileName(localPath);

            // Choose target S3 folder
            S3NodeViewModel? targetFolderVm = null;
            // The target is the selected folder itself, else the parent of the selected item, else
            // the configured root prefix. Top-level items from ListRootAsync have no Parent, so
            // selecting one of those also falls back to the root prefix.
            if (SelectedNode != null && SelectedNode.IsDir)
            {
                targetFolderVm = SelectedNode;
            }
            else if (SelectedNode?.Parent != null)
            {
                targetFolderVm = SelectedNode.Parent;
            }

            // A folder node's Prefix is its full path, so folder "docs/img" and file "cat.png"
            // give the key "docs/img/cat.png". With no folder and an empty root prefix, the key is
            // the bare file name.
            var targetPrefix = targetFolderVm != null
                ? targetFolderVm.Prefix.TrimEnd('/') + "/"
                : (string.IsNullOrEmpty(_prefix) ? string.Empty : _prefix.TrimEnd('/') + "/");

            var objectKey = string.IsNullOrEmpty(targetPrefix)
                ? filename
                : targetPrefix + filename;

            await _dataStorageProvider.UploadAsync(_bucket, objectKey, localPath);
            StatusText = "Uploaded to " + objectKey;
            
            // If we have a mirrored directory tracked, refresh compare for that root; else refresh S3 listing minimally
            if (!string.IsNullOrWhiteSpace(_lastComparedLocalRoot))
            {
                // Once any comparison has run, the refresh rebuilds the whole comparison tree in
                // RootNodes instead of reloading one folder.
                await CompareWithLocalAsync(_lastComparedLocalRoot!);
            }
            else if (targetFolderVm != null)
            {
                // The target folder's children are reloaded first, and the folder is then marked
                // expanded so the new entry is visible.
                await OnExpandLoadAsync(targetFolderVm);
                targetFolderVm.IsExpanded = true;
            }
            else
            {
                await ListRootAsync();
            }
        }
        catch (Exception ex)
        {
            StatusText = "Upload failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    /// <summary>
    /// Downloads the selected file to the exact local path supplied by the view. The connection is
    /// checked before the selection. A folder or an empty selection is refused with a message box,
    /// and nothing is transferred. The node's FullPath is used as the object key.
    /// </summary>
    public async Task DownloadToPathAsync(string localPath)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            if (SelectedNode == null || SelectedNode.IsDir)
            {
                await MessageBoxManager
                    .GetMessageBoxStandard("S3", "Select a file to download.", ButtonEnum.Ok, Icon.None)
                    .ShowAsync();
                return;
            }

            var objectKey = SelectedNode.FullPath;
            await _dataStorageProvider.DownloadAsync(_bucket, objectKey, localPath);
            StatusText = "Downloaded " + objectKey;

            // If we have a mirrored directory tracked, refresh compare for that root
            if (!string.IsNullOrWhiteSpace(_lastComparedLocalRoot))
            {
                await CompareWithLocalAsync(_lastComparedLocalRoot!);
            }
        }
        catch (Exception ex)
        {
            StatusText = "Download failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    private async Task UploadAsync()
    {
        await MessageBoxManager
            .GetMessageBoxStandard("S3", "Use the Upload button above.", ButtonEnum.Ok, Icon.None)
            .ShowAsync();
    }

    private async Task DownloadAsync()
    {
        await MessageBoxManager
            .GetMessageBoxStandard("S3", "Use the Download button above.", ButtonEnum.Ok, Icon.None)
            .ShowAsync();
    }

    private async Task MirrorToLocalAsync()
    {
        await MessageBoxManager
            .GetMessageBoxStandard("S3", "MirrorToLocalCommand not wired yet.", ButtonEnum.Ok, Icon.None)
            .ShowAsync();
    }

    private async Task MirrorFromLocalAsync()
    {
        await MessageBoxManager
            .GetMessageBoxStandard("S3", "MirrorFromLocalCommand not wired yet.", ButtonEnum.Ok, Icon.None)
            .ShowAsync();
    }

    private async Task WatchFromLocalAsync()
    {
        await MessageBoxManager
            .GetMessageBoxStandard("S3", "WatchFromLocalCommand not wired yet.", ButtonEnum.Ok, Icon.None)
            .ShowAsync();
    }

    // Called by view after user picked local folder
    public async Task StartMirrorToLocalAsync(string localFolder)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            // The configured prefix is read once for the whole run; a blank prefix is passed to
            // the provider as null rather than as an empty string.
            var rootPrefix = _prefix;

            // Progress<T> posts each report to the synchronization context captured when it is
            // created, so if this runs on the UI thread the property updates happen there too. The
            // percentage is FilesDone over FilesTotal, truncated: 3 of 12 gives 25, and a zero
            // total gives 0 rather than a division by zero. The Deleting phase leaves the bar
            // where it was.
            var progress = new Progress<StorageTransferProgress>(p =>
            {
                switch (p.Phase)
                {
                    case StorageTransferPhase.Listing:
                        StatusText = $"Listing… ({p.FilesTotal} items)";
                        ProgressText = StatusText;
                        ProgressValue = 0;
                        break;
                    case StorageTransferPhase.Deleting:
                        StatusText = "Removing extraneous files…";
                        ProgressText = StatusText;
                        break;
                    case StorageTransferPhase.Downloading:
                        StatusText = $"Downloading: {p.CurrentKey} ({p.FilesDone}/{p.FilesTotal})";
                        ProgressText = $"{p.FilesDone}/{p.FilesTotal}";
                        ProgressValue = p.FilesTotal == 0 ? 0 : (int)(100.0 * p.FilesDone / Math.Max(1, p.FilesTotal));
                        break;
                    case StorageTransferPhase.Ready:
                        StatusText = "Ready.";
                        ProgressText = string.Empty;
                        ProgressValue = 0;
                        break;
                }
            });

            // This overload never overwrites existing local files. If a comparison has run, it is
            // rebuilt afterwards so the difference marks reflect the downloaded files.
            await _dataStorageProvider.MirrorBucketToLocalAsync(
                bucket: _bucket,
                prefix: string.IsNullOrWhiteSpace(rootPrefix) ? null : rootPrefix,
                localDir: localFolder,
                overwrite: false,
                progress: progress);

            // Refresh the comparison tree after mirroring
            if (!string.IsNullOrWhiteSpace(_lastComparedLocalRoot))
            {
                await CompareWithLocalAsync(_lastComparedLocalRoot!);
            }
        }
        catch (Exception ex)
        {
            StatusText = "Mirror failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    /// <summary>
    /// Same flow as the single-argument overload, except that the caller chooses overwrite and
    /// removeExtraneous, which are passed straight to the provider. This overload does not rebuild
    /// the comparison afterwards.
    /// </summary>
    public async Task StartMirrorToLocalAsync(string localFolder, bool overwrite, bool removeExtraneous)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            var rootPrefix = _prefix;

            var progress = new Progress<StorageTransferProgress>(p =>
            {
                switch (p.Phase)
                {
                    case StorageTransferPhase.Listing:
                        StatusText = $"Listing… ({p.FilesTotal} items)";
                        ProgressText = StatusText;
                        ProgressValue = 0;
                        break;
                    case StorageTransferPhase.Deleting:
                        StatusText = "Removing extraneous files…";
                        ProgressText = StatusText;
                        break;
                    case StorageTransferPhase.Downloading:
                        StatusText = $"Downloading: {p.CurrentKey} ({p.FilesDone}/{p.FilesTotal})";
                        ProgressText = $"{p.FilesDone}/{p.FilesTotal}";
                        ProgressValue = p.FilesTotal == 0 ? 0 : (int)(100.0 * p.FilesDone / Math.Max(1, p.FilesTotal));
                        break;
                    case StorageTransferPhase.Ready:
                        StatusText = "Ready.";
                        ProgressText = string.Empty;
                        ProgressValue = 0;
                        break;
                }
            });

            await _dataStorageProvider.MirrorBucketToLocalAsync(
                bucket: _bucket,
                prefix: string.IsNullOrWhiteSpace(rootPrefix) ? null : rootPrefix,
                localDir: localFolder,
                overwrite: overwrite,
                removeExtraneous: removeExtraneous,
                progress: progress);
        }
        catch (Exception ex)
        {
            StatusText = "Mirror failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    private Task CancelAsync()
    {
        StatusText = "Cancelled.";
        return Task.CompletedTask;
    }

    /// <summary>
    /// Uploads a local folder into the bucket under the configured prefix and reports Scanning and
    /// Uploading phases with the same percentage rule as the download mirror. When a completion
    /// processor is configured, each finished file is also handed to it. Afterwards the tree is
    /// replaced by a fresh root listing, even if a comparison tree was showing.
    /// </summary>
    public async Task StartMirrorFromLocalAsync(string localFolder, bool overwrite)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            var rootPrefix = _prefix;

            var progress = new Progress<StorageTransferProgress>(p =>
            {
                switch (p.Phase)
                {
                    case StorageTransferPhase.Scanning:
                        StatusText = $"Scanning local files… ({p.FilesTotal})";
                        ProgressText = StatusText;
                        ProgressValue = 0;
                        break;
                    case StorageTransferPhase.Uploading:
                        StatusText = $"Uploading: {p.CurrentKey} ({p.FilesDone}/{p.FilesTotal})";
                        ProgressText = $"{p.FilesDone}/{p.FilesTotal}";
                        ProgressValue = p.FilesTotal == 0 ? 0 : (int)(100.0 * p.FilesDone / Math.Max(1, p.FilesTotal));
                        break;
                    case StorageTransferPhase.Ready:
                        StatusText = "Ready.";
                        ProgressText = string.Empty;
                        ProgressValue = 0;
                        break;
                }
            });

            // The arguments are positional and follow the parameter order of
            // MirrorLocalToBucketAsync. The completion callback is built with the same prefix
            // string that the mirror receives, before blank is turned into null.
            await _dataStorageProvider.MirrorLocalToBucketAsync(
                localFolder,
                _bucket,
                string.IsNullOrWhiteSpace(rootPrefix) ? null : rootPrefix,
                overwrite,
                4,
                null,
                null,
                null,
                progress,
                null,
                BuildMirrorFileCompletedCallback(localFolder, _bucket, rootPrefix));

            // Refresh S3 view after upload
            await ListRootAsync();
        }
        catch (Exception ex)
        {
            StatusText = "Mirror failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }

    /// <summary>
    /// Returns null when no completion processor was supplied, so the provider gets no callback.
    /// Otherwise the profile id is looked up once here rather than per file. Each completed key is
    /// mapped back to its local path and processed without awaiting, and failures are logged inside
    /// ProcessMirroredFileAsync. Example with "/" as the separator: local dir "/data", prefix
    /// "photos" and key "photos/2020/a.jpg" give "/data/2020/a.jpg".
    /// </summary>
    internal Action<string>? BuildMirrorFileCompletedCallback(string localDir, string bucket, string? prefix)
    {
        if (_fileCompletionProcessor is null)
        {
            return null;
        }

        var processor = _fileCompletionProcessor;
        // The prefix, or an empty string when there is none, is passed to the processor as the
        // remote path for every file.
        var remotePath = prefix ?? string.Empty;
        var profileId = ResolveMirrorExternalDataProfileId();
        return key =>
        {
            var localPath = Path.Combine(localDir, KeyToLocalRelative(key, prefix));
            _ = ProcessMirroredFileAsync(processor, localPath, bucket, key, remotePath, profileId);
        };
    }

    /// <summary>
    /// Picks the first external data profile whose SyncRole contains "SOURCE" in any case and whose
    /// bucket, access key and secret key are all filled in. Guid.Empty is returned when there are
    /// no settings, when nothing matches, or when the lookup throws; the warning logs only the
    /// exception's type name.
    /// </summary>
    private Guid ResolveMirrorExternalDataProfileId()
    {
        if (_appSettings is null)
        {
            return Guid.Empty;
        }

        try
        {
            var profile = _appSettings.GetExternalDataProfiles(1000)
                .FirstOrDefault(p =>
                    (p.SyncRole?.Contains("SOURCE", StringComparison.OrdinalIgnoreCase) ?? false)
                    && !string.IsNullOrWhiteSpace(p.Bucket)
                    && !string.IsNullOrWhiteSpace(p.AccessKey)
                    && !string.IsNullOrWhiteSpace(p.SecretKey));
            if (profile is not null)
            {
                return profile.IdExternalDataProfile;
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Manual mirror profile id lookup failed. FailureType={FailureType}", ex.GetType().Name);
        }

        return Guid.Empty;
    }

    /// <summary>
    /// This runs detached from the mirror, so it catches every exception itself; one that escaped
    /// would sit unobserved in the discarded task. CancellationToken.None means nothing in this
    /// view model can stop the processing.
    /// </summary>
    private static async Task ProcessMirroredFileAsync(
        IWatcherFileCompletionProcessor processor,
        string localPath,
        string bucket,
        string key,
        string remotePath,
        Guid profileId)
    {
        try
        {
            await processor.ProcessAsync(
                new PairingFileInfo
                {
                    Filename = localPath,
                    Bucket = bucket,
                    ObjectKey = key,
                    idExternalDataProfile = profileId
                },
                remotePath,
                CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Manual mirror completion processing failed. Local={Local} Key={Key}", localPath, key);
        }
    }

    /// <summary>
    /// Maps an object key to a path relative to the mirror's local folder. Backslashes in the key
    /// are treated as "/". The prefix is trimmed of slashes at both ends and removed only when the
    /// key starts with it plus "/" (ordinal). With prefix "/photos/", "photos/x/a.jpg" becomes
    /// "x/a.jpg"; a key outside the prefix, such as "other/a.jpg", is kept whole. The result uses
    /// the platform separator.
    /// </summary>
    private static string KeyToLocalRelative(string? key, string? prefix)
    {
        var relative = (key ?? string.Empty).Replace('\\', '/');
        if (string.IsNullOrWhiteSpace(prefix))
        {
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }

        var trimmedPrefix = prefix.Trim('/');
        var prefixWithSlash = trimmedPrefix.Length == 0 ? string.Empty : trimmedPrefix + "/";
        if (prefixWithSlash.Length > 0 && relative.StartsWith(prefixWithSlash, StringComparison.Ordinal))
        {
            relative = relative[prefixWithSlash.Length..];
        }

        return relative.Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// Records the local root and prefix before building, so later refreshes and the selection
    /// details use them even if the build then fails. The whole recursive tree is finished before
    /// the UI thread replaces RootNodes in one step, and the top-level nodes get a null Parent.
    /// </summary>
    public async Task CompareWithLocalAsync(string localFolder)
    {
        try
        {
            if (!await EnsureDataConnectedAsync())
            {
                return;
            }

            var rootPrefix = _prefix;
            _lastComparedLocalRoot = localFolder;
            _lastComparedPrefix = rootPrefix ?? string.Empty;

            // Build the comparison at the CURRENT prefix level with folder expansion (only differing subfolders expanded)
            var level = await BuildComparisonLevelAsync(rootPrefix, localFolder);

            // Update UI: replace RootNodes with the comparison level
            var nodes = level;
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                RootNodes.Clear();
                foreach (var n in nodes)
                {
                    n.Parent = null;
                    RootNodes.Add(n);
                }

                StatusText = "Compared with local (recursive).";
            });
        }
        catch (Exception ex)
        {
            StatusText = "Compare failed: " + ex.Message;
            await MessageBoxManager
                .GetMessageBoxStandard("S3", StatusText, ButtonEnum.Ok, Icon.Error)
                .ShowAsync();
        }
    }
    /// <summary>
    /// Builds one level of the comparison: folders first, then files, each in case-insensitive name
    /// order. prefix is null or empty at the root, and nodePrefix is its non-null form, used for
    /// shaping the remote level and for local-only file nodes. Recursion runs through
    /// AddFolderComparisonNodesAsync, with one remote listing per level, each awaited in turn.
    /// </summary>
    private async Task<List<S3NodeViewModel>> BuildComparisonLevelAsync(string? prefix, string localDir)
    {
        var nodePrefix = prefix ?? string.Empty;
        var remote = await LoadRemoteComparisonLevelAsync(prefix, nodePrefix);
        var local = LoadLocalComparisonLevel(localDir);

        var result = new List<S3NodeViewModel>();
        await AddFolderComparisonNodesAsync(result, prefix, nodePrefix, localDir, remote.DirNames, local.DirNames);
        await AddFileComparisonNodesAsync(result, prefix, nodePrefix, localDir, remote.FileNames, local.FileNames, remote.FilesByName);
        return result;
    }

    /// <summary>
    /// Lists the level under the prefix with a trailing slash ("docs" lists "docs/"; an empty
    /// prefix lists the root level). The result is reduced to case-insensitive name sets plus a
    /// name-to-node map for files. The map cannot meet duplicate keys, because
    /// BuildStorageLevelAsync has already merged names that differ only in case.
    /// </summary>
    private async Task<(HashSet<string> DirNames, HashSet<string> FileNames, Dictionary<string, StorageTreeNode> FilesByName)> LoadRemoteComparisonLevelAsync(string? prefix, string nodePrefix)
    {
        var listPrefix = BuildChildFullPath(prefix, string.Empty, includeEmptyName: true);
        var items = await ListAsync(_bucket, listPrefix);
        var (remoteDirs, remoteFiles) = await BuildStorageLevelAsync(items, nodePrefix);
        return (
            remoteDirs.Select(d => d.Name).ToHashSet(StringComparer.OrdinalIgnoreCase),
            remoteFiles.Select(f => f.Name).ToHashSet(StringComparer.OrdinalIgnoreCase),
            remoteFiles.ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Reads only the immediate sub-folders and files of localDir, by name. A missing folder yields
    /// two empty sets, so every remote entry at this level becomes remote-only.
    /// </summary>
    private static (HashSet<string> DirNames, HashSet<string> FileNames) LoadLocalComparisonLevel(string localDir)
    {
        if (!Directory.Exists(localDir))
        {
            return (new HashSet<string>(StringComparer.OrdinalIgnoreCase), new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        return (
            Directory.EnumerateDirectories(localDir)
                .Select(Path.GetFileName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Cast<string>()
                .ToHashSet(StringComparer.OrdinalIgnoreCase),
            Directory.EnumerateFiles(localDir)
                .Select(Path.GetFileName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Cast<string>()
                .ToHashSet(StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Every folder present on both sides is descended into, whatever it contains. A folder present
    /// on one side only gets RemoteOnly or LocalOnly and no children. A folder's own status is
    /// computed after its children, so differences roll up level by level. When two names differ
    /// only in case, Union keeps the remote spelling, and the local child path is joined with it.
    /// </summary>
    private async Task AddFolderComparisonNodesAsync(
        ICollection<S3NodeViewModel> target,
        string? prefix,
        string nodePrefix,
        string localDir,
        HashSet<string> remoteDirNames,
        HashSet<string> localDirNames)
    {
        var allDirs = remoteDirNames
            .Union(localDirNames, StringComparer.OrdinalIgnoreCase)
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase);

        foreach (var dirName in allDirs)
        {
            var existsRemote = remoteDirNames.Contains(dirName);
            var existsLocal = localDirNames.Contains(dirName);
            var childFull = BuildChildFullPath(prefix, dirName);

            var vm = CreateCompareFolderNode(dirName, childFull);

            if (existsRemote && existsLocal)
            {
                var childLocal = Path.Combine(localDir, dirName);
                var childTree = await BuildComparisonLevelAsync(childFull, childLocal);
                vm.Children.Clear();
                foreach (var child in childTree)
                {
                    child.Parent = vm;
                    vm.Children.Add(child);
                }

                vm.Diff = AggregateFolderDiff(vm);
            }
            else
            {
                vm.Diff = existsRemote ? DiffStatus.RemoteOnly : DiffStatus.LocalOnly;
            }

            target.Add(vm);
        }
    }

    /// <summary>
    /// Files on both sides are classified by CompareFileAsync. Remote-only files reuse the listed
    /// node, and local-only files get a node without a size whose Prefix is the level's prefix. The
    /// map lookup always succeeds for a remote name, because the name set and the map come from the
    /// same listing.
    /// </summary>
    private async Task AddFileComparisonNodesAsync(
        ICollection<S3NodeViewModel> target,
        string? prefix,
        string nodePrefix,
        string localDir,
        HashSet<string> remoteFileNames,
        HashSet<string> localFileNames,
        IReadOnlyDictionary<string, StorageTreeNode> filesByName)
    {
        var allFiles = remoteFileNames
            .Union(localFileNames, StringComparer.OrdinalIgnoreCase)
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase);

        foreach (var fileName in allFiles)
        {
            var existsRemote = remoteFileNames.Contains(fileName);
            var existsLocal = localFileNames.Contains(fileName);
            var fileFull = BuildChildFullPath(prefix, fileName);

            if (existsRemote && existsLocal && filesByName.TryGetValue(fileName, out var item))
            {
                var vm = CreateNodeViewModel(item);
                vm.DisableLazyLoad = true;
                var localFile = Path.Combine(localDir, fileName);
                // Each file present on both sides costs one more remote listing inside
                // CompareFileAsync, which reads the object's timestamp.
                vm.Diff = await CompareFileAsync(fileFull, localFile, item.Size);
                target.Add(vm);
                continue;
            }

            if (existsRemote && filesByName.TryGetValue(fileName, out var remoteItem))
            {
                var vm = CreateNodeViewModel(remoteItem);
                vm.DisableLazyLoad = true;
                vm.Diff = DiffStatus.RemoteOnly;
                target.Add(vm);
                continue;
            }

            if (existsLocal)
            {
                target.Add(CreateLocalOnlyFileNode(fileName, fileFull, nodePrefix));
            }
        }
    }

    /// <summary>
    /// Folder nodes here get no placeholder child, and their Prefix equals the full path, as for
    /// folders from BuildStorageLevelAsync, so uploads into them build keys the same way.
    /// </summary>
    private S3NodeViewModel CreateCompareFolderNode(string name, string fullPath)
    {
        return new S3NodeViewModel(true, name, fullPath, fullPath, OnExpandLoadAsync, false)
        {
            DisableLazyLoad = true
        };
    }

    private S3NodeViewModel CreateLocalOnlyFileNode(string name, string fullPath, string nodePrefix)
    {
        return new S3NodeViewModel(false, name, fullPath, nodePrefix, OnExpandLoadAsync, false)
        {
            DisableLazyLoad = true,
            Diff = DiffStatus.LocalOnly
        };
    }

    /// <summary>
    /// Joins a prefix and a name with exactly one "/": ("docs/", "a") gives "docs/a" and (null,
    /// "a") gives "a". With an empty name, the prefix comes back unchanged, or slash-terminated
    /// when includeEmptyName is set ("docs" gives "docs/"), which is the form used to list a level.
    /// An empty prefix returns the name as it is.
    /// </summary>
    private static string BuildChildFullPath(string? prefix, string name, bool includeEmptyName = false)
    {
        if (string.IsNullOrEmpty(prefix))
        {
            return name;
        }

        if (string.IsNullOrEmpty(name))
        {
            return includeEmptyName ? prefix.TrimEnd('/') + "/" : prefix;
        }

        return prefix.TrimEnd('/') + "/" + name;
    }

    /// <summary>
    /// Folds the children's statuses into one. A Different child, or changes on both the local side
    /// (LocalOnly, LocalChanged) and the remote side (RemoteOnly, RemoteChanged), give Different;
    /// changes on one side only give LocalChanged or RemoteChanged; no children or none of these
    /// give None. Example: LocalOnly plus RemoteChanged gives Different, while two LocalOnly files
    /// give LocalChanged.
    /// </summary>
    private DiffStatus AggregateFolderDiff(S3NodeViewModel folder)
    {
        if (!folder.Children.Any())
        {
            return DiffStatus.None;
        }

        var hasLocalSide = folder.Children.Any(c => c.Diff == DiffStatus.LocalOnly || c.Diff == DiffStatus.LocalChanged);
        var hasRemoteSide = folder.Children.Any(c => c.Diff == DiffStatus.RemoteOnly || c.Diff == DiffStatus.RemoteChanged);
        var hasDifferent = folder.Children.Any(c => c.Diff == DiffStatus.Different);

        if (hasDifferent || hasLocalSide && hasRemoteSide)
        {
            return DiffStatus.Different;
        }

        if (hasLocalSide)
        {
            return DiffStatus.LocalChanged;
        }

        if (hasRemoteSide)
        {
            return DiffStatus.RemoteChanged;
        }

        return DiffStatus.None;
    }

    private static DateTimeOffset RoundToSecondUtc(DateTimeOffset dto)
    {
        // Round to the nearest whole second (in UTC)
        var utc = dto.UtcDateTime;
        var rounded = (utc.Ticks + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond;
        return new DateTimeOffset(new DateTime(rounded, DateTimeKind.Utc));
    }

    private static bool NearlyEqual(DateTimeOffset a, DateTimeOffset b) => (a - b).Duration() <= TimeTol;
    /// <summary>
    /// Greater(a, b) holds only when a is more than one second after b, and Less(a, b) only when a
    /// is more than one second before b; within a second, neither holds.
    /// </summary>
    private static bool Greater(DateTimeOffset a, DateTimeOffset b) => (a - b) > TimeTol;
    private static bool Less(DateTimeOffset a, DateTimeOffset b) => (b - a) > TimeTol;

    /// <summary>
    /// Classifies a file that exists on both sides. The remote object is read again, and if it is
    /// no longer found the file counts as LocalOnly. Without a remote timestamp, equal sizes mean
    /// None and anything else, including an unknown size, means Different. Any exception yields
    /// Different.
    /// </summary>
    private async Task<DiffStatus> CompareFileAsync(string remoteKey, string localPath, long? remoteSize)
    {
        try
        {
            var fi = new FileInfo(localPath);
            var localTime = new DateTimeOffset(fi.LastWriteTimeUtc);

            var remoteItem = await TryGetRemoteItemAsync(remoteKey);
            if (remoteItem is null)
            {
                return DiffStatus.LocalOnly;
            }

            if (remoteItem.LastModifiedUtc is not { } r0)
            {
                // Fallback when no timestamp is available
                return remoteSize.HasValue && remoteSize.Value == fi.Length
                    ? DiffStatus.None
                    : DiffStatus.Different;
            }

            var remoteTime = r0;

            // Determine asymmetrical change flags using metadata comparison.
            bool remoteChangedFlag = false;
            bool localChangedFlag = false;
            // With a saved remote mtime from an earlier sync, both sides are judged against that
            // baseline. The remote side changed if its time is more than a second after the
            // baseline, and the local side changed if its write time is more than a second after
            // that same baseline. Example: baseline 10:00:00, remote 10:05:00, local 10:00:00.5
            // give a remote change only. Without a baseline, only the side that is newer by more
            // than a second is marked.
            if (MinIOS3.LocalFileSyncMetadata.TryReadRemoteMtimeUtc(localPath, out var savedRemoteMtime))
            {
                // We synced this file before.
                if (Less(savedRemoteMtime, remoteTime))
                {
                    remoteChangedFlag = true;
                }
                if (Greater(localTime, savedRemoteMtime))
                {
                    localChangedFlag = true;
                }
            }
            else
            {
                // Never synced — no baseline. Fall back to straight time comparison.
                if (Greater(localTime, remoteTime))
                {
                    localChangedFlag = true;
                }
                else if (Greater(remoteTime, localTime))
                {
                    remoteChangedFlag = true;
                }
            }

            // Mutually exclusive determination (exactly one outcome)
            if (remoteChangedFlag && localChangedFlag)
            {
                // Decide majority side: prefer newer timestamp
                if (Greater(localTime, remoteTime)) return DiffStatus.LocalChanged;
                if (Greater(remoteTime, localTime)) return DiffStatus.RemoteChanged;
                // Both sides changed and their times are within one second of each other, so
                // neither side wins.
                return DiffStatus.Different;
            }

            if (remoteChangedFlag) return DiffStatus.RemoteChanged;
            if (localChangedFlag) return DiffStatus.LocalChanged;

            return DiffStatus.None;
        }
        catch
        {
            return DiffStatus.Different;
        }
    }

    /// <summary>
    /// Fills the four detail strings for the selected node. Every Diff value not listed, including
    /// None, is shown as "Synchronized", so nodes from a plain listing show it too. Local details
    /// need a prior comparison. The remote time comes from a fresh listing, which can itself start
    /// a connection attempt. Times use the round-trip "o" format, and each half has its own catch,
    /// so a local failure does not hide the remote time.
    /// </summary>
    private async Task UpdateSelectedDetailsAsync(S3NodeViewModel? node)
    {
        if (node is null)
        {
            SelectedItemStatus = string.Empty;
            SelectedItemLocalModified = string.Empty;
            SelectedItemRemoteModified = string.Empty;
            SelectedItemSavedRemoteMtime = string.Empty;
            return;
        }

        
        string statusText = node.Diff switch
        {
            DiffStatus.LocalOnly => "Local only",
            DiffStatus.RemoteOnly => "Remote only",
            DiffStatus.LocalChanged => "Local changed",
            DiffStatus.RemoteChanged => "Remote changed",
            DiffStatus.Different => "Different",
            _ => "Synchronized"
        };
        SelectedItemStatus = statusText;


        try
        {
            var localPath = GetLocalPathForNode(node);
            if (localPath is null)
            {
                SelectedItemLocalModified = string.Empty;
                SelectedItemSavedRemoteMtime = string.Empty;
            }
            else
            {
                // Folders show the write time of their local directory, but the saved remote mtime
                // is only looked up for files.
                if (node.IsDir)
                {
                    if (Directory.Exists(localPath))
                    {
                        var dt = Directory.GetLastWriteTimeUtc(localPath);
                        SelectedItemLocalModified = dt.ToString("o");
                    }
                    else
                    {
                        SelectedItemLocalModified = "not present";
                    }

                    SelectedItemSavedRemoteMtime = "—";
                }
                else
                {
                    if (File.Exists(localPath))
                    {
                        var dt = File.GetLastWriteTimeUtc(localPath);
                        SelectedItemLocalModified = dt.ToString("o");
                    }
                    else
                    {
                        SelectedItemLocalModified = "not present";
                    }

                    // This saved value is the baseline CompareFileAsync uses; "not set" means that
                    // comparison falls back to comparing the two times directly.
                    if (File.Exists(localPath) && MinIOS3.LocalFileSyncMetadata.TryReadRemoteMtimeUtc(localPath, out var saved))
                    {
                        SelectedItemSavedRemoteMtime = saved.UtcDateTime.ToString("o");
                    }
                    else
                    {
                        SelectedItemSavedRemoteMtime = "not set";
                    }
                }
            }
        }
        catch
        {
            SelectedItemLocalModified = "n/a";
            SelectedItemSavedRemoteMtime = "n/a";
        }

        try
        {
            if (node.IsDir)
            {
                SelectedItemRemoteModified = "—"; // folders don't have unified LastModified in current model
            }
            else
            {
                var remoteItem = await TryGetRemoteItemAsync(node.FullPath);
                SelectedItemRemoteModified = remoteItem?.LastModifiedUtc?.ToString("o") ?? "not present";
            }
        }
        catch
        {
            SelectedItemRemoteModified = "n/a";
        }
    }

    /// <summary>
    /// Maps a node's FullPath to a path under the last compared local root by removing the compared
    /// prefix, case-insensitively. With prefix "photos" and root "/data/p", "photos/2020/a.jpg"
    /// gives "/data/p/2020/a.jpg", and "photos" itself gives the root. A path outside the prefix
    /// falls back to the node's name directly under the root. Returns null when no comparison has
    /// run.
    /// </summary>
    private string? GetLocalPathForNode(S3NodeViewModel node)
    {
        if (string.IsNullOrWhiteSpace(_lastComparedLocalRoot))
        {
            return null;
        }

        var prefix = _lastComparedPrefix ?? string.Empty;
        var full = node.FullPath ?? node.Name;

        string rel;
        if (string.IsNullOrEmpty(prefix))
        {
            rel = full;
        }
        else
        {
            var cleanPrefix = prefix.TrimEnd('/');
            if (string.Equals(full, cleanPrefix, StringComparison.OrdinalIgnoreCase))
            {
                rel = string.Empty;
            }
            else if (full.StartsWith(cleanPrefix + "/", StringComparison.OrdinalIgnoreCase))
            {
                rel = full.Substring(cleanPrefix.Length + 1);
            }
            else
            {
                // Fallback: just use the node's leaf name
                rel = node.Name;
            }
        }

        if (string.IsNullOrEmpty(rel))
        {
            return _lastComparedLocalRoot;
        }

        return System.IO.Path.Combine(_lastComparedLocalRoot, rel.Replace('/', System.IO.Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// Finds an object by listing with its own key as the prefix and taking the entry whose key
    /// matches exactly (ordinal) and is not a folder. Listing "a.txt" may also return "a.txt.bak",
    /// which is skipped. Returns null when nothing matches, and throws through ListAsync when no
    /// connection can be made.
    /// </summary>
    private async Task<StorageObjectItem?> TryGetRemoteItemAsync(string key)
    {
        var items = await ListAsync(_bucket, key);
        await foreach (var it in items)
        {
            if (!it.IsDirectory && string.Equals(it.Key, key, StringComparison.Ordinal))
            {
                return it;
            }
        }
        return null;
    }

    /// <summary>
    /// Prefix depends on the kind: for folders it equals FullPath, and for files it is the parent's
    /// slash-terminated prefix. Size is set only for files.
    /// </summary>
    private sealed record StorageTreeNode(bool IsDir, string Name, string FullPath, string Prefix, long? Size = null);

    /// <summary>
    /// Computed from the selected node's Diff on every read; no selection gives false.
    /// </summary>
    public bool IsLocalOnly => SelectedNode?.Diff == DiffStatus.LocalOnly;
    public bool IsRemoteOnly => SelectedNode?.Diff == DiffStatus.RemoteOnly;
    public bool IsDifferent => SelectedNode?.Diff == DiffStatus.Different;

    /// <summary>
    /// Stops a running watch and sends the runtime's status messages to StatusText. Otherwise it
    /// needs the main window to be an S3BrowserWindow under the classic desktop lifetime. It
    /// returns silently if it is not, if no folder is picked, or if the options dialog is not
    /// confirmed. A call with no arguments binds to this overload, because C# prefers a candidate
    /// that needs no default values filled in.
    /// </summary>
    public async Task ToggleWatchAsync()
    {
        if (_watchRuntime.IsRunning)
        {
            await _watchRuntime.StopAsync(status => StatusText = status);
            return;
        }

        // Start watch: pick a local folder to watch
        var win = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow as Views.S3BrowserWindow;
        if (win is null) return;

        var folder = await win.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Select local folder to watch & mirror to S3",
            AllowMultiple = false
        });

        var src = folder?.FirstOrDefault();
        if (src is null) return;

        var dlg = new Views.MirrorToLocalOptionsDialog();
        if (!await dlg.ShowDialog<bool>(win))
        {
            return;
        }

        // The dialog's RemoveExtraneous choice becomes removeOnDelete for the watch.
        var removeOnDelete = dlg.RemoveExtraneous;
        await StartWatchAsync(src.Path.LocalPath, removeOnDelete, dlg.Overwrite);
    }

    /// <summary>
    /// Stops a running watch the same way. Starting one needs a folder from the caller; a blank
    /// folder does nothing and shows no dialog.
    /// </summary>
    public async Task ToggleWatchAsync(string? localFolder = null, bool removeOnDelete = false, bool overwrite = false)
    {
        if (_watchRuntime.IsRunning)
        {
            await _watchRuntime.StopAsync(status => StatusText = status);
            return;
        }

        if (string.IsNullOrWhiteSpace(localFolder))
        {
            return;
        }

        await StartWatchAsync(localFolder, removeOnDelete, overwrite);
    }
    /// <summary>
    /// Builds the runtime request from the watch provider instance, the bucket and the current
    /// prefix (null when blank), together with a status callback and
    /// RefreshComparedLocalSnapshotAsync. The request holds these values as they are now, so later
    /// changes to _prefix or to the provider kind do not reach a running watch.
    /// </summary>
    private async Task StartWatchAsync(string localFolder, bool removeOnDelete, bool overwrite)
    {
        var provider = await ResolveWatchProviderForStartAsync();
        if (provider is null)
        {
            return;
        }

        await _watchRuntime.StartAsync(new S3WatchRuntimeRequest(
            provider,
            localFolder,
            _bucket,
            string.IsNullOrWhiteSpace(_prefix) ? null : _prefix,
            removeOnDelete,
            overwrite,
            status => StatusText = status,
            RefreshComparedLocalSnapshotAsync));
    }

    /// <summary>
    /// Connects the watch provider without any dialog. On failure, the connect error written by
    /// ConnectProviderAsync is replaced by a short message naming the provider kind, and returning
    /// null stops the start.
    /// </summary>
    private async Task<IObjectStorageProvider?> ResolveWatchProviderForStartAsync()
    {
        if (await EnsureConnectedAsync(_watchStorageProvider, showErrorDialog: false))
        {
            return _watchStorageProvider;
        }

        StatusText = $"Watch provider '{_watchProviderKind}' connection failed.";
        return null;
    }

    /// <summary>
    /// Sets the configured prefix to the local folder's last path segment ("/work/photos" gives
    /// "photos") and then compares. The new value stays in _prefix, so later listings, uploads,
    /// mirrors and watches use it too. A blank or missing folder does nothing. The catch covers
    /// failures before the comparison, such as a rejected path; CompareWithLocalAsync reports its
    /// own errors with a dialog.
    /// </summary>
    public async Task CompareWithLocalWatcherMappingAsync(string localFolder)
    {
        if (string.IsNullOrWhiteSpace(localFolder))
        {
            return;
        }

        try
        {
            var dirInfo = new DirectoryInfo(localFolder);
            if (!dirInfo.Exists)
            {
                return;
            }

            // Keep comparison aligned with watcher behavior: local folder name maps to S3 prefix.
            _prefix = dirInfo.Name;
            await CompareWithLocalAsync(dirInfo.FullName);
        }
        catch
        {
            // Ignore compare refresh failures; watcher loop remains active.
        }
    }

    /// <summary>
    /// Callback for the watch runtime. It reruns the last comparison if there is one and does
    /// nothing otherwise, so a watch started without a comparison leaves the plain listing in
    /// place.
    /// </summary>
    private async Task RefreshComparedLocalSnapshotAsync()
    {
        if (!string.IsNullOrWhiteSpace(_lastComparedLocalRoot))
        {
            await CompareWithLocalAsync(_lastComparedLocalRoot!);
        }
    }
}
