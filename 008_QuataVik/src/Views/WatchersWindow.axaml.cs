/*
 * Lets the user pick one local folder, confirm mirroring options in a modal dialog, and register a
 * watcher for it through the injected watcher manager. The manager is also the window's data
 * context, so the XAML binds to it directly. Cancelling either the picker or the dialog adds
 * nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using QuataVik.Services.Abstractions;
using QuataVik.Services.UI;

namespace QuataVik.Views;

public partial class WatchersWindow : Window
{
    private readonly IWatcherManager _watcherManager;

    public WatchersWindow(IWatcherManager watcherManager)
    {
        _watcherManager = watcherManager;

        InitializeComponent();
        DataContext = _watcherManager;

        // A missing control makes construction fail at once rather than at the first click.
        var addButton = LegacyUiControlResolver.Required<Button>(this, "AddButton")
            ?? throw new InvalidOperationException("Missing required control 'AddButton'.");
        var closeButton = LegacyUiControlResolver.Required<Button>(this, "CloseButton")
            ?? throw new InvalidOperationException("Missing required control 'CloseButton'.");

        addButton.Click += async (_, __) => await OnAddAsync();
        closeButton.Click += (_, __) => Close();
    }

    /// <summary>
    /// Only the XAML designer may use this constructor; at runtime it throws, so the window must
    /// receive a manager.
    /// </summary>
    public WatchersWindow()
    {
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            InitializeComponent();
            return;
        }

        throw new InvalidOperationException("WatchersWindow must be created via DI.");
    }

    private async Task OnAddAsync()
    {
        // The field is null only when the window was built by the designer constructor.
        var watcherManager = _watcherManager ?? throw new InvalidOperationException("IWatcherManager is not available.");
        var options = new FolderPickerOpenOptions
        {
            Title = "Select local folder to watch",
            AllowMultiple = false
        };

        var storage = StorageProvider;
        var result = await storage.OpenFolderPickerAsync(options);
        // A cancelled picker yields null or an empty list, and both return early.
        var src = result?.FirstOrDefault();

        if (src == null)
            return;

        var dlg = new MirrorToLocalOptionsDialog();
        var proceed = await dlg.ShowDialog<bool>(this);
        if (!proceed)
            return;

        // LocalPath turns the picked folder's URI into a file-system path.
        await watcherManager.AddWatcherAsync(src.Path.LocalPath, dlg.RemoveExtraneous, dlg.Overwrite);
    }
}
