/*
 * Lets the user edit an external data profile in a window that can be dragged from anywhere and
 * choose the folder the profile syncs. The DI constructor builds the view, takes a view model from
 * the factory only if none is set yet, and wires the browse and close buttons. A picked folder's
 * local path is written into the view model's LocalFolder.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using QuataVik.Services.Abstractions;
using QuataVik.Services.UI;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class ExternalDataProfileWindow : Window
{
    public ExternalDataProfileWindow()
    {
        // Avalonia previewer compatibility; runtime requires DI constructor.
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            InitializeComponent();
            return;
        }
        throw new InvalidOperationException("ExternalDataProfileWindow must be created via DI.");
    }

    public ExternalDataProfileWindow(IViewModelFactory viewModelFactory)
    {
        InitializeComponent();
        // Keeps a DataContext the markup already set, so the factory is only asked when none
        // exists.
        if (DataContext is null)
            DataContext = viewModelFactory.Create<ExternalDataProfileViewModel>();

        // UI-only events: the folder picker and closing stay in code-behind.
        LegacyUiControlResolver.Required<Button>(this, "BrowseFolderButton").Click
            += async (_, _) => await BrowseForFolderAsync();
        LegacyUiControlResolver.Required<Button>(this, "CloseProfileButton").Click
            += (_, _) => Close();
    }

    private ExternalDataProfileViewModel? Vm => DataContext as ExternalDataProfileViewModel;

    private void OnWholeWindowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts the window move drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            BeginMoveDrag(e);
    }

    private async System.Threading.Tasks.Task BrowseForFolderAsync()
    {
        // A cancelled or empty pick gives null through FirstOrDefault, which leaves LocalFolder
        // unchanged.
        var folder = (await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Choose the folder this profile syncs",
            AllowMultiple = false
        }))?.FirstOrDefault();
        // Nothing is written when DataContext is not an ExternalDataProfileViewModel.
        if (folder is not null && Vm is { } vm)
            vm.LocalFolder = folder.Path.LocalPath;
    }
}
