/*
 * Drives a step-by-step setup wizard for the device's S3 connection. Each step does one action:
 * reading the device and its profiles, signing in, saving a folder override, connecting a bucket,
 * saving a pairing policy, saving extraction settings, or asking for a dry run. Failures go into a
 * per-step error map, and Refresh then rebuilds the step list from saved configuration, registry
 * tokens, a folder probe and those errors. The step methods never mark themselves done;
 * PropojkaSetupStepDirectory.Build decides that from the evidence Refresh gathers, so an action's
 * outcome is only visible after a Refresh. RunStepAsync is the single entry for one step and
 * refuses overlapping runs, while RunAutomaticAsync walks the steps in order and stops at the
 * first failure or at the proof step, which is handed to the pairing window through an event.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Setup;
using QuataVik.Services.Settings;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.ViewModels;

public sealed class S3SetupWizardViewModel : ViewModelBase
{
    /// <summary>
    /// Registry key under which the tokens, the API URL fallback, the provider choice and the saved
    /// extraction configuration are read or written.
    /// </summary>
    private const string RegistryPath = @"Software\Torterex\Propojka";
    /// <summary>
    /// Registry value holding the extraction settings as JSON; the extraction step writes it, and
    /// the constructor reads it back when the app configuration has none.
    /// </summary>
    private const string ExtractionRegistryValueName = "ExtractionConfiguration";
    /// <summary>
    /// App configuration flag set by ConfirmPairingDryRun and read by every Refresh into the
    /// assessment snapshot; nothing in this class clears it.
    /// </summary>
    private const string PairingDryRunConfirmedKey = "Local:PairingDryRun:Confirmed";

    /// <summary>
    /// The device profile's name, remembered once the device step succeeds or a profile is selected.
    /// </summary>
    internal const string DeviceProfileNameKey = "PropojkaSetup:DeviceProfileName";

    private readonly IAppConfig _appConfig;
    private readonly IRegistryStore _registryStore;
    private readonly ICredentialAuthApiClient _credentialClient;
    private readonly IAuthBootstrapService _authBootstrap;
    private readonly ISessionStateService _sessionState;
    /// <summary>
    /// The optional services below are null when the constructor gets no services bundle, so each
    /// step that needs one checks it first.
    /// </summary>
    private readonly IAppSettings? _appSettings;
    private readonly IProfileFolderResolver? _folderResolver;
    private readonly IApiCoreHelper? _apiCoreHelper;
    private readonly IDeviceCertificateService? _deviceCertificateService;
    private readonly IPropojkaSetupStorageRunner? _storageRunner;
    private readonly IWatcherManager? _watcherManager;
    private readonly IPropojkaSetupDeviceBootstrap? _deviceBootstrap;
    /// <summary>
    /// Seeded from the app configuration in the constructor, so a name saved at an earlier start
    /// shows before the device step runs again.
    /// </summary>
    private string _deviceProfileName = string.Empty;
    private Guid? _deviceProfileId;
    /// <summary>
    /// Set only by the device step: the number of profiles listed, or 1 when none were listed but
    /// the single-profile fallback produced a named one.
    /// </summary>
    private int _deviceProfileCount;

    /// <summary>How many profiles came back for this device: 0 before the step ran, greater than one asks for a choice.</summary>
    public int DeviceProfileCount => _deviceProfileCount;

    /// <summary>The profile the resolution used, so a device with several profiles can confirm which one it resolved.</summary>
    public Guid? SelectedDeviceProfileId => _deviceProfileId;

    private bool _allReady;
    private bool _isRunning;
    /// <summary>
    /// True only after the storage runner reported success in this instance; reset at the start of
    /// every storage step run.
    /// </summary>
    private bool _storageConnected;
    /// <summary>
    /// Version read back after the pairing policy step saves; when set, Refresh uses it ahead of
    /// the profile's own policy version.
    /// </summary>
    private int? _pairingPolicyVersion;
    /// <summary>
    /// Non-null only while RunStepAsync is executing, so the Refresh made just before the step runs
    /// can mark that step as running.
    /// </summary>
    private PropojkaSetupStepId? _runningStep;
    /// <summary>
    /// In-memory failure text per step, written by the step methods and SignInAsync and read by
    /// Refresh into the evidence; each step clears its own entry when it starts, so an old message
    /// never survives a rerun.
    /// </summary>
    private readonly Dictionary<PropojkaSetupStepId, string> _stepErrors = new();
    private string _email = string.Empty;
    private string _password = string.Empty;
    private string _loginMessage = string.Empty;
    private string _actionMessage = string.Empty;
    private string _dataFolderPath = string.Empty;
    private string _summary = string.Empty;
    private string _doneSummary = string.Empty;
    private string _savedExtractionSummary = string.Empty;
    private string _extractionMaxDocumentBytes = string.Empty;
    private string _automaticSummary = string.Empty;
    private PropojkaSetupStep? _currentStep;
    private bool _extractDicom;
    private bool _extractTiff;
    private bool _extractSignature;
    private bool _extractFilePath;
    private bool _writeExtractionObject;
    private bool _isAutomaticRunning;

    public S3SetupWizardViewModel(
        IAppConfig appConfig,
        IRegistryStore registryStore,
        ICredentialAuthApiClient credentialClient,
        IAuthBootstrapService authBootstrap,
        ISessionStateService sessionState,
        PropojkaSetupWizardServices? services = null)
    {
        _appConfig = appConfig;
        _registryStore = registryStore;
        _credentialClient = credentialClient;
        _authBootstrap = authBootstrap;
        _sessionState = sessionState;
        _appSettings = services?.AppSettings;
        _folderResolver = services?.FolderResolver;
        _apiCoreHelper = services?.ApiCoreHelper;
        _deviceCertificateService = services?.DeviceCertificateService;
        _storageRunner = services?.StorageRunner;
        _watcherManager = services?.WatcherManager;
        _deviceBootstrap = services?.DeviceBootstrap;
        _deviceProfileName = appConfig.Get<string>(DeviceProfileNameKey) ?? string.Empty;

        // The configuration a step saved at an earlier start is read back from the registry.
        if (!PropojkaSetupExtraction.IsConfigured(appConfig) && registryStore.Get(RegistryPath, ExtractionRegistryValueName) is { Length: > 0 } keptExtraction)
        {
            // Saving into the app configuration first lets LoadExtractionConfiguration below fill
            // the checkboxes from the restored values.
            PropojkaSetupExtraction.Save(appConfig, Newtonsoft.Json.JsonConvert.DeserializeObject<PropojkaSetupExtractionSettings>(keptExtraction)!);
        }

        // Writes the backing fields directly, so the extraction properties start from the saved
        // settings without raising change notifications.
        LoadExtractionConfiguration();

        // Each command wraps a public method; RunThisStepCommand takes the step as its parameter,
        // while RunStepCommand runs whichever step is current.
        RefreshCommand = ReactiveCommand.Create(Refresh);
        SignInCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(SignInAsync));
        RunStepCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(RunCurrentStepAsync));
        RunThisStepCommand = ReactiveCommand.CreateFromTask<PropojkaSetupStep>(new Func<PropojkaSetupStep, CancellationToken, Task>(RunStepAsync));
        AutomaticCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(RunAutomaticAsync));

        // Builds Steps and picks CurrentStep right away, so a bound view has a list before any
        // command runs.
        Refresh();
    }

    /// <summary>
    /// Filled only by the device step; SelectDeviceProfile chooses from it.
    /// </summary>
    public ObservableCollection<PropojkaDeviceProfileDto> DeviceProfiles { get; } = new();

    public ObservableCollection<PropojkaSetupStep> Steps { get; } = new();

    /// <summary>
    /// Rebuilt on every Refresh from the same snapshot as Steps, but evaluated separately by
    /// S3SetupAssessment.
    /// </summary>
    public ObservableCollection<S3SetupStep> AssessmentSteps { get; } = new();

    public ReactiveCommand<RxVoid, RxVoid> RefreshCommand { get; }

    public ReactiveCommand<RxVoid, RxVoid> SignInCommand { get; }

    public ReactiveCommand<RxVoid, RxVoid> RunStepCommand { get; }

    public ReactiveCommand<PropojkaSetupStep, RxVoid> RunThisStepCommand { get; }

    public ReactiveCommand<RxVoid, RxVoid> AutomaticCommand { get; }

    /// <summary>
    /// Raised only by the proof step; when nothing is subscribed, the step records an error asking
    /// the user to open the pairing window by hand.
    /// </summary>
    public event EventHandler? PairingSurfaceRequested;

    public PropojkaSetupStep? CurrentStep
    {
        get => _currentStep;
        private set => this.RaiseAndSetIfChanged(ref _currentStep, value);
    }

    public bool IsAutomaticRunning
    {
        get => _isAutomaticRunning;
        private set => this.RaiseAndSetIfChanged(ref _isAutomaticRunning, value);
    }

    public string AutomaticSummary
    {
        get => _automaticSummary;
        private set => this.RaiseAndSetIfChanged(ref _automaticSummary, value);
    }

    /// <summary>
    /// Set to true only when the automatic run hands over the proof step; it is a plain property,
    /// so it raises no change notification.
    /// </summary>
    public bool AutoRunDryRun { get; private set; }

    public string Summary => _summary ?? string.Empty;

    public bool AllReady => _allReady;

    public bool IsRunning
    {
        get => _isRunning;
        private set => this.RaiseAndSetIfChanged(ref _isRunning, value);
    }

    public string ActionMessage
    {
        get => _actionMessage;
        private set => this.RaiseAndSetIfChanged(ref _actionMessage, value ?? string.Empty);
    }

    public string DataFolderPath
    {
        get => _dataFolderPath;
        set => this.RaiseAndSetIfChanged(ref _dataFolderPath, value ?? string.Empty);
    }

    public string Email
    {
        get => _email;
        set => this.RaiseAndSetIfChanged(ref _email, value ?? string.Empty);
    }

    public string Password
    {
        get => _password;
        set => this.RaiseAndSetIfChanged(ref _password, value ?? string.Empty);
    }

    public string LoginMessage
    {
        get => _loginMessage;
        private set => this.RaiseAndSetIfChanged(ref _loginMessage, value ?? string.Empty);
    }

    public IReadOnlyList<PropojkaSetupExtractorFamily> ExtractionFamilies => PropojkaSetupExtraction.Families;

    public bool ExtractDicom
    {
        get => _extractDicom;
        set => this.RaiseAndSetIfChanged(ref _extractDicom, value);
    }

    public bool ExtractTiff
    {
        get => _extractTiff;
        set => this.RaiseAndSetIfChanged(ref _extractTiff, value);
    }

    public bool ExtractSignature
    {
        get => _extractSignature;
        set => this.RaiseAndSetIfChanged(ref _extractSignature, value);
    }

    public bool ExtractFilePath
    {
        get => _extractFilePath;
        set => this.RaiseAndSetIfChanged(ref _extractFilePath, value);
    }

    public bool WriteExtractionObject
    {
        get => _writeExtractionObject;
        set => this.RaiseAndSetIfChanged(ref _writeExtractionObject, value);
    }

    /// <summary>
    /// Kept as text so the extraction step can reject non-numeric input with a message instead of
    /// failing at the binding.
    /// </summary>
    public string ExtractionMaxDocumentBytes
    {
        get => _extractionMaxDocumentBytes;
        set => this.RaiseAndSetIfChanged(ref _extractionMaxDocumentBytes, value ?? string.Empty);
    }

    public string SavedExtractionSummary => _savedExtractionSummary;

    /// <summary>
    /// Ignores an id that is not in DeviceProfiles. Otherwise it selects that profile and persists
    /// the trimmed name only when the profile has one, so a nameless profile keeps the previous
    /// name.
    /// </summary>
    public void SelectDeviceProfile(Guid idExternalDataProfile)
    {
        var profile = DeviceProfiles.FirstOrDefault(item => item.IdExternalDataProfile == idExternalDataProfile);
        if (profile is null)
        {
            return;
        }

        _deviceProfileId = idExternalDataProfile;
        if (!string.IsNullOrWhiteSpace(profile.Name))
        {
            _deviceProfileName = profile.Name.Trim();
            _appConfig.Set(DeviceProfileNameKey, _deviceProfileName);
        }

        // The fields are set directly, so the bound properties are announced by hand; the count
        // itself is unchanged here.
        this.RaisePropertyChanged(nameof(SelectedDeviceProfileId));
        this.RaisePropertyChanged(nameof(DeviceProfileCount));
    }

    public void SelectStep(PropojkaSetupStep step)
    {
        CurrentStep = step;
    }

    /// <summary>
    /// Does nothing when Refresh left no current step.
    /// </summary>
    public Task RunCurrentStepAsync(CancellationToken cancellationToken = default)
    {
        var step = CurrentStep;
        return step is null ? Task.CompletedTask : RunStepAsync(step, cancellationToken);
    }

    public async Task RunStepAsync(PropojkaSetupStep step, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(step);

        // A step that cannot run yet is not attempted; its guidance becomes the visible message
        // instead.
        if (!step.IsRunnable)
        {
            ActionMessage = step.FailureGuidance;
            return;
        }

        // Only one step runs at a time; a second request while one is in progress is dropped
        // without a message.
        if (IsRunning)
        {
            return;
        }

        IsRunning = true;
        // Setting the running id and refreshing before the await lets the step list show this step
        // as running while it executes.
        _runningStep = step.Id;
        ActionMessage = string.Empty;
        Refresh();

        try
        {
            await ExecuteStepAsync(step.Id, cancellationToken).ConfigureAwait(true);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Only a cancellation of this call's own token is reported as cancelled; any other
            // exception, including a cancellation from another token, gets the generic message
            // below.
            SetStepError(step.Id, "The step was cancelled before it finished.");
        }
        catch (Exception)
        {
            SetStepError(step.Id, "The step did not finish.");
        }
        finally
        {
            // Clearing the running id and refreshing must come before composing the message,
            // because ComposeOutcomeMessage reads the rebuilt Steps to decide whether the step
            // ended done.
            _runningStep = null;
            IsRunning = false;
            Refresh();
            ActionMessage = ComposeOutcomeMessage(step.Id);
        }
    }

    /// <summary>
    /// Runs steps in list order until one fails, one cannot run, or the proof step is reached;
    /// steps already done are counted without being rerun.
    /// </summary>
    public async Task RunAutomaticAsync(CancellationToken cancellationToken = default)
    {
        // Refuses to start while a single step or another automatic run is active.
        if (IsRunning || IsAutomaticRunning)
        {
            return;
        }

        IsAutomaticRunning = true;
        AutoRunDryRun = false;
        var completed = new List<string>();
        AutomaticSummary = "Automatic: reading what this machine already has...";

        try
        {
            // Iterates over a copy because every RunStepAsync call clears and refills Steps, which
            // would break enumeration of the live collection.
            foreach (var listed in Steps.ToList())
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The step as the last Refresh left it: the snapshot's state and runnability are
                // from before the earlier steps ran.
                var step = Steps.FirstOrDefault(candidate => candidate.Id == listed.Id) ?? listed;

                // The closing Done step is never run automatically; its summary comes only from
                // running it by hand.
                if (step.Id == PropojkaSetupStepId.Done)
                {
                    continue;
                }

                if (step.State == PropojkaSetupStepState.Done)
                {
                    completed.Add(step.Title);
                    continue;
                }

                if (!step.IsRunnable)
                {
                    AutomaticSummary = $"Automatic stopped at step {step.Order} ({step.Title}): {step.FailureGuidance}";
                    return;
                }

                AutomaticSummary = $"Automatic: step {step.Order} of {Steps.Count} - {step.Title}...";

                // The proof needs the user in the pairing window, so the run stops after raising
                // the event and leaves completion to ConfirmPairingDryRun.
                if (step.Id == PropojkaSetupStepId.Proof)
                {
                    AutoRunDryRun = true;
                    await RunStepAsync(step, cancellationToken).ConfigureAwait(true);
                    AutomaticSummary = "Automatic: the dry run is running in the pairing window. Finish it there - this wizard records the proof as soon as that window closes.";
                    return;
                }

                await RunStepAsync(step, cancellationToken).ConfigureAwait(true);
                Refresh();

                // Looked up again by id because the step variable still refers to the instance
                // from before the run, which Refresh has since replaced.
                var after = Steps.FirstOrDefault(candidate => candidate.Id == step.Id);
                if (after is null || after.State != PropojkaSetupStepState.Done)
                {
                    var guidance = after?.FailureGuidance;
                    // The reason is taken in this order: the step's guidance, then its detail,
                    // then a fixed fallback when the step vanished from the list.
                    var reason = string.IsNullOrEmpty(guidance)
                        ? after?.Detail ?? "the step did not finish."
                        : guidance;
                    AutomaticSummary = $"Automatic stopped at step {step.Order} ({step.Title}): {reason}";
                    return;
                }

                completed.Add(step.Title);
            }

            // Reached only when the loop did not stop early. Steps.Count includes the Done step,
            // which is never added to completed, so a list of nine steps reports at most 8 of 9.
            AutomaticSummary = $"Automatic finished: {completed.Count} of {Steps.Count} steps are done; open the proof step to run the dry run.";
        }
        finally
        {
            // Resets even when a cancellation throws out of the loop, so the next automatic run is
            // not refused.
            IsAutomaticRunning = false;
        }
    }

    /// <summary>
    /// Signs in with the entered credentials and configures the returned tokens for the session
    /// slots. The password is cleared on every exit, including the early returns for missing input.
    /// </summary>
    public async Task SignInAsync(CancellationToken cancellationToken = default)
    {
        // Only the e-mail is trimmed; the password is sent exactly as typed.
        var email = _email.Trim();
        var password = _password;

        try
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                LoginMessage = "Enter the account e-mail and password, then sign in.";
                return;
            }

            var apiCoreUrl = ResolveApiCoreUrl();
            // An empty URL from the fallback chain is treated the same as none.
            if (string.IsNullOrWhiteSpace(apiCoreUrl))
            {
                LoginMessage = "No API URL is configured, so there is nothing to sign in against. Set the API URL first.";
                return;
            }

            var result = await _credentialClient
                .SignInWithCredentialsAsync(apiCoreUrl, email, password, cancellationToken)
                .ConfigureAwait(true);

            // A refused sign-in becomes the SignIn step's error and is shown at once through
            // Refresh.
            if (result is CredentialAuthResult.Failure failure)
            {
                SetStepError(PropojkaSetupStepId.SignIn, failure.Message);
                LoginMessage = failure.Message;
                Refresh();
                return;
            }

            if (result is CredentialAuthResult.Success success)
            {
                // The same user and token pair is configured for the Daemon slot and for the S3
                // slot, so one sign-in serves both; the session state is logged in for the Daemon
                // slot only.
                _authBootstrap.ConfigureSession(success.UserId, apiCoreUrl, success.BearerToken, success.RefreshToken, SessionSlot.Daemon, true);
                _authBootstrap.ConfigureSession(success.UserId, apiCoreUrl, success.BearerToken, success.RefreshToken, SessionSlot.S3, true);
                _sessionState.Login(success.UserId, apiCoreUrl, success.BearerToken, success.RefreshToken, SessionSlot.Daemon, false);
                ClearStepError(PropojkaSetupStepId.SignIn);
                LoginMessage = "Signed in. Both session slots now hold a token.";
                Refresh();
            }
        }
        catch (Exception)
        {
            // Any exception lands here, a cancellation included. No Refresh runs, so the error
            // shows at the next Refresh, which RunStepAsync performs in its finally block.
            const string message = "The sign-in request failed before the server answered.";
            SetStepError(PropojkaSetupStepId.SignIn, message);
            LoginMessage = message;
        }
        finally
        {
            Password = string.Empty;
        }
    }

    /// <summary>
    /// Re-reads the saved configuration and rebuilds <see cref="Steps"/> from the catalogue. It
    /// performs no network request.
    /// </summary>
    public void Refresh()
    {
        var profile = PrimaryProfile();
        // With both a profile and a folder resolver, the detailed lookup can also report a
        // problem; otherwise the folder comes from ResolveFolder and no problem is recorded.
        var resolution = profile != null && _folderResolver != null
            ? _folderResolver.ResolveDetailed(profile.IdExternalDataProfile, profile.Path)
            : new FolderResolution(ResolveFolder(profile), null);
        var dataFolder = resolution.Folder;
        // The path box is prefilled only while it is empty, so text the user typed is not
        // overwritten by later refreshes.
        if (string.IsNullOrWhiteSpace(_dataFolderPath) && !string.IsNullOrWhiteSpace(dataFolder))
        {
            DataFolderPath = dataFolder;
        }

        // The probe reads the disk on every refresh; ProbeFolder caps the file count at 500.
        var (folderExists, folderReadable, folderFileCount) = ProbeFolder(dataFolder);
        var watcher = SelectWatcher(profile);
        var extraction = PropojkaSetupExtraction.Load(_appConfig);
        var hasBearerToken = HasToken("BearerToken");

        // The snapshot feeds both the step directory, through the evidence below, and the separate
        // assessment list.
        var snapshot = new S3SetupSnapshot(
            hasBearerToken,
            ResolveApiCoreUrl(),
            hasBearerToken,
            HasToken("S3_BearerToken"),
            profile?.Bucket ?? _appConfig.Get<string>("ExternalDataProfiles:0:Bucket"),
            _appConfig.Get<string>("Health:RealtimeHub"),
            _appConfig.Get<bool>(PairingDryRunConfirmedKey));

        var evidence = new PropojkaSetupEvidence
        {
            Assessment = snapshot,
            RunningStep = _runningStep,
            DeviceProfileName = _deviceProfileName,
            DeviceProfileId = _deviceProfileId,
            DeviceProfilesFound = _deviceProfileCount,
            DeviceProfileCompany = _appConfig.Get<string>("DeviceSettings:IdCompany"),
            DeviceProfileError = Error(PropojkaSetupStepId.Device),
            SignInError = Error(PropojkaSetupStepId.SignIn),
            DataFolderPath = dataFolder,
            DataFolderExists = folderExists,
            DataFolderReadable = folderReadable,
            DataFolderFileCount = folderFileCount,
            // A failed lookup of the folder's location counts as the step's error.
            DataFolderError = Error(PropojkaSetupStepId.DataFolder) ?? resolution.Problem,
            StorageConnected = _storageConnected,
            StorageError = Error(PropojkaSetupStepId.Storage),
            PairingPolicyVersion = _pairingPolicyVersion ?? profile?.Pairing?.Version,
            PairingPolicyError = Error(PropojkaSetupStepId.PairingPolicy),
            ExtractionConfigured = PropojkaSetupExtraction.IsConfigured(_appConfig),
            ExtractionFamilies = extraction.Families,
            ExtractionWritesObject = extraction.WriteExtractionObject,
            ExtractionError = Error(PropojkaSetupStepId.Extraction),
            WatcherFolder = watcher?.LocalFolder,
            WatcherError = Error(PropojkaSetupStepId.DaemonAndWatcher),
            ProofError = Error(PropojkaSetupStepId.Proof)
        };

        // Remembered before the list is rebuilt, because Clear replaces every step instance and
        // the selection must be found again by id.
        var previousStepId = CurrentStep?.Id;

        Steps.Clear();
        foreach (var step in PropojkaSetupStepDirectory.Build(evidence))
        {
            Steps.Add(step);
        }

        AssessmentSteps.Clear();
        foreach (var step in S3SetupAssessment.Evaluate(snapshot))
        {
            AssessmentSteps.Add(step);
        }

        // Every listed step must report done, the Done step included.
        _allReady = Steps.All(step => step.IsDone);
        _savedExtractionSummary = DescribeSavedExtraction(PropojkaSetupExtraction.IsConfigured(_appConfig), extraction);

        // The previous step stays current unless it vanished or is now done; in that case the
        // first incomplete step takes over, or none when none is left.
        var current = previousStepId != null
            ? Steps.FirstOrDefault(step => step.Id == previousStepId)
            : null;
        if (current is null || current.IsDone)
        {
            current = PropojkaSetupStepDirectory.FirstIncomplete(Steps);
        }

        CurrentStep = current;
        // For example, a current step with order 3, title Data folder and detail Not set, in a
        // list of nine, reads as Step 3 of 9: Data folder - Not set.
        _summary = current is null
            ? "Every wizard step is done."
            : $"Step {current.Order} of {Steps.Count}: {current.Title} - {current.Detail}";

        // These three are computed from fields set directly above, so they are announced here.
        this.RaisePropertyChanged(nameof(Summary));
        this.RaisePropertyChanged(nameof(AllReady));
        this.RaisePropertyChanged(nameof(SavedExtractionSummary));
    }

    private static string DescribeSavedExtraction(bool configured, PropojkaSetupExtractionSettings settings)
    {
        var ceiling = settings.EffectiveMaxDocumentBytes.ToString(CultureInfo.InvariantCulture);
        var sidecar = settings.WriteExtractionObject
            ? "writing _extraction/<file>.json"
            : "storing no document";
        var families = PropojkaSetupExtraction.DescribeFamilies(settings.Families);

        if (!configured)
        {
            return $"Not saved yet. The wizard proposes {families}; {sidecar}; ceiling {ceiling} bytes.";
        }

        return $"Saved: {families}; {sidecar}; ceiling {ceiling} bytes.";
    }

    /// <summary>
    /// Records the pairing window's dry run as proof. The dry run goes through the same
    /// AnalyzePairingFileAsync the hand path uses, so it writes no marker, sidecar, DICOM
    /// object or upload, and moves nothing; it also prints no destination. It therefore
    /// proves the connected steps, so the Proof step accepts it. A folder drop proves the
    /// additional local write and still needs its own dry run.
    /// </summary>
    public void ConfirmPairingDryRun()
    {
        // Persisted before the Refresh, so the rebuilt evidence carries the confirmation.
        _appConfig.Set(PairingDryRunConfirmedKey, true);
        ClearStepError(PropojkaSetupStepId.Proof);
        Refresh();
        ActionMessage = "A file was dry run through the pairing window, so the proof step is complete.";
    }

    /// <summary>
    /// The first key that holds a value wins, in the order shown; the last is the URL the app keeps
    /// with its sessions (the registry, or its prefs file). An empty string counts as a value
    /// and stops the fallback, and callers then treat it as no URL.
    /// </summary>
    private string? ResolveApiCoreUrl() =>
        _appConfig.Get<string>("ApiCore:Url")
        ?? _appConfig.Get<string>("ApiCoreUrl")
        ?? _appConfig.Get<string>("GlobalSettings:ApiCoreUrl")
        ?? _registryStore.Get(RegistryPath, "ApiCoreUrl");

    /// <summary>
    /// Dispatches on the step id; any id not listed, the Done step among them, builds the closing
    /// summary.
    /// </summary>
    private Task ExecuteStepAsync(PropojkaSetupStepId id, CancellationToken cancellationToken) => id switch
    {
        PropojkaSetupStepId.Device => RunDeviceStepAsync(cancellationToken),
        PropojkaSetupStepId.SignIn => RunSignInStepAsync(cancellationToken),
        PropojkaSetupStepId.DataFolder => RunDataFolderStepAsync(),
        PropojkaSetupStepId.Storage => RunStorageStepAsync(cancellationToken),
        PropojkaSetupStepId.PairingPolicy => RunPairingPolicyStepAsync(cancellationToken),
        PropojkaSetupStepId.Extraction => RunExtractionStepAsync(),
        PropojkaSetupStepId.DaemonAndWatcher => RunDaemonAndWatcherStepAsync(),
        PropojkaSetupStepId.Proof => RunProofStepAsync(),
        _ => RunDoneStepAsync()
    };

    /// <summary>
    /// Ensures a device id and loads its settings, then reads the device's profiles to remember a
    /// name, an id, a count and the S3 endpoint.
    /// </summary>
    private async Task RunDeviceStepAsync(CancellationToken cancellationToken)
    {
        ClearStepError(PropojkaSetupStepId.Device);

        if (_deviceBootstrap is null)
        {
            SetStepError(PropojkaSetupStepId.Device, "This wizard has no device bootstrap wired.");
            return;
        }

        var deviceId = await _deviceBootstrap.EnsureDeviceIdAsync(cancellationToken).ConfigureAwait(true);
        if (deviceId is null)
        {
            SetStepError(PropojkaSetupStepId.Device, "The device id could not be created or read.");
            return;
        }

        await _deviceBootstrap.LoadAndStoreSettingsForDeviceAsync(deviceId, cancellationToken).ConfigureAwait(true);

        // Without an API helper the step ends here with no error, and the profile name stays as it
        // was.
        if (_apiCoreHelper is null)
        {
            return;
        }

        // The name comes from the profiles linked to this device.
        var profiles = await _apiCoreHelper
            .GetPropojkaDeviceProfilesAsync(deviceId.Value, cancellationToken)
            .ConfigureAwait(true);
        // The visible list is replaced even if no usable name is found below.
        DeviceProfiles.Clear();
        foreach (var profile in profiles)
        {
            DeviceProfiles.Add(profile);
        }

        // The first listed profile with a non-blank name wins; only when none qualifies is the
        // device's single profile requested.
        var deviceProfile = profiles.FirstOrDefault(item => !string.IsNullOrWhiteSpace(item.Name))
            ?? await _apiCoreHelper
                .GetPropojkaDeviceProfileAsync(deviceId.Value, cancellationToken)
                .ConfigureAwait(true);
        var readName = deviceProfile?.Name;
        if (readName is null || string.IsNullOrWhiteSpace(readName))
        {
            SetStepError(PropojkaSetupStepId.Device, "The API did not return a device profile with a name.");
            return;
        }

        _deviceProfileName = readName.Trim();
        _deviceProfileId = deviceProfile!.IdExternalDataProfile;
        // For example, two listed profiles give 2, and an empty list whose fallback returned a
        // named profile gives 1.
        _deviceProfileCount = profiles.Count > 0 ? profiles.Count : 1;
        // Persisted so the next start seeds the name in the constructor.
        _appConfig.Set(DeviceProfileNameKey, _deviceProfileName);
        // The profile carries its own S3 endpoint: cache it and write it where the registry
        // resolver will find it.
        S3EndpointResolver.Cache(_appConfig, deviceProfile.StorageEndpoint, deviceProfile.StorageEndpointLegacy);
        S3EndpointResolver.Persist(_registryStore, deviceProfile.StorageEndpoint, deviceProfile.StorageEndpointLegacy);
    }

    private async Task RunSignInStepAsync(CancellationToken cancellationToken)
    {
        ClearStepError(PropojkaSetupStepId.SignIn);

        // S3 rides the daemon slot, so one successful sign-in fills both. Slots are read here
        // only; SignInAsync is the sole writer. A link's session in memory is not the daemon's
        // slot, which the step reads from the registry too.
        var hasDaemonToken = HasToken("BearerToken");
        var hasS3Token = HasToken("S3_BearerToken");

        if (hasDaemonToken && hasS3Token)
        {
            LoginMessage = "Both session slots already hold a token; nothing to sign in.";
            return;
        }

        // Without credentials the step only explains what is missing and records no error.
        if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password))
        {
            LoginMessage = hasDaemonToken
                ? "The daemon slot holds a token. Enter the account e-mail and password so the S3 slot is filled too."
                : "Enter the account e-mail and password, then sign in.";
            return;
        }

        // SignInAsync clears the password afterwards, so a rerun needs it typed again.
        await SignInAsync(cancellationToken).ConfigureAwait(true);
    }

    /// <summary>
    /// Checks run in this order: an entered path, a wired folder store, the sync-folder guard, then
    /// a loaded profile; the path is saved as the profile's override only when all of them pass.
    /// Existence is not checked here, because the next Refresh probes the folder.
    /// </summary>
    private Task RunDataFolderStepAsync()
    {
        ClearStepError(PropojkaSetupStepId.DataFolder);
        var folder = DataFolderPath.Trim();

        if (folder.Length == 0)
        {
            SetStepError(PropojkaSetupStepId.DataFolder, "No folder was entered.");
            return Task.CompletedTask;
        }

        if (_folderResolver is null)
        {
            SetStepError(PropojkaSetupStepId.DataFolder, "This wizard has no folder store wired.");
            return Task.CompletedTask;
        }

        var problem = SyncFolderGuard.DescribeProblem(folder);
        if (problem is not null)
        {
            SetStepError(PropojkaSetupStepId.DataFolder, problem);
            return Task.CompletedTask;
        }

        var profile = PrimaryProfile();
        if (profile is null || profile.IdExternalDataProfile == Guid.Empty)
        {
            SetStepError(PropojkaSetupStepId.DataFolder, "No external data profile is loaded, so the folder cannot be saved.");
            return Task.CompletedTask;
        }

        _folderResolver.SetOverride(profile.IdExternalDataProfile, folder);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a storage request from the primary profile's bucket and keys, the device certificate
    /// and the resolved S3 host, then hands it to the storage runner; success is remembered only in
    /// memory.
    /// </summary>
    private async Task RunStorageStepAsync(CancellationToken cancellationToken)
    {
        ClearStepError(PropojkaSetupStepId.Storage);
        // Reset before any check, so a failed rerun never keeps an earlier success.
        _storageConnected = false;

        var profile = PrimaryProfile();
        if (profile is null || profile.IdExternalDataProfile == Guid.Empty)
        {
            SetStepError(PropojkaSetupStepId.Storage, "No external data profile is loaded, so there is nothing to connect.");
            return;
        }

        // The bucket is read in the same order Refresh uses: the profile's bucket first, then the
        // first configured profile's bucket.
        // Bucket names are lowercased, as the watchers and the S3 connection resolver use them.
        var bucket = (profile.Bucket ?? _appConfig.Get<string>("ExternalDataProfiles:0:Bucket"))?.Trim().ToLowerInvariant();
        // After trimming and lowercasing, " Scans " becomes "scans"; a missing or blank name stops
        // the step.
        if (string.IsNullOrWhiteSpace(bucket))
        {
            SetStepError(PropojkaSetupStepId.Storage, "The profile names no bucket yet.");
            return;
        }

        if (_storageRunner is null || _deviceCertificateService is null)
        {
            SetStepError(PropojkaSetupStepId.Storage, "This wizard has no storage service wired.");
            return;
        }

        // The certificate is tied to the device id, so a missing or empty id stops the step before
        // any certificate work.
        var deviceId = TryGetDeviceId();
        if (deviceId is null)
        {
            SetStepError(PropojkaSetupStepId.Storage, "There is no device id yet, so the profile keys cannot be encrypted.");
            return;
        }

        var certificate = await _deviceCertificateService
            .GetOrCreateClientCertificate(deviceId.Value)
            .ConfigureAwait(true);
        var certificatePem = _deviceCertificateService.ExportPublicCertificatePem(certificate);

        // Both keys are trimmed; a blank access key or secret stops the step.
        var accessKey = profile.AccessKey?.Trim() ?? string.Empty;
        var secretKey = profile.SecretKey?.Trim() ?? string.Empty;
        if (accessKey.Length == 0 || secretKey.Length == 0)
        {
            SetStepError(PropojkaSetupStepId.Storage, "The external data profile has no S3 access key or secret, so nothing can be listed. Fill them in the profile settings for this device first.");
            return;
        }

        var providerKind = ResolveProviderKind();
        // The provider kind decides which endpoint the resolver picks, and the host can come from
        // the endpoint the device step cached and persisted.
        var host = S3EndpointResolver.Resolve(_appConfig, providerKind, _registryStore);
        if (string.IsNullOrWhiteSpace(host))
        {
            SetStepError(PropojkaSetupStepId.Storage, "The S3 host was not provided by ApiCore for this deployment. Connect to ApiCore so the device profile brings its S3 endpoint, or run the S3 setup wizard to fetch and cache it.");
            return;
        }

        var request = new PropojkaSetupStorageRequest(
            profile.IdExternalDataProfile,
            bucket,
            new ObjectStorageConnectionOptions(host, accessKey, secretKey, null, null, true),
            certificate,
            certificatePem);

        var result = await _storageRunner.ApplyAsync(request, cancellationToken).ConfigureAwait(true);
        if (result.Success)
        {
            _storageConnected = true;
            return;
        }

        // The failure text reads like Bucket "scans" at the host (provider display name): reason,
        // where the reason falls back to a fixed phrase when the runner gave none.
        var reason = string.IsNullOrWhiteSpace(result.Detail) ? "no reason was reported" : result.Detail.Trim();
        SetStepError(
            PropojkaSetupStepId.Storage,
            $"Bucket \"{bucket}\" at {host} ({S3StorageProviderSelectionCatalog.ToDisplayName(result.ProviderKind)}): {reason}");
    }

    /// <summary>
    /// Reads the profile from the server and keeps its pairing policy when it is supported and
    /// valid, or replaces it with the default. It then saves the profile and reads it back to
    /// record the stored version.
    /// </summary>
    private async Task RunPairingPolicyStepAsync(CancellationToken cancellationToken)
    {
        ClearStepError(PropojkaSetupStepId.PairingPolicy);

        if (_apiCoreHelper is null)
        {
            SetStepError(PropojkaSetupStepId.PairingPolicy, "This wizard has no API client wired.");
            return;
        }

        var profile = PrimaryProfile();
        var deviceId = TryGetDeviceId();
        var hasProfile = profile is not null && profile.IdExternalDataProfile != Guid.Empty;
        // The profile id is preferred; the device id is used only when no profile with a non-empty
        // id is loaded.
        Guid? lookupId = hasProfile ? profile!.IdExternalDataProfile : deviceId;
        if (lookupId is null)
        {
            SetStepError(PropojkaSetupStepId.PairingPolicy, "There is neither a profile nor a device id to read the policy from.");
            return;
        }

        var deviceProfile = hasProfile
            ? await _apiCoreHelper.GetPropojkaProfileAsync(profile!.IdExternalDataProfile, cancellationToken).ConfigureAwait(true)
            : await _apiCoreHelper.GetPropojkaDeviceProfileAsync(lookupId.Value, cancellationToken).ConfigureAwait(true);
        if (deviceProfile is null)
        {
            SetStepError(PropojkaSetupStepId.PairingPolicy, "The device profile could not be read from the server.");
            return;
        }

        var existing = deviceProfile.Pairing;
        // An existing policy survives only if its version passes the catalogue check and Validate
        // reports no problem; anything else is overwritten with the default.
        var policy = existing is not null
            && PairingPolicyCatalog.IsSupportedPolicyVersion(existing.Version)
            && PropojkaSetupPairingPolicy.Validate(existing) is null
                ? existing
                : PropojkaSetupPairingPolicy.CreateDefault();
        deviceProfile.Pairing = policy;

        var saved = await _apiCoreHelper.SavePropojkaDeviceProfileAsync(deviceProfile, cancellationToken).ConfigureAwait(true);
        if (!saved)
        {
            SetStepError(PropojkaSetupStepId.PairingPolicy, "The server did not accept the profile update.");
            return;
        }

        // Reading back confirms what the server stored; when that read returns nothing, the
        // version of the policy just sent is used instead.
        var reread = await _apiCoreHelper
            .GetPropojkaProfileAsync(deviceProfile.IdExternalDataProfile ?? Guid.Empty, cancellationToken)
            .ConfigureAwait(true);
        var version = reread?.Pairing?.Version ?? policy.Version;
        // Stored even when unsupported, so Refresh reports the version that was actually found.
        _pairingPolicyVersion = version;
        if (!PairingPolicyCatalog.IsSupportedPolicyVersion(version))
        {
            SetStepError(PropojkaSetupStepId.PairingPolicy, "The saved policy did not round-trip as version 2 or 3.");
        }
    }

    /// <summary>
    /// Parses the ceiling and validates the chosen families and size, then saves the settings to
    /// both the app configuration and the registry.
    /// </summary>
    private Task RunExtractionStepAsync()
    {
        ClearStepError(PropojkaSetupStepId.Extraction);

        // NumberStyles.None accepts only digits after the trim: "131072" parses, while "-1", "+5",
        // "128,000" or a value above int.MaxValue fails.
        if (!int.TryParse(ExtractionMaxDocumentBytes.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var maxDocumentBytes))
        {
            SetStepError(PropojkaSetupStepId.Extraction, "The document ceiling must be a whole number of bytes, for example 131072.");
            return Task.CompletedTask;
        }

        var settings = new PropojkaSetupExtractionSettings(SelectedExtractionFamilies(), WriteExtractionObject, maxDocumentBytes);
        var problem = PropojkaSetupExtraction.Validate(settings);
        if (problem is not null)
        {
            SetStepError(PropojkaSetupStepId.Extraction, problem);
            return Task.CompletedTask;
        }

        PropojkaSetupExtraction.Save(_appConfig, settings);
        // This registry copy is what the constructor restores when the app configuration has no
        // extraction settings.
        _registryStore.Set(RegistryPath, ExtractionRegistryValueName, Newtonsoft.Json.JsonConvert.SerializeObject(settings));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Collects the checked families in a fixed order, using the exact lowercase names
    /// LoadExtractionConfiguration looks for, then lets NormalizeFamilies settle the final list.
    /// </summary>
    private IReadOnlyList<string> SelectedExtractionFamilies()
    {
        var families = new List<string>(4);
        if (ExtractDicom)
        {
            families.Add("dicom");
        }

        if (ExtractTiff)
        {
            families.Add("tiff");
        }

        if (ExtractSignature)
        {
            families.Add("signature");
        }

        if (ExtractFilePath)
        {
            families.Add("filepath");
        }

        return PropojkaSetupExtraction.NormalizeFamilies(families);
    }

    /// <summary>
    /// Family matching is ordinal, so a saved name in another case leaves its checkbox unticked.
    /// </summary>
    private void LoadExtractionConfiguration()
    {
        var settings = PropojkaSetupExtraction.Load(_appConfig);
        _extractDicom = settings.Families.Contains("dicom", StringComparer.Ordinal);
        _extractTiff = settings.Families.Contains("tiff", StringComparer.Ordinal);
        _extractSignature = settings.Families.Contains("signature", StringComparer.Ordinal);
        _extractFilePath = settings.Families.Contains("filepath", StringComparer.Ordinal);
        _writeExtractionObject = settings.WriteExtractionObject;
        // The box shows the stored MaxDocumentBytes, not the effective value used in the saved
        // summary.
        _extractionMaxDocumentBytes = settings.MaxDocumentBytes.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Does no work besides clearing the error; the rerun's value lies in the Refresh that follows,
    /// which re-reads the watcher, and the outcome message says so.
    /// </summary>
    private Task RunDaemonAndWatcherStepAsync()
    {
        ClearStepError(PropojkaSetupStepId.DaemonAndWatcher);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only asks for the pairing window; the proof is recorded later by ConfirmPairingDryRun, not
    /// by this step.
    /// </summary>
    private Task RunProofStepAsync()
    {
        ClearStepError(PropojkaSetupStepId.Proof);

        // Copied to a local so the null check and the call see the same subscriber list.
        var handler = PairingSurfaceRequested;
        if (handler is null)
        {
            SetStepError(PropojkaSetupStepId.Proof, "Open the pairing window yourself and dry run one file; this wizard has no pairing surface attached.");
            return Task.CompletedTask;
        }

        handler(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Built before the final Refresh in RunStepAsync, then returned by ComposeOutcomeMessage as
    /// the action message.
    /// </summary>
    private Task RunDoneStepAsync()
    {
        _doneSummary = BuildDoneSummary();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs after the Refresh in RunStepAsync, so it sees each step's new state: empty text on
    /// success, the step's guidance on failure.
    /// </summary>
    private string ComposeOutcomeMessage(PropojkaSetupStepId id)
    {
        var step = Steps.FirstOrDefault(candidate => candidate.Id == id);

        if (id == PropojkaSetupStepId.Done)
        {
            return _doneSummary;
        }

        if (id == PropojkaSetupStepId.DaemonAndWatcher)
        {
            const string recheck = "Re-checked the daemon realtime health and the watcher folder. Starting the daemon is torterex's daemon setup job, not this wizard's.";
            // The re-check sentence always appears; when the step is not done, its guidance is
            // appended after a space.
            return step is null || !step.IsDone
                ? recheck + " " + step?.FailureGuidance
                : recheck;
        }

        if (step is not null && step.IsDone)
        {
            return string.Empty;
        }

        return step?.FailureGuidance ?? string.Empty;
    }

    /// <summary>
    /// Writes one line per step other than Done, giving the title, the detail and the owner, for
    /// example Storage: Connected (owned by the external data profile).
    /// </summary>
    private string BuildDoneSummary()
    {
        var lines = Steps
            .Where(step => step.Id != PropojkaSetupStepId.Done)
            .Select(step => $"{step.Title}: {step.Detail} ({OwnerOf(step.Id)})");
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Fixed attribution text appended to each line of the closing summary; an unknown id gets the
    /// word summary.
    /// </summary>
    private static string OwnerOf(PropojkaSetupStepId id) => id switch
    {
        PropojkaSetupStepId.Device => "owned by torterex device setup",
        PropojkaSetupStepId.SignIn => "owned by the sign-in flow",
        PropojkaSetupStepId.DataFolder => "saved as this machine's folder override; the watcher reads it",
        PropojkaSetupStepId.Storage => "owned by the external data profile",
        PropojkaSetupStepId.PairingPolicy => "owned by the pairing window",
        PropojkaSetupStepId.Extraction => "configured here; the watcher reads it when it writes the extraction document",
        PropojkaSetupStepId.DaemonAndWatcher => "started by torterex's daemon setup",
        PropojkaSetupStepId.Proof => "proven through the pairing window",
        _ => "summary"
    };

    /// <summary>
    /// Prefers the first profile whose sync role contains SOURCE in any case, and otherwise takes
    /// the first profile; returns null when settings are absent or list nothing. For example, roles
    /// TARGET then source pick the second profile.
    /// </summary>
    private ExternalDataProfileSettings? PrimaryProfile()
    {
        if (_appSettings is null)
        {
            return null;
        }

        var profiles = _appSettings.GetExternalDataProfiles(1000).ToList();
        if (profiles.Count == 0)
        {
            return null;
        }

        return profiles.FirstOrDefault(profile => profile.SyncRole?.Contains("SOURCE", StringComparison.OrdinalIgnoreCase) ?? false)
            ?? profiles[0];
    }

    /// <summary>
    /// The folder store's answer wins when it is non-blank; otherwise the profile's own path is
    /// used, and both are trimmed.
    /// </summary>
    private string? ResolveFolder(ExternalDataProfileSettings? profile)
    {
        if (profile is null)
        {
            return null;
        }

        var resolved = _folderResolver?.Resolve(profile);
        if (!string.IsNullOrWhiteSpace(resolved))
        {
            return resolved.Trim();
        }

        return profile.Path?.Trim();
    }

    /// <summary>
    /// Matches a watcher by profile id and falls back to the first watcher; returns null when there
    /// is no watcher manager or no watcher.
    /// </summary>
    private WatcherItem? SelectWatcher(ExternalDataProfileSettings? profile)
    {
        var items = _watcherManager?.Items;
        if (items is null || items.Count == 0)
        {
            return null;
        }

        if (profile is not null)
        {
            var match = items.FirstOrDefault(item => item.ExternalDataProfileId == profile.IdExternalDataProfile);
            if (match is not null)
            {
                return match;
            }
        }

        return items[0];
    }

    /// <summary>
    /// Reports whether the folder exists, whether its top-level listing could be read, and a file
    /// count; a path that exists but throws while listing counts as existing and unreadable.
    /// </summary>
    private static (bool Exists, bool Readable, int FileCount) ProbeFolder(string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return (false, false, 0);
        }

        var path = folder.Trim();
        if (!Directory.Exists(path))
        {
            return (false, false, 0);
        }

        try
        {
            var count = 0;
            foreach (var file in Directory.EnumerateFiles(path))
            {
                // The root marker file is not counted as data.
                if (string.Equals(Path.GetFileName(file), ".torterex-root-id", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The count stops at 500, so a folder with 12,000 files reports 500; subfolders
                // are not entered.
                if (++count >= 500)
                {
                    break;
                }
            }

            return (true, true, count);
        }
        catch (UnauthorizedAccessException)
        {
            return (true, false, 0);
        }
        catch (IOException)
        {
            return (true, false, 0);
        }
    }

    /// <summary>
    /// Checks the registry value first, then the app configuration, then the catalogue's default; a
    /// value that does not map falls through to the next source.
    /// </summary>
    private StorageProviderKind ResolveProviderKind()
    {
        if (S3StorageProviderSelectionCatalog.TryMapProviderKind(_registryStore.Get(RegistryPath, "S3Provider"), out var fromRegistry))
        {
            return fromRegistry;
        }

        if (S3StorageProviderSelectionCatalog.TryMapProviderKind(_appConfig.Get<string>("Local:S3Provider"), out var fromConfig))
        {
            return fromConfig;
        }

        return S3StorageProviderSelectionCatalog.DefaultKind;
    }

    /// <summary>
    /// Takes the first non-null source; if that value does not parse or is the empty Guid, the
    /// result is null and later sources are not tried.
    /// </summary>
    private Guid? TryGetDeviceId()
    {
        var raw = _appSettings?.GetDevice().DeviceId
            ?? _appConfig.Get<string>("Device:Id")
            ?? _appConfig.Get<string>("Local:DeviceId");

        return Guid.TryParse(raw, out var deviceId) && deviceId != Guid.Empty ? deviceId : null;
    }

    /// <summary>
    /// Overwrites any earlier message for the step; the message becomes visible only at the next
    /// Refresh.
    /// </summary>
    private void SetStepError(PropojkaSetupStepId id, string message)
    {
        _stepErrors[id] = message;
    }

    private void ClearStepError(PropojkaSetupStepId id)
    {
        _stepErrors.Remove(id);
    }

    private string? Error(PropojkaSetupStepId id) =>
        _stepErrors.TryGetValue(id, out var message) ? message : null;

    /// <summary>
    /// Reads only the registry, never in-memory sessions; a blank value counts as no token.
    /// </summary>
    private bool HasToken(string tokenKey) =>
        !string.IsNullOrWhiteSpace(_registryStore.Get(RegistryPath, tokenKey));
}
