/*
 * Helpers for the pairing-rules view model. They group editor rows into priority tiers and warn
 * where one tier holds rules that differ, pick priorities and ids for new rules, and route draft
 * change events into RefreshEditorState unless refreshing is suspended or already running. They
 * also build the profile list, configured profiles first and then local stored ones. For a dry
 * run, they sample files from a folder, turn each into a metadata envelope off the UI thread, log
 * the server response and fill the rule rows.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

public sealed partial class PairingRulesViewModel : ViewModelBase
{
    /// <summary>Aggregated tier check over the current editor rows.</summary>
    private EditorTierAnalysis BuildTierAnalysis()
    {
        // Both arrays are indexed by a row's position in EditorRules. Every row gets a label
        // because it falls into exactly one group; tierDetails stays empty except for rows in a
        // conflicting tier.
        var anomalies = new string[EditorRules.Count];
        var tierDetails = new string[EditorRules.Count];
        for (var index = 0; index < tierDetails.Length; index++) tierDetails[index] = string.Empty;
        var warnings = new List<string>();
        // Rows are grouped by TierKey with ordinal comparison. Two rows whose priority text is the
        // same unparseable "x" share the key "?x" and so count as one tier.
        var tiers = EditorRules.Select((row, index) => (Row: row, Index: index))
            .GroupBy(item => TierKey(item.Row.Draft), StringComparer.Ordinal)
            .ToList();
        foreach (var tier in tiers)
        {
            var members = tier.ToList();
            var label = members.Count == 1 ? "Tier " + TierDisplay(tier.Key) : "Tier " + TierDisplay(tier.Key) + " - shared by " + members.Count.ToString(CultureInfo.InvariantCulture) + " rules";
            foreach (var member in members) anomalies[member.Index] = label;
            // A tier with a single rule only gets its label; no conflict is possible.
            if (members.Count < 2) continue;
            // Members with identical fingerprints count once. Two identical rules in a tier give
            // no warning, but three rules where two are identical and one differs give a distinct
            // count of 2 and do warn.
            var distinctMembers = members.Select(member => member.Row.Draft.Fingerprint()).Distinct(StringComparer.Ordinal).Count();
            if (distinctMembers < 2) continue;
            var ids = string.Join(", ", members.Select(member => "\"" + member.Row.RuleId + "\""));
            var warning = "Tier " + TierDisplay(tier.Key) + ": " + ids + " could both match the same file; if they resolve to different clients the server fails the whole tier as AMBIGUOUS and stops there. Give them different priorities or make one more specific.";
            warnings.Add(warning);
            // Each member of the conflicting tier carries the same warning text as its detail.
            foreach (var member in members) tierDetails[member.Index] = warning;
        }
        // The last argument is the number of distinct tier keys, invalid-priority groups included.
        return new EditorTierAnalysis(anomalies, tierDetails, warnings, tiers.Count);
    }

    private static string TierKey(PairingRuleDraft draft)
    {
        // A parsed priority gives its invariant digits; otherwise the raw text is prefixed with
        // "?" so TierDisplay can recognise it.
        return PairingPolicyDraftComposer.TryParsePriority(draft.PriorityText) is { } priority
            ? priority.ToString(CultureInfo.InvariantCulture)
            : "?" + draft.PriorityText;
    }

    /// <summary>
    /// For example, the key "?abc" displays as (invalid priority "abc") and the key "20" displays
    /// as 20.
    /// </summary>
    private static string TierDisplay(string key) => key.StartsWith("?", StringComparison.Ordinal) ? "(invalid priority \"" + key[1..] + "\")" : key;

    /// <summary>A priority that puts a newly added rule at the bottom of the list: one tier above the current maximum while parsing allows.</summary>
    private string NextNewTierPriority()
    {
        // Rows whose priority text does not parse are ignored; with no parsed priority at all the
        // maximum is 0.
        var maximum = EditorRules.Select(row => PairingPolicyDraftComposer.TryParsePriority(row.Draft.PriorityText))
            .Where(priority => priority.HasValue).Select(priority => priority!.Value).DefaultIfEmpty(0).Max();
        // A maximum of 0 or below gives 10 and 35 gives 45. From int.MaxValue - 10 upward the
        // result is clamped to int.MaxValue, so adding 10 can never overflow.
        var next = maximum <= 0 ? 10 : maximum >= int.MaxValue - 10 ? int.MaxValue : maximum + 10;
        return next.ToString(CultureInfo.InvariantCulture);
    }

    private string NextRuleId(string baseName)
    {
        // A blank base name falls back to "rule"; otherwise surrounding spaces are trimmed.
        var root = string.IsNullOrWhiteSpace(baseName) ? "rule" : baseName.Trim();
        var taken = EditorRules.Select(row => row.Draft.RuleId).ToHashSet(StringComparer.Ordinal);
        if (!taken.Contains(root)) return root;
        // Suffixes 2 to 999 are tried in order. If "rule" and "rule-2" are taken, the result is
        // "rule-3".
        for (var suffix = 2; suffix < 1000; suffix++)
        {
            var candidate = root + "-" + suffix.ToString(CultureInfo.InvariantCulture);
            if (!taken.Contains(candidate)) return candidate;
        }
        // When all suffixes are taken, the id is "rule-" plus the first 8 hex digits of a new GUID
        // in N format.
        return "rule-" + Guid.NewGuid().ToString("N")[..8];
    }

    /// <summary>
    /// Removes the change handlers from every current row's draft, including its selector and
    /// conditions.
    /// </summary>
    private void DetachEditorDrafts()
    {
        foreach (var row in EditorRules) UnhookRuleDraft(row.Draft);
    }

    /// <summary>
    /// The rule, its selector and each current condition are subscribed. A condition added later
    /// needs its own HookConditionDraft call. C# events accept duplicate subscriptions, so hooking
    /// a draft twice would run the handler twice per change.
    /// </summary>
    private void HookRuleDraft(PairingRuleDraft draft)
    {
        draft.PropertyChanged += OnEditorDraftChanged;
        draft.Selector.PropertyChanged += OnEditorDraftChanged;
        foreach (var condition in draft.When) HookConditionDraft(condition);
    }

    /// <summary>
    /// Mirrors HookRuleDraft object for object, so a hooked draft ends up with no handler from this
    /// view model.
    /// </summary>
    private void UnhookRuleDraft(PairingRuleDraft draft)
    {
        draft.PropertyChanged -= OnEditorDraftChanged;
        draft.Selector.PropertyChanged -= OnEditorDraftChanged;
        foreach (var condition in draft.When) UnhookConditionDraft(condition);
    }

    private void HookConditionDraft(PairingConditionDraft condition)
    {
        condition.PropertyChanged += OnEditorDraftChanged;
        condition.Selector.PropertyChanged += OnEditorDraftChanged;
    }

    private void UnhookConditionDraft(PairingConditionDraft condition)
    {
        condition.PropertyChanged -= OnEditorDraftChanged;
        condition.Selector.PropertyChanged -= OnEditorDraftChanged;
    }

    /// <summary>
    /// Shared handler for rule, selector and condition changes.
    /// </summary>
    private void OnEditorDraftChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Changes made while editing is suspended, or raised while a refresh is already running,
        // do not start another refresh.
        if (_editorSuspended || _refreshingEditorState) return;
        RefreshEditorState();
    }

    /// <summary>
    /// Clears the previous run's results and selection and marks the view model busy before a new
    /// run.
    /// </summary>
    private void ResetRunState()
    {
        IsBusy = true;
        IsCancelled = false;
        ErrorText = string.Empty;
        SampleSummary = string.Empty;
        ResultSummary = string.Empty;
        Rules.Clear();
        Files.Clear();
        FileTree.Clear();
        _treeRoots = Array.Empty<PairingFileTreeNode>();
        FileTreeSummary = string.Empty;
        FileOutcomeSummary = string.Empty;
        FileTypesSummary = string.Empty;
        SelectedFileNode = null;
        SelectedFile = null;
        HasRules = false;
    }

    internal async Task RefreshLocalProfilesAsync()
    {
        // Without a local store there is nothing to add.
        if (_localProfileStore is null) return;
        // The configured profiles are listed first: loaded later, they would clear the local ones.
        LoadProfilesIfNeeded();
        foreach (var document in await _localProfileStore.ListAsync().ConfigureAwait(true))
        {
            // Ids already listed are skipped. A configured profile therefore wins over a local one
            // with the same id, and repeated calls add nothing twice.
            if (Profiles.Any(option => option.ProfileId == document.IdExternalDataProfile)) continue;
            // The document's settings are the editor's export (file selection and policy); one that
            // does not read back leaves the profile with no policy.
            var stored = PairingPolicyJson.Import(document.SettingsJson);
            var selection = stored.Selection;
            // The ordinal continues after the existing entries. The eight empty strings fill
            // settings that a local document does not supply.
            var profile = new ExternalDataProfileSettings(Profiles.Count + 1, document.IdExternalDataProfile, document.Path,
                "", "", "", "", "", "", "", "", selection.FileMask, selection.FileExclude, selection.FolderRegexMask, selection.FolderRegexExclude,
                selection.FileRegexMask, selection.FileRegexExclude, selection.DateCreatedMin, selection.DateCreatedMax, selection.MaxFileSizeBytes, stored.Pairing);
            // Local entries carry "(local)" in their label and have no legacy pairing.
            Profiles.Add(new PairingProfileOption(document.IdExternalDataProfile, document.Name + " · " + document.IdExternalDataProfile.ToString("D") + " (local)", document.Path, stored.Pairing, null, profile));
        }
    }

    internal void LoadProfilesIfNeeded()
    {
        // Runs only once; later calls return at once and keep the list and selection as they are.
        if (_profilesLoaded) return;
        _profilesLoaded = true;
        Profiles.Clear();
        var ordinal = 0;
        foreach (var profile in _appSettings.GetExternalDataProfiles(1000))
        {
            ordinal++;
            Profiles.Add(new PairingProfileOption(profile.IdExternalDataProfile, BuildProfileLabel(ordinal, profile.Bucket, profile.IdExternalDataProfile), profile.Path, profile.Pairing, profile.LegacyPairing, profile));
        }
        // An existing selection is kept. Otherwise the first profile with a folder path is chosen,
        // then any first profile, and null if the list is empty.
        SelectedProfile ??= Profiles.FirstOrDefault(profile => !string.IsNullOrWhiteSpace(profile.FolderPath)) ?? Profiles.FirstOrDefault();
    }

    private async Task<SampleComposition> ComposeSampleAsync(
        string folder,
        int maxFiles,
        ExternalDataPairingSettings? pairing,
        ExternalDataLegacyPairingSettings? legacyPairing,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
        CancellationToken token,
        Action<SampledEnvelope>? onEnvelope = null)
    {
        // Picking the sample runs on a worker thread; the metadata extraction also runs off the UI thread.
        var files = await Task.Run(() => EnumerateSample(folder, maxFiles), token).ConfigureAwait(true);
        // A null result means enumeration of the folder failed.
        if (files is null) throw new System.InvalidOperationException("The profile folder could not be enumerated.");

        var maxBytes = _appSettings.GetGlobalSettings().MaxFileMetadataJsonBytes;
        var envelopes = new List<SampledEnvelope>(files.Count);
        var unusable = new List<UnusableSample>();
        for (var index = 0; index < files.Count; index++)
        {
            // Cancellation is checked before each file, so a cancelled run stops between files.
            token.ThrowIfCancellationRequested();
            var path = files[index];
            var label = FormatSampleLabel(index, path);
            var fileName = System.IO.Path.GetFileName(path);
            var relativePath = ToRelativePath(folder, path);
            StatusText = "Reading file " + (index + 1).ToString(CultureInfo.InvariantCulture) + " of " + files.Count.ToString(CultureInfo.InvariantCulture) + "...";
            (FileMetadataEnvelopeCompositionResult Envelope, long? FileSize, bool HasMetadata) composed;
            try
            {
                // Extraction and envelope composition run on the thread pool. ConfigureAwait(true)
                // resumes on the captured context, where StatusText and onEnvelope are then used.
                composed = await Task.Run(async () =>
                {
                    var extracted = await _metadataSourceExtractor.TryExtractAsync(path, sidecarSelectors, token).ConfigureAwait(false);
                    var envelope = FileMetadataEnvelopeComposer.Compose(BuildSourceExtractorEnvelope(extracted), pairing, legacyPairing, maxBytes);
                    // HasMetadata is true only if extraction returned a result with at least one
                    // identifier candidate or metadata entry.
                    return (envelope, TryGetSize(path), HasMetadata: extracted is not null && (extracted.IdentifierCandidates.Count > 0 || extracted.Metadata.Count > 0));
                }, token).ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so it ends the whole run instead of being recorded as
                // an unusable file.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure records the file with the exception type name and moves on to
                // the next file.
                unusable.Add(new UnusableSample(fileName, relativePath, TryGetSize(path), "The file could not be read: " + ex.GetType().Name));
                continue;
            }
            // Only a successful composition with non-null JSON goes on; anything else is recorded
            // as unusable and not sent.
            if (composed.Envelope is not { IsSuccess: true, FileMetadataJson: not null })
            {
                unusable.Add(new UnusableSample(fileName, relativePath, composed.FileSize, "The metadata envelope could not be composed (" + (composed.Envelope.ErrorCode ?? "UNKNOWN") + "); the file was not sent."));
                continue;
            }
            // The same JSON is parsed twice: as a Newtonsoft JObject for the local
            // selector-evidence checks, and as a System.Text.Json node for the request DTO.
            var composedEnvelope = JObject.Parse(composed.Envelope.FileMetadataJson);
            var sampled = new SampledEnvelope(
                label,
                fileName,
                relativePath,
                composed.FileSize,
                composedEnvelope,
                new DryRunPairingFileDto
                {
                    DisplayName = label,
                    FileMetadataEnvelope = System.Text.Json.Nodes.JsonNode.Parse(composed.Envelope.FileMetadataJson),
                },
                composed.HasMetadata);
            envelopes.Add(sampled);
            // The callback sees each envelope as soon as it is added, before the rest of the
            // sample is read.
            onEnvelope?.Invoke(sampled);
        }
        return new SampleComposition(envelopes, unusable);
    }

    /// <summary>
    /// Backslashes become forward slashes, so "sub\a.txt" is reported as "sub/a.txt".
    /// </summary>
    private static string ToRelativePath(string folder, string path) => System.IO.Path.GetRelativePath(folder, path).Replace('\\', '/');

    private static long? TryGetSize(string path)
    {
        // Only IOException, which includes a missing file, gives null; other exceptions reach the
        // caller.
        try { return new FileInfo(path).Length; }
        catch (System.IO.IOException) { return null; }
    }

    /// <summary>
    /// The bounded sample as local paths, picked by the file sampler from the ordinally sorted folder
    /// listing. Returns <c>null</c> when the folder cannot be enumerated.
    /// </summary>
    private static List<string>? EnumerateSample(string folder, int maxFiles)
    {
        try
        {
            // The search is recursive, and the ordinal sort gives the sampler the same input order
            // for the same listing.
            var all = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .OrderBy(path => path, StringComparer.Ordinal)
                .ToList();
            // A maxFiles of 0 means no limit: every enumerated file is offered to the sampler.
            var limit = maxFiles == 0 ? all.Count : maxFiles;
            return PairingFileSampler.Sample(all, limit, folder).ToList();
        }
        catch (Exception)
        {
            // Any failure, not only I/O errors, is reported as null.
            return null;
        }
    }

    private static string FormatSampleLabel(int index, string path)
    {
        var extension = System.IO.Path.GetExtension(path);
        var suffix = string.IsNullOrWhiteSpace(extension) ? string.Empty : extension.ToLowerInvariant();
        // Index 0 of "scan.JPG" gives "sample-001.jpg"; index 999 gives "sample-1000", since D3
        // only sets a minimum width.
        return "sample-" + (index + 1).ToString("D3", CultureInfo.InvariantCulture) + suffix;
    }

    /// <summary>
    /// The compact metadata envelope built from an extraction result; a null result yields an envelope
    /// with empty identifier candidates, metadata and warnings.
    /// </summary>
    private static string BuildSourceExtractorEnvelope(MetadataExtractionResult? extracted)
    {
        var compact = extracted is null
            ? new JObject
            {
                [EnvelopeIdentifierCandidatesKey] = new JObject(),
                [EnvelopeMetadataKey] = new JObject(),
                ["warnings"] = new JArray(),
            }
            : new JObject
            {
                [EnvelopeIdentifierCandidatesKey] = JObject.FromObject(extracted.IdentifierCandidates),
                [EnvelopeMetadataKey] = JObject.FromObject(extracted.Metadata),
                ["warnings"] = JArray.FromObject(extracted.SourceName == "combined"
                    ? extracted.Warnings
                    : extracted.Warnings.Select(warning => "[" + extracted.SourceName + "] " + warning)),
            };
        // The compact object is nested under "sourceExtractors" and serialised without
        // indentation.
        return new JObject { ["sourceExtractors"] = compact }.ToString(Newtonsoft.Json.Formatting.None);
    }

    /// <summary>Logs the dry-run summary, one record per rule, and the counts per diagnostic reason.</summary>
    private static void LogDryRun(
        PairingProfileOption profile,
        SampleComposition composition,
        PairingDryRunResponseDto response,
        bool usesEditorPolicy)
    {
        var log = Services.Logging.FastLog.For<PairingRulesViewModel>();
        log.Info(
            "Dry run. policy={Policy} rules={Rules} filesSent={Files} paired={Paired} notFound={NotFound} ambiguous={Ambiguous}",
            usesEditorPolicy ? "editor" : "stored",
            profile.Pairing?.Rules?.Count ?? 0,
            composition.Envelopes.Count,
            response.Summary.Paired,
            response.Summary.NotFound,
            response.Summary.Ambiguous);
        // For each rule, files counts the results whose RuleId matches ordinally, and the outcome
        // is "hit" if there is at least one.
        foreach (var rule in profile.Pairing?.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>())
        {
            log.Info(
                "Dry run rule. id={RuleId} priority={Priority} selector={Kind} files={Files} outcome={Outcome}",
                rule.RuleId ?? "-",
                rule.Priority ?? 0,
                rule.Selector?.Kind ?? "-",
                response.Results.Count(result => string.Equals(result.RuleId, rule.RuleId, StringComparison.Ordinal)),
                response.Results.Any(result => string.Equals(result.RuleId, rule.RuleId, StringComparison.Ordinal))
                    ? "hit"
                    : "no-hit");
        }
        // Results with no diagnostic or no reason are counted under "none".
        var reasons = response.Results
            .GroupBy(result => result.Diagnostic?["reason"]?.ToString() ?? "none", StringComparer.Ordinal)
            .Select(group => group.Key + "=" + group.Count().ToString());
        log.Info("Dry run reasons. {Reasons}", string.Join(", ", reasons));
    }

    /// <summary>One row per rule: id, priority, selector, target, and how many sampled files it decided.</summary>
    private void PopulateRules(PairingProfileOption profile, IReadOnlyList<SampledEnvelope> envelopes, IReadOnlyDictionary<string, int>? hitsByRuleId = null)
    {
        Rules.Clear();
        var pairing = profile.Pairing?.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>();
        var total = envelopes.Count;
        // Rules without a priority sort last, and ties are broken by ordinal rule id.
        foreach (var rule in pairing.OrderBy(rule => rule.Priority ?? int.MaxValue).ThenBy(rule => rule.RuleId ?? string.Empty, StringComparer.Ordinal))
        {
            // The count comes only from the hit map; a blank id or a missing map gives 0.
            var decided = rule.RuleId is { Length: > 0 } ruleId && hitsByRuleId is not null && hitsByRuleId.TryGetValue(ruleId, out var hits)
                ? hits
                : 0;
            var resolved = envelopes.Count(envelope => EnvelopeHasSelectorEvidence(envelope.Envelope, rule.Selector));
            // A decided count takes precedence. Otherwise the note says whether any envelope
            // resolved the selector, so a rule whose values were found but never decided is marked
            // separately.
            var note = decided > 0
                ? $"Decided {decided} of {total} sampled file(s)."
                : resolved > 0
                    ? $"Selector values resolved in {resolved} of {total} file(s) but the rule decided none."
                    : "No sampled file resolved this rule's selector.";
            Rules.Add(new PairingRuleRow(
                string.IsNullOrWhiteSpace(rule.RuleId) ? "(no rule id)" : rule.RuleId,
                rule.Priority?.ToString(CultureInfo.InvariantCulture) ?? "-",
                DescribeSelector(rule.Selector),
                DescribeTarget(rule.Target),
                note,
                decided.ToString(CultureInfo.InvariantCulture) + "/" + total.ToString(CultureInfo.InvariantCulture)));
        }
        // HasRules reflects whether any profile rule was listed.
        HasRules = Rules.Count > 0;
    }
}
