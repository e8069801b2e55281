/*
 * Drives the pairing-rules screen: the per-machine scan-folder override, the rule editor, policy
 * JSON import and export, server load and save, and the local preflight and server dry run.
 * RunAsync and PreflightAsync share one gate (_runActive) and one cancellation source
 * (_runCancellation), so only one of them runs at a time and Cancel can reach whichever is active.
 * Both get the profile and sample through PrepareRunAsync. A dry run then sends the sample in
 * chunks through DryRunInBatchesAsync and merges the answers. Editor operations change EditorRules
 * and then call RefreshEditorState. Export, draft capture and save need no policy issues and a
 * composed policy, and unsaved edits are found by comparing exported JSON with a stored baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Avalonia.Media;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Primitives;
using QuataVik.DTO.Propojka;
using QuataVik.Services.Abstractions;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using QuataVik.Services;

namespace QuataVik.ViewModels
{
    public sealed partial class PairingRulesViewModel : ViewModelBase
    {
        /// <summary>
        /// Null is stored as empty, so an empty length means "no override". When a profile is
        /// selected and a resolver exists, an empty value clears that profile's override and any
        /// other value sets it. The folder state is then refreshed with no cancellation token.
        /// </summary>
        public string? ScanFolderOverride
        {
            get => _scanFolderOverride;
            set
            {
                var folder = value ?? string.Empty;
                // Ordinal equality skips the notifications and the resolver calls when the value
                // has not changed.
                if (string.Equals(_scanFolderOverride, folder, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _scanFolderOverride, folder);
                // Both properties are computed from the override, so they are raised by hand after
                // it changes.
                this.RaisePropertyChanged(nameof(HasScanFolderOverride));
                this.RaisePropertyChanged(nameof(ScanFolderLabel));
                // Without a selected profile or a resolver, only the bound property changes and no
                // override is recorded.
                if (SelectedProfile?.ProfileId is { } profileId && _folderResolver is not null)
                {
                    if (folder.Length == 0)
                    {
                        _folderResolver.ClearOverride(profileId);
                    }
                    else
                    {
                        _folderResolver.SetOverride(profileId, folder);
                    }

                    RefreshFolderStateAsync(default);
                }
            }
        }
        public ReactiveCommand<RxVoid, RxVoid> ClearScanFolderOverrideCommand { get; }
        public RvgDataFolderDiscoveryViewModel? Discovery { get; }

        /// <summary>Shows whether this machine's private override is driving scans and syncs.</summary>
        public bool HasScanFolderOverride => !string.IsNullOrWhiteSpace(ScanFolderOverride);

        /// <summary>
        /// Wording follows HasScanFolderOverride, so an override that is only whitespace reads as
        /// the profile's stored folder.
        /// </summary>
        public string ScanFolderLabel => HasScanFolderOverride
            ? "This machine's folder override drives scans, dry runs and sync: " + ScanFolderOverride
            : "Scans, dry runs and sync use the folder stored with the profile.";
        public ReactiveCommand<RxVoid, RxVoid> SetFolderOverrideCommand { get; }
        public ReactiveCommand<RxVoid, RxVoid> ClearFolderOverrideCommand { get; }
        public ReactiveCommand<RxVoid, RxVoid> CheckFolderCommand { get; }

        public string FolderPathText
        {
            get => _folderPathText;
            private set => this.RaiseAndSetIfChanged(ref _folderPathText, value);
        }
        public string ConfiguredFolderPathText
        {
            get => _configuredFolderPathText;
            private set => this.RaiseAndSetIfChanged(ref _configuredFolderPathText, value);
        }

        public string FolderOverrideText
        {
            get => _folderOverrideText;
            set => this.RaiseAndSetIfChanged(ref _folderOverrideText, value ?? string.Empty);
        }

        /// <summary>
        /// IsFolderReady and IsFolderProblem have no backing field, so they are raised on every
        /// assignment of the state.
        /// </summary>
        public LocalFolderState FolderState
        {
            get => _folderState;
            private set
            {
                this.RaiseAndSetIfChanged(ref _folderState, value);
                this.RaisePropertyChanged(nameof(IsFolderReady));
                this.RaisePropertyChanged(nameof(IsFolderProblem));
            }
        }

        public string FolderStateText
        {
            get => _folderStateText;
            private set => this.RaiseAndSetIfChanged(ref _folderStateText, value);
        }

        public string FolderStateDetail
        {
            get => _folderStateDetail;
            private set => this.RaiseAndSetIfChanged(ref _folderStateDetail, value);
        }

        /// <summary>
        /// A folder that could not be read still counts as ready. Only Missing and NotADirectory
        /// are treated as problems.
        /// </summary>
        public bool IsFolderReady => FolderState is LocalFolderState.Ready or LocalFolderState.Unreadable;

        /// <summary>
        /// A state that is neither Ready, Unreadable, Missing nor NotADirectory counts as neither
        /// ready nor a problem.
        /// </summary>
        public bool IsFolderProblem => FolderState is LocalFolderState.Missing or LocalFolderState.NotADirectory;

        /// <summary>
        /// Uses a reference check, then raises the two flags that depend on the selection.
        /// </summary>
        public PairingRuleEditorRow? SelectedEditorRule
        {
            get => _selectedEditorRule;
            set
            {
                if (_selectedEditorRule == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _selectedEditorRule, value);
                this.RaisePropertyChanged(nameof(HasSelectedEditorRule));
                this.RaisePropertyChanged(nameof(CanAddCondition));
            }
        }

        public bool HasSelectedEditorRule => SelectedEditorRule is not null;

        public bool HasEditorRules => EditorRules.Count > 0;

        public bool HasPolicyIssues => PolicyIssues.Count > 0;

        public bool HasPolicyWarnings => PolicyWarnings.Count > 0;

        /// <summary>
        /// Export, draft capture, saving and the run-target wording all depend on this being true.
        /// </summary>
        public bool CanExportPolicy => PolicyIssues.Count == 0;

        /// <summary>
        /// AddConditionToSelectedRule checks the same MaxWhenConditions bound, so the command state
        /// and the action agree.
        /// </summary>
        public bool CanAddCondition => SelectedEditorRule is { } rule && rule.Draft.When.Count < PairingPolicyCatalog.MaxWhenConditions;
        /// <summary>
        /// Each of these identifier switches calls RefreshEditorState on a real change, so the
        /// editor state reflects the new flag at once.
        /// </summary>
        public bool AllowPersonalId
        {
            get => _allowPersonalId;
            set
            {
                if (_allowPersonalId == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _allowPersonalId, value);
                RefreshEditorState();
            }
        }

        public bool AllowIdExternal
        {
            get => _allowIdExternal;
            set
            {
                if (_allowIdExternal == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _allowIdExternal, value);
                RefreshEditorState();
            }
        }

        public bool AllowClientIdentifier
        {
            get => _allowClientIdentifier;
            set
            {
                if (_allowClientIdentifier == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _allowClientIdentifier, value);
                RefreshEditorState();
            }
        }

        /// <summary>
        /// Null becomes empty, and an ordinal compare skips the refresh when the code is unchanged.
        /// </summary>
        public string ClientIdentifierTypeCode
        {
            get => _clientIdentifierTypeCode;
            set
            {
                var code = value ?? string.Empty;
                if (string.Equals(_clientIdentifierTypeCode, code, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _clientIdentifierTypeCode, code);
                RefreshEditorState();
            }
        }

        public string PolicyJsonText
        {
            get => _policyJsonText;
            set => this.RaiseAndSetIfChanged(ref _policyJsonText, value ?? string.Empty);
        }

        public string PolicyStatusText
        {
            get => _policyStatusText;
            private set => this.RaiseAndSetIfChanged(ref _policyStatusText, value);
        }

        /// <summary>
        /// The ordinal check keeps HasPolicyError from being raised again when the same text is set
        /// twice.
        /// </summary>
        public string PolicyErrorText
        {
            get => _policyErrorText;
            private set
            {
                if (string.Equals(_policyErrorText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _policyErrorText, value);
                this.RaisePropertyChanged(nameof(HasPolicyError));
            }
        }

        public bool HasPolicyError => PolicyErrorText.Length > 0;

        public string PolicySummaryText
        {
            get => _policySummaryText;
            private set => this.RaiseAndSetIfChanged(ref _policySummaryText, value);
        }

        /// <summary>
        /// Full server dry run. It takes the shared gate, prepares the sample while refusing editor
        /// policies with issues, sends it in batches, and renders the files, rules and summary. A
        /// null preparation ends the run here with no further status.
        /// </summary>
        public async Task RunAsync()
        {
            // CompareExchange returns the old value. Anything other than 0 means a run or
            // preflight already holds the gate, so this call returns quietly.
            if (Interlocked.CompareExchange(ref _runActive, 1, 0) != 0)
            {
                return;
            }

            var cancellation = new CancellationTokenSource();
            // Kept in a field so that Cancel, called from elsewhere, can signal this run.
            _runCancellation = cancellation;
            var token = cancellation.Token;
            try
            {
                var prepared = await PrepareRunAsync(token, refusePolicyIssues: true);
                if (prepared is null)
                {
                    return;
                }

                var (runProfile, composition, usesEditorPolicy) = prepared.Value;
                // With no envelopes the status tells an empty sample apart from one where every
                // file was unusable, for example 0 envelopes and 4 unusable gives "No sampled file
                // produced a sendable envelope."
                if (composition.Envelopes.Count == 0)
                {
                    RenderFiles(runProfile, response: null, composition, preflight: false);
                    StatusText = composition.Unusable.Count == 0
                        ? "The sampled folder contains no files to dry run."
                        : "No sampled file produced a sendable envelope.";
                    return;
                }

                // Clears any note from an earlier single-file run so it is not shown against this
                // batch run.
                _lastSingleFileRunPath = null;
                this.RaisePropertyChanged(nameof(SingleFileRunNote));
                this.RaisePropertyChanged(nameof(HasSingleFileRunNote));

                StatusText = "Running the server dry run...";
                var response = await DryRunInBatchesAsync(runProfile, composition, token);
                if (response is null)
                {
                    // The detail of a failed dry run is shown in the error band.
                    RenderFiles(runProfile, response: null, composition, preflight: false);
                    return;
                }

                // Error text left after a response means a later batch did not answer.
                var partial = !string.IsNullOrEmpty(ErrorText);
                var ruleHits = BuildRuleHits(response);
                LogDryRun(runProfile, composition, response, usesEditorPolicy);
                RenderFiles(runProfile, response, composition, preflight: false);
                PopulateRules(runProfile, composition.Envelopes, ruleHits);
                ResultSummary = BuildResultSummary(response.Summary);
                // A partial run still shows its results and summary, but it skips
                // MarkDryRunConfirmed, so only a run where every batch answered is confirmed.
                if (partial)
                {
                    StatusText = "Dry run failed.";
                    return;
                }

                StatusText = usesEditorPolicy
                    ? "Dry run complete against the editor policy (not saved)."
                    : "Dry run complete.";
                MarkDryRunConfirmed();
            }
            catch (OperationCanceledException)
            {
                IsCancelled = true;
                StatusText = "Cancelled.";
            }
            catch (Exception ex)
            {
                // The exception message is first checked for a server rejection of the pairing
                // policy, which gets its own wording; otherwise the raw message is shown.
                var rejection = QuataVik.Services.PairingPolicyValidator
                    .DescribeServerRejection(ex.Message);
                ErrorText = rejection ?? $"The dry run failed: {ex.Message}";
                StatusText = rejection is null
                    ? "Dry run failed."
                    : "The server rejected the pairing policy.";
            }
            finally
            {
                // The field is cleared before the source is disposed, and the gate is released
                // last, so a new run cannot start while this one is still cleaning up.
                IsBusy = false;
                _runCancellation = null;
                cancellation.Dispose();
                Interlocked.Exchange(ref _runActive, 0);
            }
        }

        /// <summary>
        /// Reads the sample locally and shows which files carry an identifier for
        /// the configured rules; nothing is sent to the server.
        /// </summary>
        public async Task PreflightAsync()
        {
            if (Interlocked.CompareExchange(ref _runActive, 1, 0) != 0)
            {
                return;
            }

            var cancellation = new CancellationTokenSource();
            _runCancellation = cancellation;
            var token = cancellation.Token;
            try
            {
                // Reads the sample without sending anything. Editor issues do not block it, and
                // each envelope is added to Files as a preflight row while it is produced.
                var prepared = await PrepareRunAsync(
                    token,
                    refusePolicyIssues: false,
                    onEnvelope: (profile, envelope) => Files.Add(BuildPreflightRow(profile, envelope)));
                if (prepared is null)
                {
                    return;
                }

                var (runProfile, composition, _) = prepared.Value;
                RenderFiles(runProfile, response: null, composition, preflight: true);
                // A row counts as identified when its identifier text is not empty and does not
                // start with '('. For example, rows "4711", "(none)" and "" count 1.
                var identified = Files.Count(row =>
                    row.IdentifierText.Length > 0 && !row.IdentifierText.StartsWith('('));
                ResultSummary = "Preflight: " + identified + " of " + composition.Envelopes.Count
                    + " file(s) carry an identifier for the configured rules; "
                    + composition.Unusable.Count + " file(s) could not be read.";
                // The issue count is named because RunAsync, which refuses policy issues, would
                // stop on the same policy.
                StatusText = PolicyIssues.Count > 0
                    ? "Preflight complete (the editor policy has " + PolicyIssues.Count
                        + " unsolved problem(s), which a dry run would refuse). Nothing was sent to the server."
                    : "Preflight complete. Nothing was sent to the server.";
            }
            catch (OperationCanceledException)
            {
                IsCancelled = true;
                StatusText = "Cancelled.";
            }
            catch (Exception ex)
            {
                ErrorText = "The preflight failed: " + ex.Message;
                StatusText = "Preflight failed.";
            }
            finally
            {
                IsBusy = false;
                _runCancellation = null;
                cancellation.Dispose();
                Interlocked.Exchange(ref _runActive, 0);
            }
        }

        /// <summary>
        /// Sends the whole sample to the server in consecutive chunks (its bound
        /// is <see cref="DryRunFilesPerRequest"/> files each) and returns the
        /// merged answer. A failure after earlier chunks succeeded keeps their
        /// results and ends the run there.
        /// </summary>
        private async Task<PairingDryRunResponseDto?> DryRunInBatchesAsync(
            PairingProfileOption runProfile,
            SampleComposition composition,
            CancellationToken token)
        {
            // Answers are accumulated into one response: results are appended and the four summary
            // counts are added up.
            var envelopes = composition.Envelopes;
            var merged = new PairingDryRunResponseDto();
            // The profile's pairing is sent only when its version is supported; otherwise the
            // request carries no pairing.
            ExternalDataPairingSettings? pairing = runProfile.Pairing;
            var offset = 0;
            while (offset < envelopes.Count)
            {
                token.ThrowIfCancellationRequested();
                // Each batch is the slice starting at offset. For example, 7 envelopes with a
                // bound of 3 give offsets 0, 3 and 6, batches of 3, 3 and 1, and a last status of
                // "file 7 to 7 of 7".
                var batch = envelopes
                    .Skip(offset)
                    .Take(DryRunFilesPerRequest)
                    .Select(envelope => envelope.Request)
                    .ToList();
                StatusText = "Running the server dry run: file " + (offset + 1)
                    + " to " + (offset + batch.Count) + " of " + envelopes.Count + "...";
                var requestDto = new PairingDryRunRequestDto
                {
                    IdDevice = runProfile.ProfileId,
                    Pairing = pairing is not null && PairingPolicyCatalog.IsSupportedPolicyVersion(pairing.Version) ? pairing : null,
                    Files = batch,
                };
                var response = await _apiCoreHelper.DryRunPairingAsync(requestDto, token);
                // The message depends on whether the sample needed more than one batch. Null is
                // returned only when no batch has answered yet; otherwise the partial merge is
                // returned with ErrorText set.
                if (response is null)
                {
                    ErrorText = envelopes.Count > DryRunFilesPerRequest
                        ? "The server returned no dry-run response for files "
                            + (offset + 1) + " onward; the totals below cover the batches that answered."
                        : "The server returned no dry-run response.";
                    StatusText = "Dry run failed.";
                    return merged.Results.Count == 0 ? null : merged;
                }
                merged.Results.AddRange(response.Results);
                merged.Summary.Total += response.Summary.Total;
                merged.Summary.Paired += response.Summary.Paired;
                merged.Summary.NotFound += response.Summary.NotFound;
                merged.Summary.Ambiguous += response.Summary.Ambiguous;
                // Clearing here is what lets RunAsync read leftover error text as a sign that a
                // later batch failed.
                ErrorText = string.Empty;
                // Advancing by the full bound, even after a short last batch, moves offset past
                // the count and ends the loop.
                offset += DryRunFilesPerRequest;
            }

            return merged;
        }

        /// <summary>
        /// Reads the field into a local so that a run ending at the same moment cannot null it
        /// between the check and the call.
        /// </summary>
        public void Cancel()
        {
            var cancellation = _runCancellation;
            if (cancellation is null)
            {
                return;
            }

            IsCancelled = true;
            try
            {
                // The run's finally block may dispose the source right after it was read; that
                // race is absorbed by ignoring ObjectDisposedException.
                cancellation.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Wraps the synchronous Cancel for callers that expect a Task.
        /// </summary>
        private Task CancelAsync()
        {
            Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads profiles if needed and reloads the editor from the selected profile. Returns
        /// whether any rule came out of it.
        /// </summary>
        internal bool LoadEditorFromSelectedProfile()
        {
            LoadProfilesIfNeeded();
            LoadEditorFromProfile(SelectedProfile);
            return EditorRules.Count > 0;
        }

        /// <summary>
        /// Adds a new rule with a fresh identifier and priority, and selects it.
        /// </summary>
        public bool AddRule()
        {
            // The draft is hooked before it is added to the list, and the refresh runs after the
            // selection moves to it.
            var draft = new PairingRuleDraft
            {
                RuleId = NextRuleId("rule"),
                PriorityText = NextNewTierPriority(),
            };
            var row = new PairingRuleEditorRow(draft);
            HookRuleDraft(draft);
            EditorRules.Add(row);
            SelectedEditorRule = row;
            RefreshEditorState();
            return true;
        }

        /// <summary>
        /// Adds a new skip rule: a filter with one empty condition.
        /// </summary>
        public bool AddSkipFilter()
        {
            // Skip rules use the "filter" kind with a single empty condition and get no priority
            // text.
            var draft = new PairingRuleDraft
            {
                RuleId = NextRuleId("skip"),
                Kind = "filter",
            };
            draft.When.Add(new PairingConditionDraft());
            var row = new PairingRuleEditorRow(draft);
            HookRuleDraft(draft);
            EditorRules.Add(row);
            SelectedEditorRule = row;
            RefreshEditorState();
            return true;
        }

        /// <summary>Copies the selected rule under a new identifier, right below the original.</summary>
        public bool DuplicateSelectedRule()
        {
            if (SelectedEditorRule is not { } row)
            {
                return false;
            }

            // The new identifier is built from the original's trimmed identifier, or from "rule"
            // when that is blank.
            var copy = row.Draft.Clone();
            copy.RuleId = NextRuleId(string.IsNullOrWhiteSpace(row.Draft.RuleId) ? "rule" : row.Draft.RuleId.Trim());
            var copyRow = new PairingRuleEditorRow(copy);
            HookRuleDraft(copy);
            var index = EditorRules.IndexOf(row);
            // The copy goes right after the original. If the original is not found (index -1), it
            // is appended at the end.
            EditorRules.Insert(index < 0 ? EditorRules.Count : index + 1, copyRow);
            SelectedEditorRule = copyRow;
            RefreshEditorState();
            return true;
        }

        /// <summary>Deletes the selected rule and selects its neighbour.</summary>
        public bool DeleteSelectedRule()
        {
            if (SelectedEditorRule is not { } row)
            {
                return false;
            }

            // The index is taken before removal, so afterwards it points at the next rule, clamped
            // to the last one. With 3 rules, deleting index 2 selects index 1; deleting index 0
            // selects the former second rule.
            var index = EditorRules.IndexOf(row);
            UnhookRuleDraft(row.Draft);
            EditorRules.Remove(row);
            SelectedEditorRule = EditorRules.Count == 0
                ? null
                : EditorRules[Math.Min(Math.Max(index, 0), EditorRules.Count - 1)];
            RefreshEditorState();
            return true;
        }

        public bool MoveSelectedRuleUp() => MoveSelectedRule(-1);

        public bool MoveSelectedRuleDown() => MoveSelectedRule(1);

        public bool AddConditionToSelectedRule()
        {
            if (SelectedEditorRule?.Draft is not { } rule || rule.When.Count >= PairingPolicyCatalog.MaxWhenConditions)
            {
                return false;
            }

            var condition = new PairingConditionDraft();
            // The remove command captures this rule and condition, so it removes from the right
            // rule even after the selection changes.
            condition.RemoveCommand = CreateEditorCommand(() => RemoveCondition(rule, condition));
            HookConditionDraft(condition);
            rule.When.Add(condition);
            RefreshEditorState();
            return true;
        }

        /// <summary>
        /// Works only on the selected rule. It returns false for a null condition or when no rule
        /// is selected.
        /// </summary>
        public bool RemoveCondition(PairingConditionDraft condition)
        {
            return condition is not null
                && SelectedEditorRule is not null
                && RemoveCondition(SelectedEditorRule.Draft, condition);
        }

        /// <summary>
        /// On failure every import error is joined on its own line and the editor is left as it
        /// was. On success ApplyImportedPolicy replaces the editor contents.
        /// </summary>
        public bool ImportPolicyJson(string? json)
        {
            var result = PairingPolicyJson.Import(json);
            if (!result.IsSuccess || result.Pairing is null)
            {
                PolicyErrorText = string.Join(Environment.NewLine, result.Errors);
                PolicyStatusText = "Import failed; the current policy was not changed.";
                return false;
            }

            ApplyImportedPolicy(result);
            PolicyErrorText = string.Empty;
            PolicyStatusText = $"Imported {EditorRules.Count} rule(s) from JSON.";
            return true;
        }

        public bool ExportPolicyJson()
        {
            // Needs both no issues and a composed policy. The JSON is written from
            // _editorSelection and the composed policy into PolicyJsonText.
            if (!CanExportPolicy || _composedPolicy is null)
            {
                PolicyErrorText = "Fix the reported problems before exporting; the "
                    + "exported JSON would not pass server validation.";
                PolicyStatusText = "Export blocked.";
                return false;
            }

            PolicyJsonText = PairingPolicyJson.Export(_editorSelection, _composedPolicy);
            PolicyErrorText = string.Empty;
            PolicyStatusText = $"Exported the whole policy: {EditorRules.Count} rule(s).";
            return true;
        }

        /// <summary>
        /// Snapshots the editor policy (add rule, import JSON…) so the window can
        /// keep the edits when it is closed without saving, and restore them on
        /// the next open. False when the editor holds nothing that diverges from
        /// the last saved state.
        /// </summary>
        public bool TryCaptureEditorDraft(out string json)
        {
            json = string.Empty;
            // A policy that has issues is never captured, so only drafts that can be exported are
            // kept.
            if (!CanExportPolicy || _composedPolicy is null)
            {
                return false;
            }

            var snapshot = PairingPolicyJson.Export(_editorSelection, _composedPolicy);
            // Output that matches the baseline byte for byte means there is nothing unsaved to
            // keep.
            if (string.Equals(snapshot, _editorBaselineJson, StringComparison.Ordinal))
            {
                return false;
            }

            json = snapshot;
            return true;
        }

        public bool RestoreEditorDraft(string? json)
        {
            // ImportPolicyJson has already set the error text when it fails, so this only returns
            // false.
            if (string.IsNullOrWhiteSpace(json) || !ImportPolicyJson(json))
            {
                return false;
            }

            PolicyStatusText = "Restored the edits that were still unsaved when this "
                + "window was last closed. Save to keep them.";
            return true;
        }

        /// <summary>
        /// Marks the editor contents as the persisted state; the check for a
        /// dirty editor policy compares against it.
        /// </summary>
        private void CaptureEditorBaseline()
        {
            // With no composed policy the baseline is empty. The run-target properties are raised
            // because they compare against this baseline.
            _editorBaselineJson = _composedPolicy is null
                ? string.Empty
                : PairingPolicyJson.Export(_editorSelection, _composedPolicy);
            NotifyRunTargetChanged();
        }

        /// <summary>
        /// Exports again on every read and compares ordinally with the baseline. Having no composed
        /// policy reads as no unsaved edits.
        /// </summary>
        public bool HasUnsavedEditorPolicy
        {
            get
            {
                if (_composedPolicy is null)
                {
                    return false;
                }

                var current = PairingPolicyJson.Export(_editorSelection, _composedPolicy);
                return !string.Equals(current, _editorBaselineJson, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Says in plain words which policy the dry run uses, so a clinician is
        /// never unsure whether a dry run tests their unsaved edits or the policy
        /// already in force.
        /// </summary>
        public string RunTargetLabel => HasUnsavedEditorPolicy
            ? PolicyIssues.Count == 0
                ? "Dry run sends the editor policy: " + EditorRules.Count + " rule(s), not saved yet."
                : "Dry run is blocked: the editor policy has "
                    + PolicyIssues.Count + " unsolved problem(s)."
            : "Dry run sends the policy loaded for this profile.";

        /// <summary>
        /// Orange only when unsaved edits are blocked by problems; every other case is gray.
        /// </summary>
        public IBrush RunTargetBrush => HasUnsavedEditorPolicy && PolicyIssues.Count > 0
            ? Brushes.Orange
            : Brushes.Gray;

        /// <summary>
        /// These three are computed with no backing field, so they have to be raised whenever the
        /// baseline changes.
        /// </summary>
        private void NotifyRunTargetChanged()
        {
            this.RaisePropertyChanged(nameof(HasUnsavedEditorPolicy));
            this.RaisePropertyChanged(nameof(RunTargetLabel));
            this.RaisePropertyChanged(nameof(RunTargetBrush));
        }

        /// <summary>
        /// Needs a selected profile. The fetched profile is kept in _deviceProfile, which
        /// SaveToDbAsync requires, and LoadEditorFromPairing resets the baseline to what the server
        /// holds.
        /// </summary>
        public async Task ImportFromDbAsync()
        {
            LoadProfilesIfNeeded();
            if (SelectedProfile is null)
            {
                PolicyErrorText = "Select an external data profile before importing from the server.";
                return;
            }

            IsBusy = true;
            try
            {
                var profile = await _apiCoreHelper.GetPropojkaProfileAsync(SelectedProfile.ProfileId);
                if (profile is null)
                {
                    PolicyErrorText = "The profile could not be read from the server.";
                    PolicyStatusText = "Import from the server failed.";
                    return;
                }

                _deviceProfile = profile;
                LoadEditorFromPairing(profile.Pairing);
                PolicyErrorText = string.Empty;
                PolicyStatusText = $"Imported the policy stored for this profile on the server: {EditorRules.Count} rule(s).";
            }
            catch (Exception ex)
            {
                // An exception sets only the error text and leaves the previous status text in
                // place.
                PolicyErrorText = "Import from the server failed: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Guards run in this order: detected rules still waiting for confirmation, a profile
        /// loaded from the server, then a valid composed policy. The first one that fails blocks
        /// the save.
        /// </summary>
        public async Task SaveToDbAsync()
        {
            // Detected rules must be confirmed before the policy is saved.
            if (HasDetectedRules)
            {
                PolicyErrorText = "Confirm the detected rule(s) before saving; " + DetectedRulesSummary;
                PolicyStatusText = "Save blocked; confirm the detected rules first.";
                return;
            }

            if (_deviceProfile is null)
            {
                PolicyErrorText = "Import the profile from the server first; saving rewrites the profile that was loaded.";
                return;
            }

            if (!CanExportPolicy || _composedPolicy is null)
            {
                PolicyErrorText = "Fix the reported problems before saving; the server would reject this policy.";
                PolicyStatusText = "Save blocked.";
                return;
            }

            IsBusy = true;
            try
            {
                _deviceProfile.Pairing = _composedPolicy;
                var saved = await _apiCoreHelper.SavePropojkaDeviceProfileAsync(_deviceProfile);
                if (!saved)
                {
                    PolicyErrorText = "The server did not accept the profile update.";
                    PolicyStatusText = "Save failed.";
                    return;
                }

                // A profile without an identifier is read back with Guid.Empty. When that read
                // returns null, the object that was just saved is kept.
                var profileId = _deviceProfile.IdExternalDataProfile switch
                {
                    { } id => id,
                    _ => Guid.Empty,
                };
                var refreshed = await _apiCoreHelper.GetPropojkaProfileAsync(profileId);
                if (refreshed is not null)
                {
                    _deviceProfile = refreshed;
                }

                // The saved policy becomes the baseline for the unsaved-changes marker.
                CaptureEditorBaseline();
                PolicyErrorText = string.Empty;
                PolicyStatusText = $"Saved the policy to the server: {EditorRules.Count} rule(s).";
            }
            catch (Exception ex)
            {
                PolicyErrorText = "Save failed: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Rebuilds the editor from a pairing. _editorSuspended stays true during the rebuild and
        /// is reset in finally, even on an exception. The refresh and the new baseline run once, on
        /// the finished list. A null pairing or an unsupported version leaves no rules, and a null
        /// pairing gives an empty allowlist.
        /// </summary>
        private void LoadEditorFromPairing(ExternalDataPairingSettings? pairing)
        {
            _editorSuspended = true;
            try
            {
                // Old drafts are detached before the list is cleared, so they are no longer hooked
                // to this view model.
                DetachEditorDrafts();
                EditorRules.Clear();
                PolicyErrorText = string.Empty;
                if (pairing is not null && PairingPolicyCatalog.IsSupportedPolicyVersion(pairing.Version))
                {
                    foreach (var rule in pairing.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>())
                    {
                        var draft = PairingRuleDraft.FromSettings(rule);
                        HookRuleDraft(draft);
                        EditorRules.Add(new PairingRuleEditorRow(draft));
                    }
                }

                ApplyAllowlist(pairing?.TargetAllowlist ?? Array.Empty<ExternalDataPairingV2TargetSettings>());
                // Selects the first loaded rule, or null when there are none.
                SelectedEditorRule = EditorRules.FirstOrDefault();
            }
            finally
            {
                _editorSuspended = false;
            }
            RefreshEditorState();
            CaptureEditorBaseline();
        }

        internal void NotifyPolicyJsonCopied()
        {
            PolicyStatusText = "Copied the exported policy JSON to the clipboard.";
        }

        /// <summary>
        /// -1 is shown as "all"; any other depth is formatted with the invariant culture, for
        /// example 3 gives "3".
        /// </summary>
        private static string DescribeScanDepth(int maxDepth) =>
            maxDepth == -1
                ? "all"
                : maxDepth.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
