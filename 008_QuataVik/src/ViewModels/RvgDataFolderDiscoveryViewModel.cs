using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.ViewModels;

/// <summary>
/// Back end for the "we found probable profiles on this machine" strip that the profile dialogs
/// show. Scans via an injected <see cref="IRvgDataFolderLocator"/> and an optional
/// <see cref="IContentTreeProbe"/>, and exposes the candidates plus the selected one for the
/// caller to apply.
///
/// UI-independent so it is unit-testable without instantiating a dialog.
/// </summary>
public sealed class RvgDataFolderDiscoveryViewModel : ViewModelBase
{
    /// <summary>
    /// Caps the options taken from one content sweep, so a large tree of typed studies cannot flood
    /// the list.
    /// </summary>
    private const int MaxContentCandidates = 16;

    public RvgDataFolderDiscoveryViewModel(
        IRvgDataFolderLocator? dataFolderLocator = null,
        Action<RvgDataFolderCandidate>? candidateChosen = null,
        IContentTreeProbe? contentProbe = null,
        Func<string?>? scanRoot = null)
    {
        _dataFolderLocator = dataFolderLocator;
        _candidateChosen = candidateChosen;
        _contentProbe = contentProbe;
        _scanRoot = scanRoot;

        Candidates.CollectionChanged += OnCandidatesChanged;
        Warnings.CollectionChanged += OnWarningsChanged;

        // Both scan commands pass the command's cancellation token through, so cancelling the
        // command ends the scan with the "cancelled" status.
        DiscoverCommand = ReactiveCommand.CreateFromTask(cancellationToken => DiscoverAsync(cancellationToken));
        ScanFolderCommand = ReactiveCommand.CreateFromTask(cancellationToken => ScanFolderAsync(cancellationToken));
        UseSelectedFolderCommand = ReactiveCommand.Create(ApplySelectedCandidate);
    }

    private static readonly FastLog Log = FastLog.For<RvgDataFolderDiscoveryViewModel>();

    private readonly IRvgDataFolderLocator? _dataFolderLocator;
    private readonly Action<RvgDataFolderCandidate>? _candidateChosen;
    private readonly IContentTreeProbe? _contentProbe;
    private readonly Func<string?>? _scanRoot;
    private DiscoveredFolderOption? _selectedCandidate;
    private bool _isBusy;
    private string _statusText = string.Empty;

    /// <summary>The candidate folders found on this machine, content-confirmed ones first.</summary>
    public ObservableCollection<DiscoveredFolderOption> Candidates { get; } = new();

    public ReactiveCommand<RxVoid, RxVoid> DiscoverCommand { get; }

    public bool HasWarnings => Warnings.Count > 0;

    public string WarningsText => string.Join(Environment.NewLine, Warnings);

    public bool HasCandidates => Candidates.Count > 0;

    /// <summary>Warnings reported by the last scan.</summary>
    public ObservableCollection<string> Warnings { get; } = new();
    public ReactiveCommand<RxVoid, RxVoid> ScanFolderCommand { get; }
    public string StatusText
    {
        get => _statusText;
        private set => this.RaiseAndSetIfChanged(ref _statusText, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            this.RaiseAndSetIfChanged(ref _isBusy, value);
            // CanDiscover and CanScanFolder depend on IsBusy but have no setter, so their change
            // must be raised here for bound controls to re-enable.
            this.RaisePropertyChanged(nameof(CanDiscover));
            this.RaisePropertyChanged(nameof(CanScanFolder));
        }
    }

    public bool CanDiscover => _dataFolderLocator is not null && !IsBusy;

    public bool CanScanFolder => _scanRoot is not null && _contentProbe is not null && !IsBusy;

