/*
 * Edits pairing rules for the selected profile and keeps an editor draft for each profile, plus
 * shared scan settings, in IAppConfig between sessions. When the window opens it restores the
 * draft and the scan fields into the view model. It then refreshes local profiles, folder state
 * and preflight, in that order, and can start one automatic run. Closing writes the draft and the
 * scan fields back. Plain Enter dry-runs the selected file and Ctrl+Enter runs the command, unless
 * focus is inside a text box.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;
using QuataVik.Services.UI;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Window
{
    /// <summary>
    /// The draft key gets the profile id appended, so each profile keeps its own draft, while the
    /// four scan keys are shared by every profile.
    /// </summary>
    private const string DraftKeyPrefix = "Local:PairingEditorDraft:";
    private const string ScanDepthKey = "Local:PairingScan:Depth";
    private const string ScanMaxFilesKey = "Local:PairingScan:MaxFiles";
    private const string ScanMaxRulesKey = "Local:PairingScan:MaxRules";
    private const string ScanCodePageKey = "Local:PairingScan:CodePage";

    private readonly IAppConfig _appConfig;

    public PairingRulesWindow()
    {
        // Only the designer may use this constructor; at runtime it throws, so the window always
        // receives its factory and config.
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            InitializeComponent(loadXaml: true);
            return;
        }

        throw new InvalidOperationException("PairingRulesWindow must be created via DI.");
    }

    public PairingRulesWindow(IViewModelFactory viewModelFactory, IAppConfig appConfig)
    {
        _appConfig = appConfig;

        InitializeComponent(loadXaml: true);

        // A view model is created only when the loaded XAML did not already set one.
        if (DataContext is null)
            DataContext = viewModelFactory.Create<PairingRulesViewModel>();

        LegacyUiControlResolver.Required<Button>(this, nameof(CopyPolicyJsonButton))
            .Click += async (_, _) => await CopyPolicyJsonAsync();
        LegacyUiControlResolver.Required<Button>(this, nameof(BrowseFolderOverrideButton))
            .Click += async (_, _) => await BrowseFolderOverrideAsync();
        // Plain Enter arrives here after bubbling. When the tunnel handler below acts on
        // Ctrl+Enter, it marks the event handled, so this handler does not run the command a
        // second time.
        KeyDown += OnPairingRunKeyDown;
        // Ctrl+Enter is taken before the focused control sees it: a list or a button handles
        // Enter itself, and the window's KeyDown then never came.
        AddHandler(KeyDownEvent, (_, e) =>
        {
            if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
                OnPairingRunKeyDown(this, e);
        }, RoutingStrategies.Tunnel);
        Opened += async (_, _) => await RunOnOpenAsync();
        Closing += (_, _) =>
        {
            CaptureEditorDraft();
            CaptureScanSettings();
        };
    }

    private PairingRulesViewModel? Vm => DataContext as PairingRulesViewModel;
    /// <summary>
    /// This is null when no profile is selected, and then no draft is read or written.
    /// </summary>
    private string? DraftKey =>
        Vm?.SelectedProfile?.ProfileId is { } profileId
            ? DraftKeyPrefix + profileId.ToString("D")
            : null;

    private void OnPairingRunKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || Vm is not { } vm)
            return;

        // Ancestors are checked as well because the event source can be an inner template part of
        // a TextBox rather than the TextBox itself.
        if (e.Source is Visual source
            && source.GetSelfAndVisualAncestors().Any(visual => visual is TextBox))
        {
            // Let Enter accept text-box input.
            return;
        }

        if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            // The command's observable only runs once something subscribes to it.
            vm.RunCommand.Execute().Subscribe();
            e.Handled = true;
            return;
        }

        // When no dry run is possible, Enter is left unhandled.
        if (!vm.CanDryRunSelectedFile)
            return;

        vm.DryRunFileCommand.Execute().Subscribe();
        e.Handled = true;
    }

    private void OnWholeWindowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }

    private void OnCaptionCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    private async Task RunOnOpenAsync()
    {
        if (Vm is not { } viewModel)
            return;

        // The draft is looked up with whichever profile is selected before the refreshes below
        // run.
        var draftKey = DraftKey;
        if (draftKey is not null)
        {
            var savedDraft = _appConfig?.Get<string>(draftKey);
            if (!string.IsNullOrEmpty(savedDraft))
                viewModel.RestoreEditorDraft(savedDraft);
        }

        RestoreScanSettings(viewModel);
        await viewModel.RefreshLocalProfilesAsync();
        await viewModel.RefreshFolderStateAsync();
        await viewModel.PreflightAsync();

        if (viewModel.AutoRunDryRunOnOpen)
        {
            // The flag is cleared before awaiting, so the automatic run happens only once.
            viewModel.AutoRunDryRunOnOpen = false;
            await viewModel.RunAsync();
        }
    }

    private async Task BrowseFolderOverrideAsync()
    {
        if (Vm is not { } viewModel)
            return;

        var folders = await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Folder this machine should use for the profile",
            AllowMultiple = false,
        });
        // A cancelled picker returns an empty list, and a non-local folder can yield a null path;
        // either case leaves the override unchanged.
        var path = folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(path))
            return;

        viewModel.FolderOverrideText = path;
        viewModel.SetFolderOverrideCommand.Execute().Subscribe();
    }

    private void RestoreScanSettings(PairingRulesViewModel viewModel)
    {
        // When nothing is saved, the view model keeps its current text.
        viewModel.ScanDepthText = _appConfig?.Get<string>(ScanDepthKey) ?? viewModel.ScanDepthText;
        viewModel.ScanMaxFilesText = _appConfig?.Get<string>(ScanMaxFilesKey) ?? viewModel.ScanMaxFilesText;
        viewModel.ScanMaxRulesText = _appConfig?.Get<string>(ScanMaxRulesKey) ?? viewModel.ScanMaxRulesText;
        viewModel.ScanCodePageText = _appConfig?.Get<string>(ScanCodePageKey) ?? viewModel.ScanCodePageText;
    }

    private void CaptureScanSettings()
    {
        if (_appConfig is null || Vm is not { } viewModel)
            return;

        _appConfig.Set(ScanDepthKey, viewModel.ScanDepthText);
        _appConfig.Set(ScanMaxFilesKey, viewModel.ScanMaxFilesText);
        _appConfig.Set(ScanMaxRulesKey, viewModel.ScanMaxRulesText);
        _appConfig.Set(ScanCodePageKey, viewModel.ScanCodePageText);
    }

    private void CaptureEditorDraft()
    {
        if (_appConfig is null || DraftKey is not { } draftKey)
            return;

        var draft = string.Empty;
        // If the view model is missing or reports no draft, null is stored, which replaces any
        // draft saved earlier for this profile.
        var hasDraft = Vm?.TryCaptureEditorDraft(out draft) == true;
        _appConfig.Set(draftKey, hasDraft ? draft : null);
    }

    private async Task CopyPolicyJsonAsync()
    {
        // With empty text or no clipboard, nothing is copied and no copied notice is raised.
        if (Vm is not { } viewModel || string.IsNullOrEmpty(viewModel.PolicyJsonText))
            return;
        if (Clipboard is not { } clipboard)
            return;

        await clipboard.SetTextAsync(viewModel.PolicyJsonText);
        viewModel.NotifyPolicyJsonCopied();
    }
}
