/*
 * Runs the pairing-rules editor's actions: it resolves and probes the local scan folder, seeds
 * rules from auto-detect scans, loads or imports a policy into the editor rows, and recomposes the
 * policy after each change. Methods that change EditorRules in a batch set _editorSuspended around
 * the batch and then call RefreshEditorState once. RefreshEditorState sorts rows by priority,
 * composes the policy, and pushes issues, tier labels and summary text to the rows and bindings.
 * Both seed methods share the _seedActive flag through Interlocked, so while one scan runs, a
 * second request returns at once. Scans run through Task.Run and resume on the captured context
 * before touching properties.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Avalonia.Media;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

public sealed partial class PairingRulesViewModel
{
    /// <summary>
    /// With a folder resolver, the resolver alone picks the effective path, and it is passed
    /// Guid.Empty when no profile is selected. Without a resolver, a non-empty in-memory override
    /// wins over the trimmed server folder. The path is then probed, and the state, its label and
    /// the detail text are published.
    /// </summary>
    internal async Task RefreshFolderStateAsync(CancellationToken cancellationToken = default)
    {
        var profile = SelectedProfile;
        var localOverride = profile is null ? null : _folderResolver?.GetOverride(profile.ProfileId);
        var serverFolder = string.IsNullOrWhiteSpace(profile?.FolderPath) ? null : profile.FolderPath.Trim();
        var effective = _folderResolver is null
            ? (HasScanFolderOverride ? _scanFolderOverride : serverFolder)
            : _folderResolver.ResolvePath(profile?.ProfileId ?? Guid.Empty, profile?.FolderPath);
        FolderPathText = string.IsNullOrWhiteSpace(effective)
            ? "No folder is configured for this profile."
            : effective;
        // What the profile on the server says, shown next to the local override.
        ConfiguredFolderPathText = string.IsNullOrWhiteSpace(profile?.FolderPath)
            ? "The profile on the server names no folder."
            : profile.FolderPath;
        // Keep the override field and the scan folder in step with this machine's stored override.
        if (_folderResolver is not null)
        {
            // A missing stored override becomes the empty string, so the override field empties
            // too. The backing field is written directly, and the three notifications are raised
            // only when the value actually differs under ordinal comparison.
            var overrideText = localOverride ?? string.Empty;
            FolderOverrideText = overrideText;
            if (!string.Equals(_scanFolderOverride, overrideText, StringComparison.Ordinal))
            {
                _scanFolderOverride = overrideText;
                this.RaisePropertyChanged(nameof(ScanFolderOverride));
                this.RaisePropertyChanged(nameof(HasScanFolderOverride));
                this.RaisePropertyChanged(nameof(ScanFolderLabel));
            }
        }

        // Without a probe the status is decided from the text alone: any non-blank path is
        // reported Ready without looking at the disk.
        var status = _folderProbe is null
            ? new LocalFolderStatus(effective, string.IsNullOrWhiteSpace(effective)
                ? LocalFolderState.NotConfigured : LocalFolderState.Ready, 0,
                "Folder presence is not checked in this build.")
            : await _folderProbe.ProbeAsync(effective, cancellationToken);

        FolderState = status.State;
        FolderStateText = DescribeFolderState(status.State);
        FolderStateDetail = status.Detail;
    }

    /// <summary>
    /// Any state not listed, NotConfigured included, falls to the default label.
    /// </summary>
    private static string DescribeFolderState(LocalFolderState state) => state switch
    {
        LocalFolderState.Ready => "Present",
        LocalFolderState.Empty => "Present but empty",
        LocalFolderState.Missing => "Missing",
        LocalFolderState.NotADirectory => "Not a folder",
        LocalFolderState.Unreadable => "Not readable",
        _ => "Not configured"
    };

    /// <summary>
    /// A discovered folder becomes this machine's scan folder, whether or not a profile has been selected.
    /// </summary>
    private void ApplyDiscoveredFolder(RvgDataFolderCandidate candidate) => ScanFolderOverride = candidate.Path;

    /// <summary>
    /// Drops this machine's folder override so the profile's own folder applies again.
    /// </summary>
    private void ClearScanFolderOverride()
    {
        // The stored override is removed from the resolver only when a profile is selected; the
        // in-memory override is emptied in every case.
        var profileId = SelectedProfile?.ProfileId;
        if (profileId is { } id && _folderResolver is not null)
            _folderResolver.ClearOverride(id);

        ScanFolderOverride = string.Empty;
    }

    /// <summary>
    /// The folder the auto-detect scan reads: this machine's override, falling back to the resolved profile folder.
    /// </summary>
    private string? ResolveScanFolder(PairingProfileOption profile, out string? problem)
    {
        // Precedence is the in-memory override, then the resolver, then the profile's raw
        // FolderPath. The checks run in order: blank, then an existing file, then a missing
        // directory. The path is returned in every case, and problem is null only when the
        // directory exists.
        var folder = HasScanFolderOverride ? _scanFolderOverride : _folderResolver is null ? profile.FolderPath : _folderResolver.ResolvePath(profile.ProfileId, profile.FolderPath);
        if (string.IsNullOrWhiteSpace(folder))
        {
            problem = "The selected profile has no local folder, on the server or as an override.";
            return folder;
        }
        if (File.Exists(folder))
        {
            problem = "The folder configured for this profile is a file, not a folder.";
            return folder;
        }
        problem = Directory.Exists(folder) ? null : "The folder for this profile does not exist on this machine.";
        return folder;
    }

    /// <summary>
    /// Proposes rules from every folder discovery knows about. Each folder is proposed on its own, and a rule two
    /// folders share is added once. Nothing here saves: the proposals land in the editor and must be confirmed.
    /// </summary>
    internal async Task SeedFromDiscoveredFoldersAsync()
    {
        // Atomically moves _seedActive from 0 to 1. If either seed method already holds it, this
        // call returns silently; the finally block resets it.
        if (Interlocked.CompareExchange(ref _seedActive, 1, 0) != 0)
            return;

        try
        {
            LoadProfilesIfNeeded();
            if (!TryBuildScanSettings(out var scanSettings, out var scanMaxFiles, out var scanSettingsProblem))
            {
                PolicyErrorText = scanSettingsProblem;
                PolicyStatusText = "The auto-detect scan was not started.";
                return;
            }

            // Only candidates that exist as directories right now are kept. Duplicates are removed
            // with ordinal comparison, so paths differing only in case are each scanned.
            var folders = Discovery.Candidates
                .Select(option => option.Candidate.Path)
                .Where(Directory.Exists)
                .Distinct(StringComparer.Ordinal)
                .ToList();
            if (folders.Count == 0)
            {
                PolicyStatusText = "Scan this machine for data folders first; there is nothing to detect from.";
                return;
            }

            // Seeded with the IDs already in the editor, so a proposed rule repeating an existing
            // row or an earlier folder's rule is skipped, and the first folder to propose an ID
            // wins. Rules with a null or empty ID are never added.
            var known = new HashSet<string>(EditorRules.Select(row => row.RuleId), StringComparer.Ordinal);
            var detected = new List<ExternalDataPairingRuleSettings>();
            var samples = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);
            var scanned = 0;
            var rejected = 0;
            foreach (var folder in folders)
            {
                // scanned + rejected + 1 is the 1-based position of the folder about to be read,
                // so the third of five folders shows "Reading 3 of 5".
                PolicyStatusText = "Reading " + (scanned + rejected + 1).ToString(CultureInfo.InvariantCulture)
                    + " of " + folders.Count.ToString(CultureInfo.InvariantCulture) + " discovered folder(s)...";
                // DetectAsync runs on the thread pool, and ConfigureAwait(true) resumes here on
                // the captured context, where the properties below are set.
                var detection = await Task.Run(() => _autoDetectService.DetectAsync(
                    new PairingAutoDetectRequest(folder, scanMaxFiles, true, scanSettings))).ConfigureAwait(true);
                var proposal = PairingPolicyJson.Import(detection.ProposedDataTypeJson);
                // A proposal that imports with no pairing counts as rejected and contributes
                // neither rules nor samples.
                if (proposal.Pairing is null)
                {
                    rejected++;
                    continue;
                }

                scanned++;
                foreach (var rule in proposal.Pairing.Rules ?? [])
                {
                    var ruleId = rule.RuleId;
                    if (!string.IsNullOrEmpty(ruleId) && known.Add(ruleId))
                        detected.Add(rule);
                }

                // The first folder to supply samples for a rule ID keeps them. Samples are
                // collected even for IDs skipped above, so ApplySampleValues can also reach rows
                // that were already in the editor.
                foreach (var sampled in SamplesById(detection.Rules))
                    samples.TryAdd(sampled.Key, sampled.Value);
            }

            // With nothing new, the editor is left untouched. For example, 2 scanned and 1
            // rejected ends with "; 1 proposal(s) were rejected.".
            if (detected.Count == 0)
            {
                PolicyStatusText = "The scan of " + scanned.ToString(CultureInfo.InvariantCulture)
                    + " discovered folder(s) proposed no rule that is not already in the editor"
                    + (rejected > 0 ? "; " + rejected.ToString(CultureInfo.InvariantCulture) + " proposal(s) were rejected." : ".");
                return;
            }

            // Rows are added while _editorSuspended is set, and RefreshEditorState runs once after
            // the flag is cleared.
            _editorSuspended = true;
            try
            {
                foreach (var rule in detected)
                {
                    var draft = PairingRuleDraft.FromSettings(rule);
                    HookRuleDraft(draft);
                    var row = new PairingRuleEditorRow(draft);
                    // Only the newly added rows are marked detected; rows that were already
                    // present keep their state.
                    row.MarkDetected();
                    EditorRules.Add(row);
                }
            }
            finally
            {
                _editorSuspended = false;
            }

            RefreshEditorState();
            ApplySampleValues(samples);
            PolicyErrorText = string.Empty;
            PolicyStatusText = "Added " + detected.Count.ToString(CultureInfo.InvariantCulture)
                + " detected rule(s) from " + scanned.ToString(CultureInfo.InvariantCulture)
                + " discovered folder(s); confirm them before saving."
                + (SelectedProfile is null ? " No profile is selected, so these rules are a draft: use Save as local profile to keep them." : string.Empty);
        }
        catch (Exception ex)
        {
            // Any exception from the scan or the import lands in PolicyErrorText, and the status
            // keeps its last progress message. Rows already added stay in the editor.
            PolicyErrorText = "The auto-detect scan failed: " + ex.Message;
        }
        finally
        {
            Interlocked.Exchange(ref _seedActive, 0);
        }
    }

    /// <summary>
    /// Unlike the discovered-folders variant, this scans only the selected profile's folder and
    /// replaces the whole editor with the proposal through ImportPolicyJson. It then marks every
    /// row detected. It needs a selected profile and a folder that exists as a directory.
    /// </summary>
    internal async Task SeedFromAutoDetectAsync()
    {
        if (Interlocked.CompareExchange(ref _seedActive, 1, 0) != 0)
            return;

        try
        {
            LoadProfilesIfNeeded();
            var profile = SelectedProfile;
            if (profile is null)
            {
                PolicyStatusText = "No external data profile is configured.";
                return;
            }
            var folder = ResolveScanFolder(profile, out var folderProblem);
            if (folderProblem is not null)
            {
                PolicyStatusText = folderProblem;
                return;
            }

            PolicyStatusText = "Scanning the profile folder for a proposal...";
            if (!TryBuildScanSettings(out var scanSettings, out var scanMaxFiles, out var scanSettingsProblem))
            {
                PolicyErrorText = scanSettingsProblem;
                PolicyStatusText = "The auto-detect scan was not started.";
                return;
            }
            // folder is non-null here, because a null folderProblem means Directory.Exists
            // succeeded on it.
            var result = await Task.Run(() => _autoDetectService.DetectAsync(
                new PairingAutoDetectRequest(folder!, scanMaxFiles, true, scanSettings))).ConfigureAwait(true);
            // If the proposal is rejected, the editor and its rules stay as they were.
            if (!ImportPolicyJson(result.ProposedDataTypeJson))
            {
                PolicyStatusText = "The auto-detect proposal was rejected; the current policy was not changed.";
                return;
            }

            // Every row is marked, because the import replaced all of them.
            MarkEditorRulesAsDetected();
            ApplySampleValues(SamplesById(result.Rules));
            // Reports the depth, the file limit and the code page used; a scanMaxFiles of 0 reads
            // as "every file".
            PolicyStatusText = "Seeded the editor from the auto-detect proposal: "
                + result.Rules.Count.ToString(CultureInfo.InvariantCulture) + " rule(s) from "
                + result.FilesScanned.ToString(CultureInfo.InvariantCulture) + " file(s) in "
                + folder + (HasScanFolderOverride ? " (this machine's folder override)" : " (the profile's folder)")
                + " (depth " + DescribeScanDepth(scanSettings.MaxDepth) + ", "
                + (scanMaxFiles == 0 ? "every file" : "max " + scanMaxFiles.ToString(CultureInfo.InvariantCulture) + " file(s)")
                + ", code page " + scanSettings.TextCodePage.ToString(CultureInfo.InvariantCulture) + ").";
        }
        catch (Exception ex)
        {
            PolicyErrorText = "The auto-detect scan failed: " + ex.Message;
        }
        finally
        {
            Interlocked.Exchange(ref _seedActive, 0);
        }
    }

    /// <summary>
    /// The action runs synchronously when the command executes, and the command then completes at
    /// once.
    /// </summary>
    private static ReactiveCommand<RxVoid, RxVoid> CreateEditorCommand(Action action)
        => ReactiveCommand.CreateFromTask(() =>
        {
            action();
            return Task.CompletedTask;
        });

    /// <summary>
    /// Old drafts are detached before the rows are cleared. The JSON text is reset through its
    /// field and notified. A policy is loaded only when its version is supported; otherwise the
    /// editor starts empty, and ApplyAllowlist falls back to PersonalId alone. The baseline is
    /// captured after RefreshEditorState, so it reflects the sorted, composed state.
    /// </summary>
    private void LoadEditorFromProfile(PairingProfileOption? profile)
    {
        _editorSuspended = true;
        try
        {
            DetachEditorDrafts();
            EditorRules.Clear();
            _editorSelection = profile is null ? PairingFileSelectionSettings.Empty : PairingFileSelectionSettings.FromProfile(profile.Profile);
            _policyJsonText = string.Empty;
            this.RaisePropertyChanged(nameof(PolicyJsonText));
            PolicyErrorText = string.Empty;

            var pairing = profile?.Pairing;
            if (pairing is not null && PairingPolicyCatalog.IsSupportedPolicyVersion(pairing.Version))
            {
                foreach (var rule in pairing.Rules ?? [])
                {
                    var draft = PairingRuleDraft.FromSettings(rule);
                    HookRuleDraft(draft);
                    EditorRules.Add(new PairingRuleEditorRow(draft));
                }

                ApplyAllowlist(pairing.TargetAllowlist ?? []);
                PolicyStatusText = "Editor loaded from the profile: "
                    + EditorRules.Count.ToString(CultureInfo.InvariantCulture) + " rule(s).";
            }
            else
            {
                ApplyAllowlist([]);
                PolicyStatusText = profile is null
                    ? "No external data profile is selected."
                    : "This profile has no v2 pairing policy; the editor starts from an empty policy.";
            }

            SelectedEditorRule = EditorRules.FirstOrDefault();
        }
        finally
        {
            _editorSuspended = false;
        }

        RefreshEditorState();
        CaptureEditorBaseline();
    }

    /// <summary>
    /// Replaces rows, selection and allowlist from an import without checking the version. Unlike
    /// LoadEditorFromProfile it leaves the status, the JSON text and the baseline alone.
    /// </summary>
    private void ApplyImportedPolicy(PairingPolicyImportResult result)
    {
        var pairing = result.Pairing;
        _editorSuspended = true;
        try
        {
            DetachEditorDrafts();
            EditorRules.Clear();
            foreach (var rule in pairing.Rules ?? [])
            {
                var draft = PairingRuleDraft.FromSettings(rule);
                HookRuleDraft(draft);
                EditorRules.Add(new PairingRuleEditorRow(draft));
            }

            _editorSelection = result.Selection;
            ApplyAllowlist(pairing.TargetAllowlist ?? []);
            SelectedEditorRule = EditorRules.FirstOrDefault();
        }
        finally
        {
            _editorSuspended = false;
        }

        RefreshEditorState();
    }

    private void ApplyAllowlist(IReadOnlyList<ExternalDataPairingV2TargetSettings> allowlist)
    {
        // An empty allowlist defaults to PersonalId alone. Kinds compare case-sensitively, and
        // only the first ClientIdentifier entry supplies the type code. Fields are written
        // directly, so the four notifications are raised by hand.
        var entries = allowlist.Count > 0
            ? allowlist
            : [new ExternalDataPairingV2TargetSettings { Kind = "PersonalId" }];
        _allowPersonalId = entries.Any(entry => string.Equals(entry.Kind, "PersonalId", StringComparison.Ordinal));
        _allowIdExternal = entries.Any(entry => string.Equals(entry.Kind, "IdExternal", StringComparison.Ordinal));
        var clientIdentifier = entries.FirstOrDefault(entry
            => string.Equals(entry.Kind, "ClientIdentifier", StringComparison.Ordinal));
        _allowClientIdentifier = clientIdentifier is not null;
        _clientIdentifierTypeCode = clientIdentifier?.TypeCode ?? string.Empty;
        this.RaisePropertyChanged(nameof(AllowPersonalId));
        this.RaisePropertyChanged(nameof(AllowIdExternal));
        this.RaisePropertyChanged(nameof(AllowClientIdentifier));
        this.RaisePropertyChanged(nameof(ClientIdentifierTypeCode));
    }

    /// <summary>
    /// Returns false with no selection, a row not in the list, or a target outside the list. Moving
    /// the row at index 2 with direction -1 targets index 1, copies that row's priority text, and
    /// swaps places. RefreshEditorState then re-sorts, and because both rows now share a priority,
    /// the stable OrderBy keeps the moved order.
    /// </summary>
    private bool MoveSelectedRule(int direction)
    {
        var row = SelectedEditorRule;
        if (row is null) return false;
        var index = EditorRules.IndexOf(row);
        var target = index + direction;
        if (index < 0 || target < 0 || target >= EditorRules.Count) return false;

        var other = EditorRules[target];
        _editorSuspended = true;
        try
        {
            // The moved row takes its neighbour's priority; the stable sort then keeps the new order.
            row.Draft.PriorityText = other.Draft.PriorityText;
            EditorRules.Move(index, target);
        }
        finally
        {
            _editorSuspended = false;
        }

        RefreshEditorState();
        return true;
    }

    private bool RemoveCondition(PairingRuleDraft rule, PairingConditionDraft condition)
    {
        // The condition is unhooked, and the editor refreshed, only when it was actually in the
        // rule's list.
        if (!rule.When.Remove(condition)) return false;
        UnhookConditionDraft(condition);
        RefreshEditorState();
        return true;
    }

    /// <summary>
    /// Sorting runs first, so drafts, issue RuleIndex values and the tier labels and warnings read
    /// by index all follow the sorted row order. Only the first issue per rule index is shown on
    /// its row. _refreshingEditorState is set for the whole pass and cleared even if something
    /// throws.
    /// </summary>
    private void RefreshEditorState()
    {
        _refreshingEditorState = true;
        try
        {
            SortEditorRules();
            var drafts = EditorRules.Select(row => row.Draft).ToList();
            var (policy, issues) = PairingPolicyDraftComposer.Compose(drafts, BuildAllowlist());
            _composedPolicy = policy;

            PolicyIssues.Clear();
            foreach (var issue in issues)
                PolicyIssues.Add(issue.Message);
            var tierAnalysis = BuildTierAnalysis();
            PolicyWarnings.Clear();
            foreach (var warning in tierAnalysis.Warnings)
                PolicyWarnings.Add(warning);

            for (var i = 0; i < EditorRules.Count; i++)
            {
                var row = EditorRules[i];
                row.TierLabel = tierAnalysis.Labels[i];
                row.TierWarning = tierAnalysis.WarningsByIndex[i];
                row.IssueText = issues.FirstOrDefault(issue => issue.RuleIndex == i)?.Message
                    ?? string.Empty;
                row.RefreshDisplay();
            }

            // Filters are counted apart from condition rules. For example, 5 drafts with 2 filters
            // in 3 tiers read "3 rule(s) in 3 tier(s), 2 skip filter(s): ...".
            var filterCount = drafts.Count(draft => draft.IsFilter);
            var conditionRuleCount = drafts.Count - filterCount;
            PolicySummaryText = EditorRules.Count == 0
                ? "No rules yet; add one to start the policy."
                : conditionRuleCount.ToString(CultureInfo.InvariantCulture) + " rule(s) in "
                    + tierAnalysis.TierCount.ToString(CultureInfo.InvariantCulture) + " tier(s)"
                    + (filterCount == 0
                        ? "."
                        : ", " + filterCount.ToString(CultureInfo.InvariantCulture)
                            + " skip filter(s): a file matched by any filter is excluded before upload.");
            this.RaisePropertyChanged(nameof(HasEditorRules));
            this.RaisePropertyChanged(nameof(HasPolicyIssues));
            this.RaisePropertyChanged(nameof(HasPolicyWarnings));
            this.RaisePropertyChanged(nameof(CanExportPolicy));
            this.RaisePropertyChanged(nameof(CanAddCondition));
            this.RaisePropertyChanged(nameof(HasDetectedRules));
            this.RaisePropertyChanged(nameof(DetectedRulesSummary));
            NotifyRunTargetChanged();
        }
        finally
        {
            _refreshingEditorState = false;
        }
    }

    /// <summary>
    /// Pending rows are counted before they are marked. The refresh always runs, but the status
    /// changes only when at least one row was pending.
    /// </summary>
    public void ConfirmDetectedRules()
    {
        var pending = EditorRules.Count(row => row.NeedsConfirmation);
        foreach (var row in EditorRules.Where(row => row.NeedsConfirmation))
            row.MarkConfirmed();

        RefreshEditorState();
        if (pending <= 0)
            return;

        PolicyErrorText = string.Empty;
        PolicyStatusText = "Confirmed " + pending.ToString(CultureInfo.InvariantCulture)
            + " detected rule(s).";
    }

    /// <summary>
    /// Rules without samples are skipped, and the first rule with a given ID keeps its samples.
    /// </summary>
    private static Dictionary<string, IReadOnlyList<string>> SamplesById(IReadOnlyList<ProposedPairingRule> rules)
    {
        var samples = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);
        foreach (var rule in rules)
        {
            if (rule.SampleValues is { Count: > 0 })
                samples.TryAdd(rule.RuleId, rule.SampleValues);
        }

        return samples;
    }

    /// <summary>
    /// Rows whose ID has no samples keep their current values.
    /// </summary>
    private void ApplySampleValues(IReadOnlyDictionary<string, IReadOnlyList<string>> samples)
    {
        if (samples.Count == 0)
            return;

        foreach (var row in EditorRules)
        {
            if (samples.TryGetValue(row.RuleId, out var values))
                row.SetSampleValues(values);
        }
    }

    private void MarkEditorRulesAsDetected()
    {
        foreach (var row in EditorRules)
            row.MarkDetected();

        RefreshEditorState();
    }

    /// <summary>
    /// The reverse of ApplyAllowlist, built from the checkbox properties, with a blank type code
    /// stored as null. With every box cleared the list is empty, which ApplyAllowlist would turn
    /// back into PersonalId.
    /// </summary>
    private IReadOnlyList<ExternalDataPairingV2TargetSettings> BuildAllowlist()
    {
        var entries = new List<ExternalDataPairingV2TargetSettings>();
        if (AllowPersonalId)
            entries.Add(new ExternalDataPairingV2TargetSettings { Kind = "PersonalId" });
        if (AllowIdExternal)
            entries.Add(new ExternalDataPairingV2TargetSettings { Kind = "IdExternal" });
        if (AllowClientIdentifier)
        {
            entries.Add(new ExternalDataPairingV2TargetSettings
            {
                Kind = "ClientIdentifier",
                TypeCode = string.IsNullOrWhiteSpace(ClientIdentifierTypeCode) ? null : ClientIdentifierTypeCode
            });
        }

        return entries;
    }

    /// <summary>
    /// Rows are moved in place rather than replaced. Position i receives the row that belongs
    /// there, and since earlier positions are already final, its index is never below i. For
    /// example, priorities 3,1,2 become 1,3,2 at i=0, then 1,2,3 at i=1. The stable OrderBy keeps
    /// rows with equal priorities in their current order.
    /// </summary>
    private void SortEditorRules()
    {
        if (EditorRules.Count < 2) return;
        // Order by the parsed priority; unparsable priorities go last.
        var ordered = EditorRules.OrderBy(row
            => PairingPolicyDraftComposer.TryParsePriority(row.Draft.PriorityText) ?? int.MaxValue).ToList();
        for (var i = 0; i < ordered.Count; i++)
        {
            var index = EditorRules.IndexOf(ordered[i]);
            if (index != i) EditorRules.Move(index, i);
        }
    }
}
