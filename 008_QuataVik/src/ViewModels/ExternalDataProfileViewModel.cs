using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

/// <summary>
/// Setup-panel form for creating a brand-new external-data profile.
///
/// Only a name plus the local folder are entered here; the profile is owned by this
/// installation's device key, and a new profile id is generated on create.
///
/// After a successful create the device's profile list is re-synced; the caller picks up
/// <see cref="CreatedProfileId"/> and returns to the list.
/// </summary>
public sealed class ExternalDataProfileViewModel : ViewModelBase
{
    private readonly IApiCoreHelper _apiCoreHelper;
    private readonly IAppSettings _appSettings;
    private readonly IDeviceCertificateService _deviceCertificateService;

    /// <summary>
    /// The discovery sub-flow: proposes and probes candidate folders.
    /// The chosen candidate fills <see cref="LocalFolder"/>.
    /// </summary>
    private readonly RvgDataFolderDiscoveryViewModel _discovery;

    private bool _isBusy;
    private string _name = string.Empty;
    private string _localFolder = string.Empty;
    private string _statusText = string.Empty;
    private string _errorText = string.Empty;

    public ExternalDataProfileViewModel(
        IApiCoreHelper apiCoreHelper,
        IAppSettings appSettings,
        IDeviceCertificateService deviceCertificateService,
        IRvgDataFolderLocator? dataFolderLocator = null,
        IContentTreeProbe? contentProbe = null)
    {
        _apiCoreHelper = apiCoreHelper;
        _appSettings = appSettings;
        _deviceCertificateService = deviceCertificateService;
        _discovery = new RvgDataFolderDiscoveryViewModel(
            dataFolderLocator,
            // The chosen candidate fills the folder field.
            candidate => LocalFolder = candidate.Path,
            contentProbe);
        _discovery.PropertyChanged += (_, args) =>
        {
            // The embedded list's StatusText drives the inline discovery status.
            if (args.PropertyName == nameof(RvgDataFolderDiscoveryViewModel.StatusText))
            {
                this.RaisePropertyChanged(nameof(DiscoveryStatusText));
            }

            // CanDiscover is read from the embedded list, so its changes surface as this VM's.
            if (args.PropertyName == nameof(RvgDataFolderDiscoveryViewModel.CanDiscover))
            {
                this.RaisePropertyChanged(nameof(CanDiscover));
            }
        };

        // Adapts the cancellable CreateAsync to a command; the command's bool result is the create
        // outcome.
        CreateCommand = ReactiveCommand.CreateFromTask(CreateAsync);
    }

    public ReactiveCommand<RxVoid, bool> CreateCommand { get; }

    /// <summary>
    /// The embedded discovery list; the selected candidate's <c>Path</c> is copied into
    /// <see cref="LocalFolder"/>.
    /// </summary>
    public RvgDataFolderDiscoveryViewModel Discovery => _discovery;

    public ReactiveCommand<RxVoid, RxVoid> DiscoverCommand => _discovery.DiscoverCommand;

    public ObservableCollection<DiscoveredFolderOption> DiscoveredFolders => _discovery.Candidates;

    /// <summary>The discovery list's status text.</summary>
    public string DiscoveryStatusText => _discovery.StatusText;

    public DiscoveredFolderOption? SelectedDiscoveredFolder
    {
        get => _discovery.SelectedCandidate;
        set
        {
            _discovery.SelectedCandidate = value;
            // Raised by hand because the value lives in the discovery view model, not in a field
            // here.
            this.RaisePropertyChanged();
            // The selected candidate's path becomes the folder, as Discovery says.
            _discovery.ApplySelectedCandidate();
        }
    }

    /// <summary>
    /// Also goes false while a create runs, so discovery cannot change the folder mid-save.
    /// </summary>
    public bool CanDiscover => _discovery.CanDiscover && !IsBusy;

    /// <summary>Runs the folder discovery.</summary>
    public Task DiscoverAsync(CancellationToken cancellationToken = default) =>
        _discovery.DiscoverAsync(cancellationToken);

    public string Name
    {
        get => _name;
        set
        {
            // Null is stored as empty so Trim and the validation checks never see null.
            this.RaiseAndSetIfChanged(ref _name, value ?? string.Empty);
            // Issues and CanCreate are computed on read, so the binding has to be told to re-read
            // them.
            NotifyDraftChanged();
        }
    }

    /// <summary>
    /// The local folder this profile syncs. It must exist and pass
    /// <see cref="SyncFolderGuard"/>.
    /// </summary>
    public string LocalFolder
    {
        get => _localFolder;
        set
        {
            this.RaiseAndSetIfChanged(ref _localFolder, value ?? string.Empty);
            NotifyDraftChanged();
        }
    }

    /// <summary>Read-only preview of the key the new profile will be owned by.</summary>
    public Guid? DeviceKey => TryReadDeviceKey();

