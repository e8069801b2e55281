/*
 * Backs a dialog that deletes cached data. It can empty the metadata cache directory, or empty
 * both cache directories and recreate them. When the disk cache is enabled and its directory
 * exists, it also uses a DiskCacheCliService to clear unpinned data, unpin everything or unpin a
 * checked subset. BuildTree turns the service's flat list of pinned URIs into PinnedItemNode trees
 * held in PinnedTreeRoots, which the selection view binds to. IsBusy is shared by the clearing,
 * unpinning and selection commands, and while it is set their CanExecute hooks disable them. Only
 * UnpinSelected creates the CancellationTokenSource that CancelOperation triggers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Models;
using obveLin.Services;
using obveLin.Util;
using Microsoft.Extensions.Logging;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Models;
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace obveLin.ViewModels;

public partial class ClearCachesDialogViewModel : ObservableObject
{
    private readonly string _metadataCacheLocation;
    private readonly string _diskCacheLocation;
    private readonly bool _diskCacheEnabled;
    /// <summary>
    /// Null when CanUseCli was false at construction; every method that calls the service returns
    /// early in that case.
    /// </summary>
    private readonly DiskCacheCliService? _cliService;

    /// <summary>
    /// Each change makes the six listed commands re-query CanExecute, so starting an operation
    /// disables them and the finally blocks re-enable them.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ClearEverythingCommand))]
    [NotifyCanExecuteChangedFor(nameof(ClearMetadataCacheCommand))]
    [NotifyCanExecuteChangedFor(nameof(ClearUnpinnedDiskCacheCommand))]
    [NotifyCanExecuteChangedFor(nameof(ClearAllPinnedCommand))]
    [NotifyCanExecuteChangedFor(nameof(ShowPinnedSelectionCommand))]
    [NotifyCanExecuteChangedFor(nameof(UnpinSelectedCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private bool _isSelectingPinned;

    [ObservableProperty]
    private bool _pinnedItemsLoaded;

    [ObservableProperty]
    private bool _isPinnedLoading;

    [ObservableProperty]
    private bool _isCancellable;

    [ObservableProperty]
    private bool _isCancelling;

    /// <summary>
    /// Exists only while UnpinSelected runs: it is created there and disposed and nulled in that
    /// method's finally block.
    /// </summary>
    private CancellationTokenSource? _cts;

    /// <summary>
    /// Evaluated on every read, so if the disk cache directory disappears after construction,
    /// CanExecuteCliCommand turns false the next time it is queried, even though _cliService stays
    /// set.
    /// </summary>
    public bool CanUseCli => _diskCacheEnabled && Directory.Exists(_diskCacheLocation);

    public string MetadataCacheDisplay => _metadataCacheLocation;
    public string DiskCacheDisplay => _diskCacheLocation;

    public ObservableCollection<PinnedItemNode> PinnedTreeRoots { get; } = [];

    /// <summary>
    /// The CLI service is created only if CanUseCli holds at this moment; nothing creates it later.
    /// </summary>
    public ClearCachesDialogViewModel(string metadataCacheLocation, string diskCacheLocation, bool diskCacheEnabled)
    {
        _metadataCacheLocation = metadataCacheLocation;
        _diskCacheLocation = diskCacheLocation;
        _diskCacheEnabled = diskCacheEnabled;

        if (CanUseCli)
            _cliService = new DiskCacheCliService(diskCacheLocation);
    }

    [RelayCommand]
    private void CancelOperation()
    {
        // The pattern skips a null or already-cancelled source, so a click when no unpin is
        // running, or a repeated click, does nothing.
        if (_cts is { IsCancellationRequested: false })
        {
            _cts.Cancel();
            IsCancelling = true;
            StatusMessage = "Cancelling...";
        }
    }

    /// <summary>
    /// Switches to the selection view and fetches only when nothing is loaded yet or a clear has
    /// reset PinnedItemsLoaded; the IsPinnedLoading check prevents a second concurrent fetch.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanExecuteCliCommand))]
    private async Task ShowPinnedSelection()
    {
        IsSelectingPinned = true;
        HasError = false;
        StatusMessage = string.Empty;

        if (!PinnedItemsLoaded && !IsPinnedLoading)
            await LoadPinnedItemsAsync();
    }

    [RelayCommand]
    private void BackToMain()
    {
        IsSelectingPinned = false;
    }

    /// <summary>
    /// Has no CanExecute, so it can run while IsBusy is set. It expands only the root buckets and
    /// discards any expanded or collapsed state the user had set.
    /// </summary>
    [RelayCommand]
    private async Task LoadPinnedItemsAsync()
    {
        if (_cliService == null)
            return;

        IsPinnedLoading = true;
        try
        {
            var entries = await _cliService.ListPinnedAsync();
            var roots = BuildTree(entries);

            // The old tree is cleared only after the fetch and build succeed, so a failure leaves
            // the previous tree displayed.
            PinnedTreeRoots.Clear();
            foreach (var r in roots)
            {
                r.IsExpanded = true;
                PinnedTreeRoots.Add(r);
            }

            PinnedItemsLoaded = true;
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Failed to load pinned items: " + ex.Message;
            Logger.Log($"Failed to load pinned items: {ex}", LogLevel.Error, "GUI");
        }
        finally
        {
            IsPinnedLoading = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteCommand))]
    private async Task ClearEverything()
    {
        // Confirmation comes before IsBusy is set, so declining leaves every flag and message
        // untouched.
        if (!await ConfirmAsync(
                "Clear everything",
                "This will permanently delete the metadata cache, disk cache, and all pinned files. Are you sure?",
                "Clear Everything"))
            return;

        IsBusy = true;
        HasError = false;
        StatusMessage = "Clearing all caches...";

        try
        {
            // Runs the file deletion off the UI thread. The metadata directory is emptied
            // unconditionally and the disk cache only if it exists, then both paths go to
            // QuaronexService.CreateAppDirectories.
            await Task.Run(() =>
            {
                PathUtil.DeleteDirectoryContents(_metadataCacheLocation);
                if (Directory.Exists(_diskCacheLocation))
                    PathUtil.DeleteDirectoryContents(_diskCacheLocation);
                QuaronexService.CreateAppDirectories(_metadataCacheLocation, _diskCacheLocation);
            });

            StatusMessage = "All caches cleared successfully.";
            // Dropping the tree and resetting PinnedItemsLoaded makes the next ShowPinnedSelection
            // fetch again instead of showing deleted pins.
            PinnedTreeRoots.Clear();
            PinnedItemsLoaded = false;
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Error clearing caches: " + ex.Message;
            Logger.Log($"ClearEverything failed: {ex}", LogLevel.Error, "GUI");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteCommand))]
    private async Task ClearMetadataCache()
    {
        // No confirmation is asked here, and unlike ClearEverything, failures are not logged.
        IsBusy = true;
        HasError = false;
        StatusMessage = "Clearing metadata cache...";

        try
        {
            await Task.Run(() =>
            {
                PathUtil.DeleteDirectoryContents(_metadataCacheLocation);
                // Directory.CreateDirectory does nothing if the directory is still present, so the
                // directory is guaranteed to exist afterwards.
                Directory.CreateDirectory(_metadataCacheLocation);
            });
            StatusMessage = "Metadata cache cleared.";
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Error: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteCliCommand))]
    private async Task ClearUnpinnedDiskCache()
    {
        if (_cliService == null)
            return;

        IsBusy = true;
        HasError = false;
        StatusMessage = "Clearing unpinned disk cache...";

        try
        {
            // The service's message is shown as-is; HasError is set only when an exception is
            // thrown, not by the content of the result.
            var result = await _cliService.ClearUnpinnedAsync();
            StatusMessage = result.Message;
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Error: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteCliCommand))]
    private async Task ClearAllPinned()
    {
        if (_cliService == null)
            return;

        if (!await ConfirmAsync(
                "Unpin all items",
                "This will remove all pinned files and directories from the disk cache. Are you sure?",
                "Unpin All"))
            return;

        IsBusy = true;
        HasError = false;
        StatusMessage = "Clearing all pinned items...";

        try
        {
            // The tree is cleared only after the call returns without throwing, so a failed unpin
            // keeps the current tree.
            var result = await _cliService.ClearAllPinnedAsync();
            StatusMessage = result.Message;
            PinnedTreeRoots.Clear();
            PinnedItemsLoaded = false;
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Error: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteCliCommand))]
    private async Task UnpinSelected()
    {
        if (_cliService == null)
            return;

        // Gathers the checked URIs from every root; GetCheckedUris on each node decides which
        // nodes count.
        var uris = PinnedTreeRoots
            .SelectMany(r => r.GetCheckedUris())
            .ToList();

        // With nothing checked, the method returns before IsBusy is set and leaves HasError as it
        // was.
        if (uris.Count == 0)
        {
            StatusMessage = "No items selected.";
            return;
        }

        IsBusy = true;
        IsCancellable = true;
        IsCancelling = false;
        HasError = false;
        StatusMessage = $"Unpinning {uris.Count} items...";
        // A fresh source for each run, so a cancel from an earlier run cannot affect this one.
        _cts = new CancellationTokenSource();

        try
        {
            // If cancellation surfaces as an exception, it falls into the catch below and is
            // reported like any other error; the reload is then skipped.
            var result = await _cliService.UnpinAsync(uris, _cts.Token);
            StatusMessage = result.Message;

            // Reload preserving the user's expanded / collapsed state.
            await ReloadPinnedItemsPreservingState();
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Error: " + ex.Message;
        }
        finally
        {
            // Nulling the field after disposal makes CancelOperation ignore clicks once the run
            // has ended.
            _cts.Dispose();
            _cts = null;
            IsCancellable = false;
            IsCancelling = false;
            IsBusy = false;
        }
    }

    /// <summary>
    /// Re-fetch pinned items from the CLI and rebuild the tree while
    /// preserving which nodes are expanded vs. collapsed.
    /// </summary>
    private async Task ReloadPinnedItemsPreservingState()
    {
        if (_cliService == null)
            return;

        // Capture expanded state from the current tree (must run on UI thread).
        var expandedUris = new HashSet<string>(StringComparer.Ordinal);
        foreach (var root in PinnedTreeRoots)
            root.CollectExpandedUris(expandedUris);

        // Setting IsPinnedLoading stops ShowPinnedSelection from starting a parallel
        // LoadPinnedItemsAsync during the reload.
        IsPinnedLoading = true;
        try
        {
            var entries = await _cliService.ListPinnedAsync();
            var roots = BuildTree(entries);

            // Restore expanded state on the newly-built tree before binding.
            foreach (var r in roots)
                r.RestoreExpandedState(expandedUris);

            // Unlike LoadPinnedItemsAsync, roots are not forced open. Expansion comes only from
            // the captured URI set, so a node whose URI was not in that set gets whatever
            // RestoreExpandedState leaves it with.
            PinnedTreeRoots.Clear();
            foreach (var r in roots)
                PinnedTreeRoots.Add(r);

            PinnedItemsLoaded = true;
        }
        catch (Exception ex)
        {
            HasError = true;
            StatusMessage = "Failed to reload pinned items: " + ex.Message;
            Logger.Log($"Failed to reload pinned items: {ex}", LogLevel.Error, "GUI");
        }
        finally
        {
            IsPinnedLoading = false;
        }
    }

    private bool CanExecuteCommand() => !IsBusy;

    private bool CanExecuteCliCommand() => !IsBusy && CanUseCli;

    /// <summary>
    /// Returns true only when the clicked button's name equals confirmButton; Cancel or any other
    /// way of closing the box yields false.
    /// </summary>
    private async Task<bool> ConfirmAsync(string title, string message, string confirmButton)
    {
        var messageBoxCustomParams = new MessageBoxCustomParams
        {
            ContentTitle = title,
            ContentMessage = message,
            ButtonDefinitions =
            [
                new ButtonDefinition() { Name = "Cancel", IsCancel = true },
                new ButtonDefinition() { Name = confirmButton }
            ],
            MaxWidth = 600,
        };
        var box = MessageBoxManager.GetMessageBoxCustom(messageBoxCustomParams);
        string result;
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime classicDesktop)
        {
            // Finds the window whose DataContext is this view model and shows the box modal to it,
            // then reactivates that window so focus returns to the dialog.
            var ownerWindow = classicDesktop.Windows.FirstOrDefault(w => w.DataContext == this);
            if (ownerWindow != null)
            {
                result = await box.ShowWindowDialogAsync(ownerWindow);
                ownerWindow.Activate();
            }
            else
            {
                // Without an owner window, the box is shown unowned.
                result = await box.ShowAsync();
            }
        }
        else
        {
            result = await box.ShowAsync();
        }

        return result == confirmButton;
    }

    /// <summary>
    /// Build a tree from flat pinned entries.
    /// Parses URIs directly instead of using filesystem lookups (which fail on
    /// case-insensitive filesystems when bucket names differ in case from paths).
    /// Keys are compared ordinally (case-sensitive).
    /// </summary>
    private static List<PinnedItemNode> BuildTree(IReadOnlyList<DiskCacheCliService.PinnedEntry> entries)
    {
        var nodeMap = new Dictionary<string, PinnedItemNode>(StringComparer.Ordinal);
        var createdPaths = new Dictionary<string, PinnedItemNode>(StringComparer.Ordinal);

        // Ordinal order puts a directory pin ahead of the entries inside it, so its node keeps the pinned URI.
        foreach (var entry in entries.OrderBy(e => e.Uri, StringComparer.Ordinal))
        {
            var uri = entry.Uri;
            string bucket, relPath;

            var schemeIdx = uri.IndexOf("://", StringComparison.Ordinal);
            if (schemeIdx >= 0)
            {
                var after = schemeIdx + 3;
                var slash = uri.IndexOf('/', after);
                if (slash >= 0)
                {
                    bucket = uri[..slash];
                    relPath = uri[(slash + 1)..];
                }
                else
                {
                    bucket = uri;
                    relPath = string.Empty;
                }
            }
            else
            {
                bucket = uri;
                relPath = string.Empty;
            }

            if (!nodeMap.TryGetValue(bucket, out var bucketNode))
            {
                bucketNode = new PinnedItemNode(bucket, bucket, PinnedNodeType.Bucket, 0, PinnedFileStatus.Complete);
                nodeMap[bucket] = bucketNode;
            }

            if (string.IsNullOrEmpty(relPath))
            {
                bucketNode.IsPinnedEntry = true;
                // Sizes add up here, so duplicate bucket-level entries sum, while the status of
                // the last one wins.
                bucketNode.SizeBytes += entry.SizeBytes;
                bucketNode.Status = ParseStatus(entry.Status);
            }
            else
            {
                // RemoveEmptyEntries means "dir/" yields just "dir", so a trailing slash or a
                // doubled slash never creates an empty-named node.
                var parts = relPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
                var current = bucketNode;
                var accum = new System.Text.StringBuilder(bucket);

                for (int pi = 0; pi < parts.Length; pi++)
                {
                    bool isLast = pi == parts.Length - 1;
                    var part = parts[pi];
                    accum.Append('/').Append(part);
                    var accumPath = accum.ToString();

                    // Build the node URI: for last node use entry.Uri (preserving trailing '/');
                    // for intermediate nodes build without trailing slash.
                    var nodeUri = isLast ? entry.Uri : accumPath;

                    // Reuse an existing intermediate node — tree is about dirs/files, not entries.
                    if (createdPaths.TryGetValue(accumPath, out var existing))
                    {
                        // A reused node keeps the URI, type and name it was created with; only the
                        // pinned flag, size and status below are updated when it is the last part.
                        current = existing;
                    }
                    else
                    {
                        // The last node is a "Directory" when the pinned entry is a dir, otherwise a "File".
                        // Intermediate nodes are always "Directory".
                        var nodeType = isLast
                            ? (entry.Type == "dir" ? PinnedNodeType.Directory : PinnedNodeType.File)
                            : PinnedNodeType.Directory;
                        // Intermediate nodes start as Complete with size 0; ComputeAggregates runs
                        // on them later.
                        var nodeStatus = isLast ? ParseStatus(entry.Status) : PinnedFileStatus.Complete;

                        var child = new PinnedItemNode(part, nodeUri, nodeType, isLast ? entry.SizeBytes : 0, nodeStatus)
                        {
                            Parent = current
                        };
                        current.Children.Add(child);
                        createdPaths[accumPath] = child;
                        current = child;
                    }

                    if (isLast)
                    {
                        current.IsPinnedEntry = true;
                        // Assignment rather than addition, so a repeated entry for the same path
                        // keeps the last size, unlike the bucket case above.
                        current.SizeBytes = entry.SizeBytes;
                        current.Status = ParseStatus(entry.Status);
                    }
                }
            }
        }

        // Sort children: directories first, then files, alphabetical within each group.
        var roots = nodeMap.Values.OrderBy(b => b.Name, StringComparer.OrdinalIgnoreCase).ToList();
        foreach (var root in roots)
        {
            SortChildrenRecursive(root);
            root.ComputeAggregates();
        }

        return roots;
    }

    private static void SortChildrenRecursive(PinnedItemNode node)
    {
        if (node.Children.Count == 0)
            return;

        // Files get key 1 and every other node type gets 0, so directories come first. OrderBy is
        // stable, so names equal under case-insensitive comparison keep the ordinal order from
        // BuildTree.
        var sorted = node.Children.OrderBy(c => c.NodeType == PinnedNodeType.File ? 1 : 0)
            .ThenBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToList();

        // The sorted list is materialized before Clear, because the query reads node.Children
        // lazily and would otherwise see the emptied collection.
        node.Children.Clear();
        foreach (var child in sorted)
        {
            node.Children.Add(child);
            SortChildrenRecursive(child);
        }
    }

    /// <summary>
    /// Matching is exact and case-sensitive; any other string, including "Complete" or null, maps
    /// to Complete.
    /// </summary>
    private static PinnedFileStatus ParseStatus(string status) => status switch
    {
        "complete" => PinnedFileStatus.Complete,
        "partial" => PinnedFileStatus.Partial,
        "pending" => PinnedFileStatus.Pending,
        _ => PinnedFileStatus.Complete
    };
}