    /// <summary>
    /// Content-based sweep of the profile's own folder - the answer when the layout is new or
    /// customized and neither known vendor's shape matches. Same <c>IContentTreeProbe</c> the whole-
    /// machine scan uses, pointed at the data folder as a single root, so a tree of DICOM studies
    /// at the root is identified by reading its files rather than by any folder name.
    /// </summary>
    public async Task ScanFolderAsync(CancellationToken cancellationToken = default)
    {
        var root = _scanRoot?.Invoke();
        // The root is read once per scan. An empty or whitespace folder ends the scan with
        // guidance instead of probing.
        if (_contentProbe is null || string.IsNullOrWhiteSpace(root))
        {
            StatusText = "Point the profile's folder at a data folder first.";
            return;
        }

        // An overlapping request is dropped silently. The status text of the running scan stays as
        // it is.
        if (IsBusy)
            return;

        IsBusy = true;
        StatusText = $"Scanning {root} by content...";
        try
        {
            var probe = _contentProbe;
            var result = await Task.Run(
                () => probe.ProbeAsync(root, new PairingScanSettings(PairingScanLimits.UnlimitedDepth, PairingScanLimits.DefaultMaxRules, PairingScanLimits.DefaultTextCodePage), cancellationToken, PairingScanLimits.DeepScanFileLimit),
                cancellationToken).ConfigureAwait(true);

            // The old results are cleared only after the probe succeeds. A failed or cancelled
            // scan leaves the previous candidates in place.
            Candidates.Clear();
            Warnings.Clear();
            SelectedCandidate = null;

            // One option per container, not per folder. The probe reports every folder that
            // carried typed studies, so a tree of dated studies would come back as one option per
            // leaf folder. Group them by their first path segment; confidence is pooled over
            // every file sampled in the container.
            foreach (var group in GroupByContainer(result.Folders).Take(MaxContentCandidates))
            {
                // GroupByContainer never yields a root-level path, so every option here sits below
                // the root.
                var path = group.RelativePath is "" or "."
                    ? root
                    : Path.Combine(root, group.RelativePath.Replace('/', Path.DirectorySeparatorChar));
                // A resolved store label replaces the inferred type as the display name. Without
                // one, the type is shown.
                var storeLabel = StoreLabels.Resolve(group.ShapeHints);
                Candidates.Add(new DiscoveredFolderOption(
                    new RvgDataFolderCandidate(
                        $"content:{group.InferredType}",
                        storeLabel ?? group.InferredType,
                        path,
                        IsExactMatch: false,
                        new[] { $"content: {group.InferredType} from {group.PatientBearingFiles.ToString(CultureInfo.InvariantCulture)} of {group.FilesExamined.ToString(CultureInfo.InvariantCulture)} sampled file(s) in {group.Folders.ToString(CultureInfo.InvariantCulture)} folder(s)" },
                        "inferred from file content"),
                    group.InferredType,
                    group.Confidence,
                    storeLabel));
            }

            foreach (var warning in result.Warnings)
                Warnings.Add(warning);

            // The highest-ranked option is preselected, or none when nothing was found.
            SelectedCandidate = Candidates.FirstOrDefault();
            var typed = Candidates.Count;
            StatusText = $"Deep scan of {root}: {result.FilesExamined.ToString(CultureInfo.InvariantCulture)} file(s) read, {typed.ToString(CultureInfo.InvariantCulture)} folder(s) carry patient data.";
            Log.Info($"discovery: deep scan root={root} examined={result.FilesExamined} typed={typed} warnings={result.Warnings.Count}");
        }
        catch (OperationCanceledException)
        {
            StatusText = "Scanning the folder was cancelled.";
        }
        catch (Exception exception)
        {
            StatusText = $"Scanning the folder failed: {exception.Message}";
        }
        finally
        {
            IsBusy = false;
        }
    }

    public DiscoveredFolderOption? SelectedCandidate
    {
        get => _selectedCandidate;
        set
        {
            this.RaiseAndSetIfChanged(ref _selectedCandidate, value);
            this.RaisePropertyChanged(nameof(HasSelectedCandidate));
        }
    }

    public bool HasSelectedCandidate => SelectedCandidate is not null;

    public ReactiveCommand<RxVoid, RxVoid> UseSelectedFolderCommand { get; }

    public void ApplySelectedCandidate()
    {
        // Read once, so a selection change during the callback cannot switch the candidate handed
        // over.
        var option = SelectedCandidate;
        if (option is not null)
            _candidateChosen?.Invoke(option.Candidate);
    }