    /// <summary>Read-only display text for the owner key; explains an unset device id.</summary>
    public string DeviceKeyText => DeviceKey is { } key
        ? key.ToString()
        : "This installation has no device id yet.";

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            // CanCreate and CanDiscover both depend on IsBusy, so they are re-announced with it.
            this.RaiseAndSetIfChanged(ref _isBusy, value);
            this.RaisePropertyChanged(nameof(CanCreate));
            this.RaisePropertyChanged(nameof(CanDiscover));
        }
    }

    /// <summary>
    /// True when no command is running and the draft has no <see cref="Issues"/>.
    /// </summary>
    public bool CanCreate => !IsBusy && Issues.Count == 0;

    /// <summary>The blocking problems with the current draft, computed live for the inline text.</summary>
    public IReadOnlyList<string> Issues => EvaluateIssues();

    public string StatusText
    {
        get => _statusText;
        private set => this.RaiseAndSetIfChanged(ref _statusText, value);
    }

    public string ErrorText
    {
        get => _errorText;
        private set => this.RaiseAndSetIfChanged(ref _errorText, value);
    }

    /// <summary>
    /// The new profile's id once a create succeeds; null while it has not.
    /// </summary>
    public Guid? CreatedProfileId { get; private set; }

    /// <summary>
    /// Validates the draft, creates the profile, then re-syncs the device's profile list.
    /// Returns false — with <see cref="ErrorText"/> explaining — when validation fails, the
    /// server rejects the save, or the save throws.
    /// </summary>
    public async Task<bool> CreateAsync(CancellationToken cancellationToken = default)
    {
        // Guards against a second create while one is running; this returns false without touching
        // ErrorText.
        if (IsBusy)
        {
            return false;
        }

        // Validation is re-run here rather than trusting CanCreate, because the folder can vanish
        // after the last check.
        var issues = EvaluateIssues();
        if (issues.Count > 0)
        {
            // Only the first issue is shown; Issues still lists them all for the inline text.
            ErrorText = issues[0];
            StatusText = "Profile not created.";
            return false;
        }

        // Safe to unwrap: EvaluateIssues has already rejected a missing or empty device key.
        var deviceKey = TryReadDeviceKey()!.Value;
        var request = new PropojkaDeviceProfileDto
        {
            IdExternalDataDeviceKey = deviceKey,
            IdDevice = Guid.NewGuid(),
            Name = Name.Trim(),
            Path = LocalFolder.Trim(),
            // A fresh profile starts active.
            IsActive = true
        };

        // Set after validation so a rejected draft never flips the busy state.
        IsBusy = true;
        try
        {
            if (!await _apiCoreHelper.SavePropojkaDeviceProfileAsync(request, cancellationToken))
            {
                ErrorText = "The server did not accept the new profile. Check that this device may own profiles.";
                StatusText = "Profile not created.";
                return false;
            }

            // CreatedProfileId is set only after the server accepts the save.
            CreatedProfileId = request.IdDevice;
            ErrorText = string.Empty;
            StatusText = $"Created the profile \"{request.Name}\" (active).";

            // The refresh result is appended to the success text; it cannot fail the create
            // because DescribeRefreshAsync catches its own exceptions.
            StatusText += await DescribeRefreshAsync(deviceKey, cancellationToken);
            return true;
        }
        catch (Exception exception)
        {
            // Any exception from the save, including cancellation, is reported as a failed create
            // rather than thrown to the command.
            ErrorText = $"Creating the profile failed: {exception.Message}";
            StatusText = "Profile not created.";
            return false;
        }
        finally
        {
            // Always cleared, so CanCreate and CanDiscover recover after a failure.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Re-syncs the device's profile list, reporting the outcome to append to the status
    /// text. A failure here never undoes the create.
    /// </summary>
    private async Task<string> DescribeRefreshAsync(Guid deviceKey, CancellationToken cancellationToken)
    {
        try
        {
            var certificate = await _deviceCertificateService.GetOrCreateClientCertificate(deviceKey);
            string pem = _deviceCertificateService.ExportPublicCertificatePem(certificate);
            int? assigned = await _apiCoreHelper.RefreshExternalDataProfilesAsync(
                deviceKey, certificate, pem, cancellationToken);

            // A null count means the refresh returned nothing; this is reported as deferred rather
            // than as an error.
            return assigned is { } count
                ? $" This device now sees {count} profile(s)."
                : " The profile list could not be re-read; it refreshes on the next settings load.";
        }
        catch (Exception exception)
        {
            return $" The profile list could not be re-read ({exception.Message}); it refreshes on the next settings load.";
        }
    }

    private Guid? TryReadDeviceKey()
    {
        // An unparsable id and Guid.Empty both count as "no device id", so a zeroed setting cannot
        // own a profile.
        return Guid.TryParse(_appSettings.GetDevice().DeviceId, out var deviceKey) && deviceKey != Guid.Empty
            ? deviceKey
            : (Guid?)null;
    }

    private IReadOnlyList<string> EvaluateIssues()
    {
        var issues = new List<string>();

        if (string.IsNullOrWhiteSpace(Name))
        {
            issues.Add("Give the profile a name.");
        }

        // Trimmed the same way as the value sent on create, so the checks match what is saved.
        var folder = LocalFolder.Trim();
        if (string.IsNullOrWhiteSpace(folder))
        {
            issues.Add("Choose the local folder this profile syncs.");
        }
        else if (!Directory.Exists(folder))
        {
            issues.Add($"The folder \"{folder}\" does not exist; choose an existing folder.");
        }
        else if (SyncFolderGuard.DescribeProblem(folder) is { } folderProblem)
        {
            issues.Add(folderProblem);
        }

        // Checked independently of the name and folder checks, so all problems are listed
        // together.
        if (DeviceKey == null)
        {
            issues.Add("This installation has no device id yet, so it cannot own a profile; finish device setup first.");
        }

        return issues;
    }

    private void NotifyDraftChanged()
    {
        this.RaisePropertyChanged(nameof(Issues));
        this.RaisePropertyChanged(nameof(CanCreate));
    }
}
