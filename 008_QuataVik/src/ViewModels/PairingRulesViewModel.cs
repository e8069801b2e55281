/*
 * Holds the state behind a profile screen: the chosen profile, the sampled file rows and their
 * tree, the rule-editor rows, status texts and scan settings kept as raw text, with each action
 * exposed as a ReactiveUI command wired in the constructor. Choosing a profile sets the folder
 * label, reloads the editor and starts a folder-state refresh without awaiting it. Choosing a tree
 * node also chooses its file row, and each setter raises change notices for the computed
 * properties that read it. Scan settings stay strings until TryBuildScanSettings parses and
 * range-checks them in turn. The local-profile actions need an optional profile store, plus a file
 * dialog service for export and import, and they report the outcome of their store calls through
 * LocalProfileStatus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

/// <summary>
/// "Device Profile" section: pick a Propojka profile, see its folder and the
/// folder pinned locally, edit its pairing rules, and dry-run the pairing over
/// a sample of its files.
/// </summary>
public sealed partial class PairingRulesViewModel : ViewModelBase
{
    /// <summary>The cap on how many files one round samples.</summary>
    internal const int SampleLimit = 200;

    const int MaxEvidenceValues = 3;
    const int MaxPredicateValues = 3;
    const int MaxMetadataLines = 12;
    const int MaxRowIdentifiers = 2;
    const int MaxEvidenceValueLength = 48;

    const string EnvelopeIdentifierCandidatesKey = "identifierCandidates";
    const string EnvelopeMetadataKey = "metadata";
    const string PairingDiagnosticKey = "pairingDiagnostic";

    /// <summary>The sample produced no pairing this file can be reported against.</summary>
    internal const string NoResultStatus = "NO_RESULT";

    internal const string NotSentStatus = "NOT_SENT";

    /// <summary>Marks the row and the export as the read-only preflight, so nobody reads it as a dry run.</summary>
    internal const string PreflightStatus = "PREFLIGHT";

    /// <summary>
    /// The save feature has no home yet; the button exists and explains itself.
    /// Single-sourced with <see cref="SaveUnavailableText"/>.
    /// </summary>
    internal const string SaveUnavailableMessage =
        "Saving is not available in this build: the desktop has no client call that " +
        "saves a device profile or its pairing. Export the JSON and hand it to the rollout.";

    readonly IAppSettings _appSettings;
    readonly IPairingAutoDetectService _autoDetectService;
    readonly IApiCoreHelper _apiCoreHelper;
    readonly IMetadataSourceExtractor _metadataSourceExtractor;

    /// <summary>
    /// Optional: when null, the two override commands skip the resolver call but still start a
    /// folder-state refresh.
    /// </summary>
    readonly IProfileFolderResolver? _folderResolver;

    readonly ILocalFolderStatusProbe? _folderProbe;

    /// <summary>
    /// When null, CreateLocalProfileAsync, ExportLocalProfileAsync and ImportLocalProfileAsync each
    /// stop at once with a status message.
    /// </summary>
    readonly ILocalProfileStore? _localProfileStore;

    /// <summary>
    /// Only export and import read this; both stop with a status message when it is null, even if
    /// the profile store is present.
    /// </summary>
    readonly IFileDialogService? _fileDialogService;

    CancellationTokenSource? _runCancellation;
    int _runActive;

    /// <summary>
    /// ImportLocalProfileAsync clears Profiles and resets this flag to false together, so that
    /// LoadProfilesIfNeeded builds the list again from scratch.
    /// </summary>
    bool _profilesLoaded;
    PairingProfileOption? _selectedProfile;
    PairingFileRow? _selectedFile;
    PairingFileTreeNode? _selectedFileNode;
    bool _isBusy;
    bool _isCancelled;
    bool _hasRules;
    LocalFolderState _folderState;

    PairingRuleEditorRow? _selectedEditorRule;
    bool _allowIdExternal;
    bool _allowClientIdentifier;
    /// <summary>
    /// When this is null, CreateLocalProfileAsync creates the profile with a null preset instead of
    /// exporting the editor's policy.
    /// </summary>
    ExternalDataPairingSettings? _composedPolicy;

    // The record the editor was loaded from.
    PropojkaDeviceProfileDto? _deviceProfile;
    bool _editorSuspended;
    bool _refreshingEditorState;
    int _seedActive;

    /// <summary>The pairing dry run's own consent flag, separate from the preflight's.</summary>
    const string PairingDryRunConfirmedKey = "Local:PairingDryRun:Confirmed";
    readonly IAppConfig? _appConfig;

    bool _applyingPathFilter;
    /// <summary>
    /// The relative path of the file the last single-file run covered; SingleFileRunNote compares
    /// it ordinally with the selected row's RelativePath, and null means no note is shown.
    /// </summary>
    string? _lastSingleFileRunPath;
    internal const int DryRunFilesPerRequest = 50;

    /// <summary>
    /// SelectionHint falls back to this text when ErrorText is blank, so with no files sampled the
    /// hint ends with "Not run yet."
    /// </summary>
    string _statusText = "Not run yet.";
    string _errorText = string.Empty;
    string _sampleSummary = string.Empty;
    string _resultSummary = string.Empty;
    string _folderLabel = string.Empty;

    bool _allowPersonalId = true;
    string _clientIdentifierTypeCode = string.Empty;
    string _policyJsonText = string.Empty;
    string _policyStatusText = string.Empty;
    string _policyErrorText = string.Empty;
    string _policySummaryText = string.Empty;
    PairingFileSelectionSettings _editorSelection = PairingFileSelectionSettings.Empty;
    string _editorBaselineJson = string.Empty;

    /// <summary>
    /// Only the first four services are required; every other dependency defaults to null and is
    /// stored or passed on as given, so a caller can leave out any of those features.
    /// </summary>
    public PairingRulesViewModel(
        IAppSettings appSettings,
        IPairingAutoDetectService autoDetectService,
        IApiCoreHelper apiCoreHelper,
        IMetadataSourceExtractor metadataSourceExtractor,
        IRvgDataFolderLocator? dataFolderLocator = null,
        IProfileFolderResolver? profileFolderResolver = null,
        ILocalFolderStatusProbe? localFolderStatusProbe = null,
        IAppConfig? appConfig = null,
        IContentTreeProbe? contentProbe = null,
        ILocalProfileStore? localProfileStore = null,
        IFileDialogService? fileDialogService = null)
    {
        _appSettings = appSettings;
        _appConfig = appConfig;
        _autoDetectService = autoDetectService;
        _apiCoreHelper = apiCoreHelper;
        _metadataSourceExtractor = metadataSourceExtractor;
        _folderResolver = profileFolderResolver;
        _folderProbe = localFolderStatusProbe;
        _localProfileStore = localProfileStore;
        _fileDialogService = fileDialogService;

        // The last argument is a lambda, so each time the discovery model calls it, it reads the
        // current FolderOverrideText rather than the value at construction.
        Discovery = new RvgDataFolderDiscoveryViewModel(
            dataFolderLocator,
            ApplyDiscoveredFolder,
            contentProbe,
            () => FolderOverrideText);

        // Commits the override from the backing field, which holds the editor text. With no
        // profile or no ProfileId nothing is pinned, but the folder state is still refreshed. The
        // refresh task is discarded, so the command returns before the probe ends.
        SetFolderOverrideCommand = CreateEditorCommand(() =>
        {
            if (SelectedProfile?.ProfileId is { } profileId)
            {
                _folderResolver?.SetOverride(profileId, _folderOverrideText);
            }

            _ = RefreshFolderStateAsync();
        });
        // Mirrors the set command: the override is dropped only for a profile with an id, and the
        // refresh always starts, unawaited.
        ClearFolderOverrideCommand = CreateEditorCommand(() =>
        {
            if (SelectedProfile?.ProfileId is { } profileId)
            {
                _folderResolver?.ClearOverride(profileId);
            }

            _ = RefreshFolderStateAsync();
        });
        CheckFolderCommand = CreateEditorCommand(() => _ = RefreshFolderStateAsync());

        // These wrap async methods through CreateFromTask; by default a ReactiveCommand reports
        // that it cannot execute while its own run is still in flight, so a second click cannot
        // start an overlapping run of the same command.
        RunCommand = ReactiveCommand.CreateFromTask(RunAsync);
        DryRunFileCommand = ReactiveCommand.CreateFromTask(RunSelectedFileAsync);
        PreflightCommand = ReactiveCommand.CreateFromTask(PreflightAsync);
        CancelCommand = ReactiveCommand.CreateFromTask(CancelAsync);

        // The editor commands wrap synchronous actions; they are separate from the async commands
        // above.
        AddRuleCommand = CreateEditorCommand(() => AddRule());
        AddSkipFilterCommand = CreateEditorCommand(() => AddSkipFilter());
        DuplicateRuleCommand = CreateEditorCommand(() => DuplicateSelectedRule());
        DeleteRuleCommand = CreateEditorCommand(() => DeleteSelectedRule());
        MoveRuleUpCommand = CreateEditorCommand(() => MoveSelectedRuleUp());
        ClearScanFolderOverrideCommand = CreateEditorCommand(ClearScanFolderOverride);
        MoveRuleDownCommand = CreateEditorCommand(() => MoveSelectedRuleDown());
        AddConditionCommand = CreateEditorCommand(() => AddConditionToSelectedRule());
        // The lambda reads PolicyJsonText when the command runs, so it imports whatever text the
        // box holds at that moment.
        ImportPolicyJsonCommand = CreateEditorCommand(() => ImportPolicyJson(PolicyJsonText));
        ConfirmDetectedRulesCommand = CreateEditorCommand(ConfirmDetectedRules);
        ExportPolicyJsonCommand = CreateEditorCommand(() => ExportPolicyJson());
        SeedFromAutoDetectCommand = ReactiveCommand.CreateFromTask(SeedFromAutoDetectAsync);
        SeedFromDiscoveredFoldersCommand = ReactiveCommand.CreateFromTask(SeedFromDiscoveredFoldersAsync);
        ImportFromDbCommand = ReactiveCommand.CreateFromTask(ImportFromDbAsync);
        SaveToDbCommand = ReactiveCommand.CreateFromTask(SaveToDbAsync);
        CreateLocalProfileCommand = ReactiveCommand.CreateFromTask(CreateLocalProfileAsync);
        ExportLocalProfileCommand = ReactiveCommand.CreateFromTask(ExportLocalProfileAsync);
        ImportLocalProfileCommand = ReactiveCommand.CreateFromTask(ImportLocalProfileAsync);

        // Called last, once every command property is assigned, so the editor state is computed
        // for the initial, empty editor.
        RefreshEditorState();
    }

    public ObservableCollection<PairingProfileOption> Profiles { get; } = [];
    public ObservableCollection<PairingRuleRow> Rules { get; } = [];
    public ObservableCollection<PairingFileRow> Files { get; } = [];
    /// <summary>
    /// Backs FileFilterText; FilteredOutAllFiles also reads it directly, trimmed.
    /// </summary>
    string _fileFilterText = string.Empty;

    public ObservableCollection<PairingRuleEditorRow> EditorRules { get; } = [];
    public ObservableCollection<string> PolicyIssues { get; } = [];
    public ObservableCollection<string> PolicyWarnings { get; } = [];

    /// <summary>
    /// When it is not blank, it takes first place when CreateLocalProfileAsync picks the folder for
    /// a new local profile.
    /// </summary>
    string _scanFolderOverride = string.Empty;

    /// <summary>The data folder the selected profile resolves to (pinned one first).</summary>
    string _folderPathText = string.Empty;

    /// <summary>The profile's own folder, straight from the record.</summary>
    string _configuredFolderPathText = string.Empty;

    /// <summary>The local override editor's text (only committed by its own buttons).</summary>
    string _folderOverrideText = string.Empty;

    string _folderStateText = string.Empty;
    string _folderStateDetail = string.Empty;

    /// <summary>
    /// Scan depth as typed: "-1" (or blank, or "all") means every subfolder.
    /// </summary>
    string _scanDepthText = "-1";
    /// <summary>
    /// Defaults as the boxes show them. TryBuildScanSettings range-checks each one, so "0" here
    /// stands for every file and passes only because the minimum passed for max files is
    /// PairingScanLimits.AllFiles.
    /// </summary>
    string _scanMaxFilesText = "0";
    string _scanMaxRulesText = "8";
    string _scanCodePageText = "1250";

    /// <summary>The status line of the local-profile actions.</summary>
    string _localProfileStatus = string.Empty;

    public string ScanDepthText
    {
        get => _scanDepthText;
        // A null from the binding is stored as an empty string, which TryParseScanDepth accepts as
        // every subfolder.
        set => this.RaiseAndSetIfChanged(ref _scanDepthText, value ?? string.Empty);
    }

    public string ScanMaxFilesText
    {
        get => _scanMaxFilesText;
        // Null becomes empty, and an empty max-files box then fails validation, because
        // int.TryParse rejects empty text.
        set => this.RaiseAndSetIfChanged(ref _scanMaxFilesText, value ?? string.Empty);
    }

    public string ScanMaxRulesText
    {
        get => _scanMaxRulesText;
        set => this.RaiseAndSetIfChanged(ref _scanMaxRulesText, value ?? string.Empty);
    }

    public string ScanCodePageText
    {
        get => _scanCodePageText;
        set => this.RaiseAndSetIfChanged(ref _scanCodePageText, value ?? string.Empty);
    }

    /// <summary>
    /// Parses the scan box into <see cref="PairingScanSettings"/>, naming the
    /// first bad value instead of falling back silently.
    /// </summary>
    internal bool TryBuildScanSettings(out PairingScanSettings settings, out int maxFiles, out string error)
    {
        // Defaults are set before any check, so the out values are defined even when the method
        // returns false; maxFiles starts at SampleLimit (200), not at the parsed box.
        settings = new PairingScanSettings(PairingScanLimits.UnlimitedDepth, PairingScanLimits.DefaultMaxRules, PairingScanLimits.DefaultTextCodePage);
        maxFiles = SampleLimit;
        error = string.Empty;

        // Checks run in a fixed order: depth, max files, max rules, code page. The first failure
        // returns its message and leaves the later boxes unparsed.
        if (!TryParseScanDepth(ScanDepthText, out var depth))
        {
            error = "Scan depth must be -1 (every subfolder) or a whole number from 0 to 64.";
            return false;
        }

        // On failure maxFiles is overwritten anyway: int.TryParse leaves it at 0 for unparsable
        // text, or at the parsed value when out of range. For example, "5000" returns false with
        // maxFiles 5000, so callers must check the return value first.
        if (!TryParseScanInteger(ScanMaxFilesText, PairingScanLimits.AllFiles, PairingScanLimits.MaxFilesCeiling, out maxFiles))
        {
            error = "Max files must be 0 (every file) or a whole number from 1 to 2000.";
            return false;
        }

        if (!TryParseScanInteger(ScanMaxRulesText, 1, PairingScanLimits.MaxRulesCeiling, out var maxRules))
        {
            error = "Max rules must be a whole number from 1 to 32.";
            return false;
        }

        if (!TryParseScanInteger(ScanCodePageText, 1, 65535, out var codePage))
        {
            error = "Text code page must be a whole number from 1 to 65535.";
            return false;
        }

        // Only a fully valid set of boxes replaces the default settings; maxFiles already holds
        // the value it parsed.
        settings = new PairingScanSettings(depth, maxRules, codePage);
        return true;
    }

    static bool TryParseScanDepth(string? text, out int depth)
    {
        // Depth starts at -1, so blank text or "all" in any letter case (for example " ALL ")
        // returns true with -1 and never reaches int.TryParse.
        depth = -1;
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0 || trimmed.Equals("all", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Invariant culture with NumberStyles.Integer accepts a leading sign and surrounding
        // whitespace; a number that parses but lies below UnlimitedDepth or above MaxDepthCeiling
        // still fails.
        return int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out depth)
               && depth is >= PairingScanLimits.UnlimitedDepth and <= PairingScanLimits.MaxDepthCeiling;
    }

    static bool TryParseScanInteger(string? text, int minimum, int maximum, out int value)
    {
        // Both bounds are inclusive. With the code page's 1 and 65535, "1" and "65535" pass, while
        // "0", "65536" and "12.5" fail.
        return int.TryParse((text ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
               && value >= minimum && value <= maximum;
    }

    public ObservableCollection<PairingFileTreeNode> FileTree { get; } = [];

    public string LocalProfileStatus
    {
        get => _localProfileStatus;
        private set => this.RaiseAndSetIfChanged(ref _localProfileStatus, value);
    }

    public ReactiveCommand<RxVoid, RxVoid> CreateLocalProfileCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ExportLocalProfileCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ImportLocalProfileCommand { get; }

    /// <summary>Creates a local profile for the chosen folder from the current rule editor.</summary>
    async Task CreateLocalProfileAsync()
    {
        if (_localProfileStore is null)
        {
            LocalProfileStatus = "This build cannot write local profiles.";
            return;
        }

        // The folder is chosen in order: the scan override, then the override editor's text (used
        // even if it was never committed), then the profile's own folder. For example, a blank
        // scan override with editor text "C:\data\site" uses that text.
        var folder = !string.IsNullOrWhiteSpace(_scanFolderOverride)
            ? _scanFolderOverride
            : !string.IsNullOrWhiteSpace(_folderOverrideText)
                ? _folderOverrideText
                : SelectedProfile?.FolderPath;

        if (string.IsNullOrWhiteSpace(folder))
        {
            LocalProfileStatus = "Pick a folder (or scan one) before creating a local profile.";
            return;
        }

        try
        {
            // Trailing separators are trimmed first so that GetFileName returns the last segment:
            // "C:\data\site\" gives "site". A name that comes out blank falls back to "Local
            // profile".
            var name = System.IO.Path.GetFileName(folder.TrimEnd(
                System.IO.Path.DirectorySeparatorChar,
                System.IO.Path.AltDirectorySeparatorChar));
            // The preset is the JSON export of the current editor selection together with the
            // composed policy.
            var presetJson = _composedPolicy is null
                ? null
                : PairingPolicyJson.Export(_editorSelection, _composedPolicy);

            // ConfigureAwait(true) resumes on the captured context, so the status and collection
            // updates that follow run where the bindings expect them.
            var document = await _localProfileStore.CreateAsync(
                string.IsNullOrWhiteSpace(name) ? "Local profile" : name,
                folder!,
                presetJson).ConfigureAwait(true);

            LocalProfileStatus = $"Created local profile {document.Name} ({document.IdExternalDataProfile}).";
            // This refresh is inside the same try, so if it throws, the status is replaced with
            // the creation-failed message even though CreateAsync has already returned.
            await RefreshLocalProfilesAsync().ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            LocalProfileStatus = $"Creating the local profile failed: {ex.Message}";
        }
    }

    async Task ExportLocalProfileAsync()
    {
        if (_localProfileStore is null || _fileDialogService is null)
        {
            LocalProfileStatus = "This build cannot export profiles.";
            return;
        }

        // The pattern fails for both a missing profile and a profile whose ProfileId is null.
        if (SelectedProfile?.ProfileId is not { } profileId)
        {
            LocalProfileStatus = "Select a profile to export.";
            return;
        }

        // The suggested file name is the profile id in "D" format (32 hex digits with hyphens)
        // plus ".json".
        var destination = await _fileDialogService.PickSaveFileAsync(
            "Export Propojka profile",
            profileId.ToString("D") + ".json",
            "Propojka profile",
            ".json").ConfigureAwait(true);
        // A blank or null result is read as the user cancelling the dialog.
        if (string.IsNullOrWhiteSpace(destination))
        {
            LocalProfileStatus = "Export cancelled.";
            return;
        }

        try
        {
            // Only the store call is inside the try; an exception from the dialog above is not
            // caught here and reaches the command.
            await _localProfileStore.ExportAsync(profileId, destination!).ConfigureAwait(true);
            LocalProfileStatus = $"Exported to {destination}.";
        }
        catch (Exception ex)
        {
            LocalProfileStatus = $"Export failed: {ex.Message}";
        }
    }

    async Task ImportLocalProfileAsync()
    {
        if (_localProfileStore is null || _fileDialogService is null)
        {
            LocalProfileStatus = "This build cannot import profiles.";
            return;
        }

        var source = await _fileDialogService.PickOpenFileAsync(
            "Import Propojka profile",
            "Propojka profile",
            ".json").ConfigureAwait(true);
        if (string.IsNullOrWhiteSpace(source))
        {
            LocalProfileStatus = "Import cancelled.";
            return;
        }

        try
        {
            // After a successful import, the profile list is cleared and the loaded flag reset, so
            // LoadProfilesIfNeeded rebuilds the list before the local profiles are refreshed.
            var document = await _localProfileStore.ImportAsync(source!).ConfigureAwait(true);
            LocalProfileStatus = $"Imported {document.Name} ({document.IdExternalDataProfile}).";
            Profiles.Clear();
            _profilesLoaded = false;
            LoadProfilesIfNeeded();
            await RefreshLocalProfilesAsync().ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            LocalProfileStatus = $"Import failed: {ex.Message}";
        }
    }

    /// <summary>
    /// The free-text filter over the file tree.
    /// </summary>
    public string FileFilterText
    {
        get => _fileFilterText;
        set
        {
            var next = value ?? string.Empty;
            // The ordinal comparison means setting the same text again neither raises a notice nor
            // rebuilds the tree; a null value counts as empty.
            if (string.Equals(_fileFilterText, next, StringComparison.Ordinal))
            {
                return;
            }

            _fileFilterText = next;
            this.RaisePropertyChanged();
            // The visible tree is rebuilt on every real change of the filter, so every keystroke
            // triggers a flatten.
            FlattenFileTree();
        }
    }

    IReadOnlyList<PairingFileTreeNode> _treeRoots = [];
    string _fileTreeSummary = string.Empty;
    string _fileOutcomeSummary = string.Empty;
    string _fileTypesSummary = string.Empty;

    /// <summary>
    /// "Run pairing over sample" - extracts metadata from every sampled file and
    /// dry-runs the pairing over the profile rules.
    /// </summary>
    public ReactiveCommand<RxVoid, RxVoid> RunCommand { get; }

    /// <summary>
    /// Run the pairing over the sample automatically when the screen opens for an
    /// already-chosen profile.
    /// </summary>
    public bool AutoRunDryRunOnOpen { get; set; }

    /// <summary>Dry-runs the pairing for the one selected file.</summary>
    public ReactiveCommand<RxVoid, RxVoid> DryRunFileCommand { get; }

    public ReactiveCommand<RxVoid, RxVoid> PreflightCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CancelCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> AddRuleCommand { get; }

    /// <summary>Adds a skip-filter row.</summary>
    public ReactiveCommand<RxVoid, RxVoid> AddSkipFilterCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> DuplicateRuleCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> DeleteRuleCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> MoveRuleUpCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> MoveRuleDownCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> AddConditionCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ImportPolicyJsonCommand { get; }

    /// <summary>Confirms every detected row still awaiting confirmation (never a full policy Apply).</summary>
    public ReactiveCommand<RxVoid, RxVoid> ConfirmDetectedRulesCommand { get; }

    /// <summary>True while at least one detected row still needs its one-time deliberate confirmation.</summary>
    public bool HasDetectedRules => EditorRules.Any(static row => row.NeedsConfirmation);

    /// <summary>Why a detected policy is awaiting confirmation (empty when there is none).</summary>
    public string DetectedRulesSummary => HasDetectedRules
        ? $"{EditorRules.Count(static row => row.NeedsConfirmation).ToString(CultureInfo.InvariantCulture)} detected rule(s) still need your confirmation."
        : string.Empty;
    public ReactiveCommand<RxVoid, RxVoid> ExportPolicyJsonCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SeedFromAutoDetectCommand { get; }

    /// <summary>
    /// Seed the structured rule editor from the folders the running app itself
    /// resolves data from.
    /// </summary>
    public ReactiveCommand<RxVoid, RxVoid> SeedFromDiscoveredFoldersCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ImportFromDbCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SaveToDbCommand { get; }

    public PairingProfileOption? SelectedProfile
    {
        get => _selectedProfile;
        set
        {
            // This guard stops a binding that sets the same profile again from reloading the
            // editor and starting another folder probe.
            if (Equals(_selectedProfile, value))
            {
                return;
            }

            // Order matters: the new profile is stored first, so that BuildFolderLabel,
            // LoadEditorFromProfile and the unawaited refresh all see it.
            _ = this.RaiseAndSetIfChanged(ref _selectedProfile, value);
            FolderLabel = BuildFolderLabel(value);
            LoadEditorFromProfile(value);
            _ = RefreshFolderStateAsync();
        }
    }

    public PairingFileRow? SelectedFile
    {
        get => _selectedFile;
        set
        {
            // The four properties raised below are computed from SelectedFile, so they get change
            // notices only here.
            if (Equals(_selectedFile, value))
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref _selectedFile, value);
            this.RaisePropertyChanged(nameof(HasSelectedFile));
            this.RaisePropertyChanged(nameof(CanDryRunSelectedFile));
            this.RaisePropertyChanged(nameof(SingleFileRunNote));
            this.RaisePropertyChanged(nameof(HasSingleFileRunNote));
        }
    }

    public PairingFileTreeNode? SelectedFileNode
    {
        get => _selectedFileNode;
        set
        {
            // Tree nodes are compared by reference, while profiles and file rows use Equals.
            if (ReferenceEquals(_selectedFileNode, value))
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref _selectedFileNode, value);
            // A folder node, or a null node, carries no row, so SelectedFile keeps the previous
            // file; SelectionHint then changes wording through its folder check.
            if (value?.Row is { } row)
            {
                SelectedFile = row;
            }

            this.RaisePropertyChanged(nameof(SelectionHint));
        }
    }

    /// <summary>Shown when the sampled-file detail pane has nothing to show.</summary>
    public string SelectionHint
    {
        get
        {
            // The checks run in order: an empty sample comes first, then a folder node, then the
            // generic prompt. For an empty sample the text appends PolicyStatusText when set, then
            // ErrorText if it is not blank, otherwise StatusText.
            if (Files.Count == 0)
            {
                return "No file was sampled, so there is nothing to show for a file yet. " +
                       (string.IsNullOrWhiteSpace(PolicyStatusText) ? string.Empty : PolicyStatusText + " ") +
                       (string.IsNullOrWhiteSpace(ErrorText) ? StatusText : ErrorText);
            }

            if (SelectedFileNode is { IsFolder: true } folder)
            {
                return $"{folder.Name} is a folder; select a file under it to see, per rule, the " +
                       "metadata that rule selects, the value the file holds there, and the value pairing used.";
            }

            return "Select a file to see, per rule, the metadata it selects, the value this file " +
                   "holds there, and the value pairing used - plus every predicate the extractors " +
                   "read from the file.";
        }
    }

    public bool HasFiles => Files.Count > 0;
    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            // CanDryRunSelectedFile is computed from IsBusy, so it needs its own notice each time
            // this changes.
            _ = this.RaiseAndSetIfChanged(ref _isBusy, value);
            this.RaisePropertyChanged(nameof(CanDryRunSelectedFile));
        }
    }

    public bool IsCancelled
    {
        get => _isCancelled;
        private set => this.RaiseAndSetIfChanged(ref _isCancelled, value);
    }

    public bool HasRules
    {
        get => _hasRules;
        private set => this.RaiseAndSetIfChanged(ref _hasRules, value);
    }

    public bool HasSelectedFile => SelectedFile is not null;

    /// <summary>A file must be selected and no round may be in flight.</summary>
    public bool CanDryRunSelectedFile => SelectedFile is not null && !IsBusy;

    /// <summary>
    /// True when the text filter is the reason the tree is empty and the
    /// sampled file set itself is not: the empty state can then say "the
    /// filter matched nothing" instead of reading as a failed scan.
    /// <see cref="Files"/> is never filtered.
    /// </summary>
    public bool FilteredOutAllFiles => Files.Count > 0
                                       && _fileFilterText.Trim().Length > 0
                                       && FileTree.Count == 0;

    /// <summary>
    /// Says, on the selected file, when that file's panel holds the result of
    /// a single-file dry run.
    /// </summary>
    public string SingleFileRunNote
    {
        get
        {
            // With a null path or no selection, the note is empty, and HasSingleFileRunNote reads
            // false.
            if (_lastSingleFileRunPath is not null
                && SelectedFile is { } selected
                && string.Equals(_lastSingleFileRunPath, selected.RelativePath, StringComparison.Ordinal))
            {
                return "This result came from a single-file dry run.";
            }

            return string.Empty;
        }
    }

    /// <summary>True while <see cref="SingleFileRunNote"/> has something to say.</summary>
    public bool HasSingleFileRunNote => SingleFileRunNote.Length > 0;
    public string StatusText
    {
        get => _statusText;
        private set => this.RaiseAndSetIfChanged(ref _statusText, value);
    }

    /// <summary>
    /// SelectionHint shows this text instead of StatusText whenever it is not blank.
    /// </summary>
    public string ErrorText
    {
        get => _errorText;
        private set => this.RaiseAndSetIfChanged(ref _errorText, value);
    }

    public string SampleSummary
    {
        get => _sampleSummary;
        private set => this.RaiseAndSetIfChanged(ref _sampleSummary, value);
    }

    public string ResultSummary
    {
        get => _resultSummary;
        private set => this.RaiseAndSetIfChanged(ref _resultSummary, value);
    }

    public string FileTreeSummary
    {
        get => _fileTreeSummary;
        private set => this.RaiseAndSetIfChanged(ref _fileTreeSummary, value);
    }

    public string FileOutcomeSummary
    {
        get => _fileOutcomeSummary;
        private set => this.RaiseAndSetIfChanged(ref _fileOutcomeSummary, value);
    }

    public string FileTypesSummary
    {
        get => _fileTypesSummary;
        private set => this.RaiseAndSetIfChanged(ref _fileTypesSummary, value);
    }

    public string FolderLabel
    {
        get => _folderLabel;
        private set => this.RaiseAndSetIfChanged(ref _folderLabel, value);
    }

    /// <summary>
    /// What the save button's tooltip and the export notice say - one string,
    /// so the two statements can never disagree.
    /// </summary>
    public string SaveUnavailableText => SaveUnavailableMessage;

    /// <summary>
    /// The save button's own content: the first clause of
    /// <see cref="SaveUnavailableText"/>, with the full text one hover away.
    /// </summary>
    public string SaveUnavailableShortText =>
        SaveUnavailableMessage.Split('.', StringSplitOptions.None)[0] + ". Hover for the details.";
}