    /// <summary>
    /// Runs the locator and the content probe on a background thread, then copies the merged
    /// candidates into <see cref="Candidates"/>. <see cref="IsBusy"/> guards against overlapping scans.
    /// </summary>
    public async Task DiscoverAsync(CancellationToken cancellationToken = default)
    {
        // Without a locator the machine scan cannot run, even if a content probe exists.
        if (_dataFolderLocator is null)
        {
            StatusText = "This build cannot scan the machine.";
            return;
        }

        if (IsBusy)
            return;

        IsBusy = true;
        StatusText = "Scanning this machine for RVG data folders...";
        try
        {
            var locator = _dataFolderLocator;
            var probe = _contentProbe;
            var (discovery, entries) = await Task.Run(async () =>
            {
                // The locator's Discover is synchronous, so it runs inside Task.Run to keep the UI
                // thread free.
                var discovery = locator.Discover(cancellationToken);

                var entries = new List<(RvgDataFolderCandidate Candidate, ContentFolderProfile? Profile, string? StoreLabel)>();
                foreach (var candidate in discovery.Candidates)
                {
                    ContentFolderProfile? profile = null;
                    if (probe is not null)
                    {
                        // Same primitive the foreign-store action uses, so the badge and the
                        // eventual import classify the same folder through the same evidence.
                        // One probe per candidate, pointed at that candidate's own folder.
                        var result = await probe.ProbeAsync(candidate.Path, cancellationToken: cancellationToken).ConfigureAwait(false);
                        // Only the first typed folder the probe reports is used for the badge. An
                        // untyped result leaves the profile null, so the entry does not count as
                        // confirmed.
                        profile = result.Folders.FirstOrDefault(folder => folder.InferredType is not null);
                    }

                    entries.Add((candidate, profile, StoreLabels.Resolve(profile?.ShapeHints ?? Array.Empty<string>())));
                }

                // Probe the roots by content as well: every folder that is provably patient data
                // becomes a candidate, whatever its name. The current folder comes first; anything
                // the locator already listed is skipped.
                var roots = new List<string>();
                // The profile's current folder is probed first. Further roots are added only if
                // not already listed, ignoring case.
                var currentFolder = _scanRoot?.Invoke();
                if (!string.IsNullOrWhiteSpace(currentFolder))
                    roots.Add(currentFolder);
                foreach (var extra in locator.ScanRoots())
                {
                    if (!roots.Contains(extra, StringComparer.OrdinalIgnoreCase))
                        roots.Add(extra);
                }

                // Paths the locator already returned are not added again by the content sweep. The
                // set also removes duplicates across roots.
                var known = entries.Select(entry => entry.Candidate.Path).ToHashSet(StringComparer.OrdinalIgnoreCase);
                foreach (var root in probe is null ? Array.Empty<string>() : roots.ToArray())
                {
                    var result = await probe.ProbeAsync(root, cancellationToken: cancellationToken).ConfigureAwait(false);
                    var added = 0;
                    foreach (var group in GroupByContainer(result.Folders))
                    {
                        // Only newly added paths count toward the cap. Groups skipped as already
                        // known do not use it up.
                        if (added >= MaxContentCandidates)
                            break;
                        var path = group.RelativePath is "" or "."
                            ? root
                            : Path.Combine(root, group.RelativePath.Replace('/', Path.DirectorySeparatorChar));
                        if (!known.Add(path))
                            continue;
                        added++;
                        entries.Add((
                            new RvgDataFolderCandidate(
                                $"content:{group.InferredType}",
                                group.InferredType,
                                path,
                                IsExactMatch: false,
                                new[] { $"content: {group.InferredType} from {group.PatientBearingFiles.ToString(CultureInfo.InvariantCulture)} of {group.FilesExamined.ToString(CultureInfo.InvariantCulture)} sampled file(s) in {group.Folders.ToString(CultureInfo.InvariantCulture)} folder(s)" },
                                "inferred from file content"),
                            new ContentFolderProfile(group.RelativePath, group.FilesExamined, new Dictionary<string, int>(), new Dictionary<string, int>(), group.PatientBearingFiles, group.InferredType, group.Confidence),
                            StoreLabels.Resolve(group.ShapeHints)));
                    }

                    Log.Info($"discovery: content sweep root={root} examined={result.FilesExamined} typedFolders={result.Folders.Count(folder => folder.InferredType is not null)} added={added}");
                }

                Log.Info($"discovery: catalog candidates={discovery.Candidates.Count} platform={discovery.PlatformKey} total={entries.Count}");
                return (discovery, entries);
            }, cancellationToken).ConfigureAwait(true);

            Candidates.Clear();
            Warnings.Clear();
            SelectedCandidate = null;
            // Locator and content entries for the same folder become one option each before they
            // are shown.
            foreach (var option in MergeByPath(entries))
                Candidates.Add(option);
            foreach (var warning in discovery.Warnings)
                Warnings.Add(warning);

            // The count of entries confirmed by file content is folded into the single status line.
            var confirmed = entries.Count(item => item.Profile is not null);
            var findings = $"Found {discovery.Candidates.Count.ToString(CultureInfo.InvariantCulture)} candidate folder(s) on {discovery.PlatformKey}";
            // The headline count is the locator's candidates only. When the locator finds none,
            // the "no folder" message is shown whatever the content sweep added.
            StatusText = discovery.Candidates.Count == 0
                ? $"No RVG data folder was found on this machine ({discovery.PlatformKey})."
                : confirmed > 0
                    ? $"{findings}, {confirmed.ToString(CultureInfo.InvariantCulture)} confirmed by file content."
                    : $"{findings}.";
        }
        catch (OperationCanceledException)
        {
            StatusText = "Scanning this machine was cancelled.";
        }
        catch (Exception exception)
        {
            StatusText = $"Scanning this machine failed: {exception.Message}";
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// HasCandidates is computed from the collection, so it is raised on every collection change.
    /// </summary>
    private void OnCandidatesChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
        this.RaisePropertyChanged(nameof(HasCandidates));

    /// <summary>
    /// Candidates arrive from several sources - the locator and the content sweep - and the same
    /// folder can appear once per source. Merged here by path, so one folder is one candidate
    /// carrying every vendor name, content label, store label and piece of evidence it was found with.
    /// </summary>
    private static IReadOnlyList<DiscoveredFolderOption> MergeByPath(
        IReadOnlyList<(RvgDataFolderCandidate Candidate, ContentFolderProfile? Profile, string? StoreLabel)> entries)
    {
        var merged = new Dictionary<string, (List<string> VendorIds, List<string> VendorNames, List<string> ContentLabels, List<string> StoreLabels, List<string> Evidence, double Confidence, bool Exact)>(StringComparer.OrdinalIgnoreCase);
        var order = new List<string>();
        foreach (var (candidate, profile, storeLabel) in entries)
        {
            // Trailing separators are trimmed so "D:\Data\" and "D:\Data" merge into one
            // candidate. The comparison ignores case, as Windows paths do.
            var key = candidate.Path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!merged.TryGetValue(key, out var slot))
            {
                slot = (new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), 0d, false);
                merged[key] = slot;
                // First-seen order is kept only until the final sort. It decides nothing, because
                // the path sort below settles every remaining tie.
                order.Add(key);
            }

            if (!slot.VendorIds.Contains(candidate.VendorId, StringComparer.OrdinalIgnoreCase))
                slot.VendorIds.Add(candidate.VendorId);
            if (!slot.VendorNames.Contains(candidate.VendorName, StringComparer.OrdinalIgnoreCase))
                slot.VendorNames.Add(candidate.VendorName);
            if (profile?.InferredType is { } label && !slot.ContentLabels.Contains(label, StringComparer.OrdinalIgnoreCase))
                slot.ContentLabels.Add(label);
            if (storeLabel is not null && !slot.StoreLabels.Contains(storeLabel, StringComparer.OrdinalIgnoreCase))
                slot.StoreLabels.Add(storeLabel);
            foreach (var evidence in candidate.Evidence)
            {
                // Evidence repeated verbatim says nothing the first sentence did not.
                if (!slot.Evidence.Contains(evidence, StringComparer.Ordinal))
                    slot.Evidence.Add(evidence);
            }

            // The slot is a value tuple, so the updated copy must be written back. The lists are
            // shared references and already hold their additions; confidence and exactness would
            // be lost without this write.
            merged[key] = slot with
            {
                Confidence = Math.Max(slot.Confidence, profile?.Confidence ?? 0),
                Exact = slot.Exact || candidate.IsExactMatch,
            };
        }

        return order
            .Select(key =>
            {
                var slot = merged[key];
                return new DiscoveredFolderOption(
                    new RvgDataFolderCandidate(
                        string.Join("+", slot.VendorIds),
                        string.Join(" / ", slot.VendorNames),
                        key,
                        slot.Exact,
                        slot.Evidence,
                        string.Empty),
                    slot.ContentLabels.Count == 0 ? null : string.Join(", ", slot.ContentLabels),
                    slot.Confidence,
                    slot.StoreLabels.Count == 0 ? null : string.Join(", ", slot.StoreLabels));
            })
            .OrderByDescending(option => option.HasContentType)
            .ThenByDescending(option => option.ContentConfidence)
            .ThenByDescending(option => option.Candidate.IsExactMatch)
            .ThenBy(option => option.Path, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>
    /// The probe's folder profiles arrive one per folder that carried typed studies; this collapses
    /// them into one option per container - the first segment of the path below the scanned root.
    /// The container's type is its most frequent member type, confidence is the share of
    /// patient-bearing files among all files sampled in it, and shape hints are the union.
    /// </summary>
    private static IReadOnlyList<ContainerGroup> GroupByContainer(IReadOnlyList<ContentFolderProfile> folders)
    {
        var groups = new Dictionary<string, List<ContentFolderProfile>>(StringComparer.OrdinalIgnoreCase);
        foreach (var folder in folders)
        {
            if (folder.InferredType is null || folder.RelativePath is "" or ".")
                continue;
            // The probe's relative paths use '/', whatever the platform. "2021/03/ceph" and
            // "2021/04" both fall into container "2021".
            var container = folder.RelativePath.Split('/')[0];
            if (!groups.TryGetValue(container, out var members))
            {
                members = new List<ContentFolderProfile>();
                groups[container] = members;
            }

            members.Add(folder);
        }

        return groups
            .Select(entry =>
            {
                // Confidence is pooled over files, not averaged over folders. Members with 6 of 10
                // and 24 of 30 patient-bearing files give 30 / 40 = 0.75, where a per-folder
                // average would also give 0.7 but would let a 1-file folder count as much as a
                // 30-file one.
                var filesExamined = entry.Value.Sum(folder => folder.FilesExamined);
                var patientBearingFiles = entry.Value.Sum(folder => folder.PatientBearingFiles);
                return new ContainerGroup(
                    entry.Key,
                    entry.Value
                        .GroupBy(folder => folder.InferredType!, StringComparer.OrdinalIgnoreCase)
                        .OrderByDescending(group => group.Count())
                        .ThenBy(group => group.Key, StringComparer.Ordinal)
                        .First().Key,
                    filesExamined,
                    patientBearingFiles,
                    entry.Value.Count,
                    filesExamined == 0 ? 0d : (double)patientBearingFiles / filesExamined,
                    entry.Value.SelectMany(folder => folder.ShapeHints).Distinct(StringComparer.OrdinalIgnoreCase).ToArray());
            })
            .OrderByDescending(group => group.Confidence)
            .ThenBy(group => group.RelativePath, StringComparer.Ordinal)
            .ToArray();
    }

    private sealed record ContainerGroup(
        string RelativePath,
        string InferredType,
        int FilesExamined,
        int PatientBearingFiles,
        int Folders,
        double Confidence,
        IReadOnlyList<string> ShapeHints);

    /// <summary>
    /// Both warning properties are computed from the collection and are refreshed on each add or
    /// clear.
    /// </summary>
    private void OnWarningsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        this.RaisePropertyChanged(nameof(HasWarnings));
        this.RaisePropertyChanged(nameof(WarningsText));
    }
}
