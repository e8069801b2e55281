using Avalonia.Media;
using NLog;
using ReactiveUI;
using QuataVik.DTO.Propojka;
using QuataVik.Services.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.ViewModels
{
    public sealed partial class PairingRulesViewModel : ViewModelBase
    {
        /// <summary>
        /// Dry-runs the selected file on the server under the selected profile's pairing rules.
        /// The sampled folder is prepared first; only the envelope whose relative path matches the
        /// selected file is sent. Its result replaces that file's row in the tree, the rule list
        /// and the result summary are refreshed, and the run is recorded as confirmed.
        /// </summary>
        public async Task RunSelectedFileAsync()
        {
            PairingFileRow? selected = this.SelectedFile;
            if (selected is null) return;

            // Snapshot the current rows so a failed dry run can revert to them.
            List<PairingFileRow> previousRows = this.Files.ToList();

            // Only one dry run at a time: a second call while one is active returns before
            // touching the cancellation source or any state, and the flag is cleared again in the
            // finally block.
            if (Interlocked.CompareExchange(ref _runActive, 1, 0) != 0) return;

            var cancellation = new CancellationTokenSource();
            // Published so a cancel command can reach this run. The finally block only clears it
            // while it still points at this run's source, so a newer run's source is never
            // dropped.
            _runCancellation = cancellation;
            CancellationToken token = cancellation.Token;
            try
            {
                (PairingProfileOption Profile, SampleComposition Composition, bool Complete)? prepared = await PrepareRunAsync(token, true, null);
                // A null preparation means the run is not going ahead, and the rows are left as
                // they stand.
                if (prepared is null) return;
                // Preparing the run can rewrite the list, so the snapshot taken before it is put
                // back first. The single-file result then replaces just one row of the earlier
                // results.
                this.RestoreFileRows(previousRows);

                PairingProfileOption profile = prepared.Value.Profile;
                // Ordinal match on the relative path: a file that differs only in case or slash
                // style is a different file here and is not found.
                SampledEnvelope? only = prepared.Value.Composition.Envelopes.FirstOrDefault(envelope => string.Equals(envelope.RelativePath, selected.RelativePath, StringComparison.Ordinal));
                if (only is null)
                {
                    this.ErrorText = "That file is not part of the sampled folder, so it cannot be dry run.";
                    return;
                }

                this.IsBusy = true;
                this.StatusText = "Running the server dry run for " + selected.DisplayName + "...";
                var request = new PairingDryRunRequestDto
                {
                    IdDevice = profile.ProfileId,
                    Pairing = profile.Pairing is not null && QuataVik.Services.PairingPolicyCatalog.IsSupportedPolicyVersion(profile.Pairing.Version) ? profile.Pairing : null,
                    // The one sampled file and nothing else.
                    Files = new List<DryRunPairingFileDto> { only.Request }
                };
                // ConfigureAwait(true) resumes on the captured context, because everything after
                // this touches bound collections and properties.
                PairingDryRunResponseDto response = await this._apiCoreHelper.DryRunPairingAsync(request, token).ConfigureAwait(true);
                if (response is null)
                {
                    // With no response, the rows from before the run come back and nothing is
                    // recorded as confirmed.
                    this.RestoreFileRows(previousRows);
                    this.ErrorText = "The server returned no dry-run response.";
                    this.StatusText = "Dry run failed.";
                    return;
                }

                // The composition is cut down to the one envelope with no unusable samples. The
                // relative path tells RenderFiles to replace that file's row rather than clear the
                // list.
                this.RenderFiles(profile, response, new SampleComposition(new[] { only }, Array.Empty<UnusableSample>()), onlyRelativePath: only.RelativePath);
                // RenderFiles returns early in single-file mode without rebuilding, so the tree is
                // rebuilt here.
                this.RebuildFileTree();
                // The new row carries the same relative path, so land the tree selection on it.
                PairingFileTreeNode? presented = this.FileTree.FirstOrDefault(node => node.Row is not null && string.Equals(node.Row.RelativePath, only.RelativePath, StringComparison.Ordinal));
                if (presented is not null) this.SelectedFileNode = presented;
                // The rule list and its hit counts reflect only this one file's result, not the
                // earlier full run.
                this.PopulateRules(profile, new[] { only }, BuildRuleHits(response));
                this.ResultSummary = BuildResultSummary(response.Summary);
                // Remember what was re-run, so the note over the tree can explain it.
                this._lastSingleFileRunPath = only.RelativePath;
                this.RaisePropertyChanged(nameof(SingleFileRunNote));
                this.RaisePropertyChanged(nameof(HasSingleFileRunNote));
                this.StatusText = "Dry run complete for " + selected.DisplayName + ".";
                // Record that a dry run completed.
                MarkDryRunConfirmed();
            }
            catch (OperationCanceledException)
            {
                // Cancellation leaves the rows as they were at that point; they are not restored
                // from the snapshot.
                this.IsCancelled = true;
                this.StatusText = "Cancelled.";
            }
            catch (Exception ex)
            {
                this.ErrorText = ex.Message;
                this.StatusText = "Dry run failed.";
            }
            finally
            {
                this.IsBusy = false;
                Interlocked.Exchange(ref _runActive, 0);
                if (ReferenceEquals(_runCancellation, cancellation))
                {
                    _runCancellation = null;
                }
            }
        }

        /// <summary>
        /// Records in the local configuration that a dry run has completed.
        /// </summary>
        private void MarkDryRunConfirmed()
        {
            // With no configuration object nothing is recorded, and no error is raised.
            this._appConfig?.Set(PairingDryRunConfirmedKey, true);
        }

        private void RestoreFileRows(IReadOnlyList<PairingFileRow> rows)
        {
            // Clear and re-add keep the same collection instance, so bindings to Files stay
            // attached.
            this.Files.Clear();
            foreach (PairingFileRow row in rows)
            {
                this.Files.Add(row);
            }
        }

        /// <summary>
        /// Adds a dry run row, or replaces the row for the same relative path when re-running
        /// one file, so repeated runs do not stack.
        /// </summary>
        private void AddOrReplaceFileRow(PairingFileRow row, string? onlyRelativePath)
        {
            // A null path means a whole run. In that mode the list was already cleared and every
            // row is appended.
            if (onlyRelativePath is not null)
            {
                for (int index = 0; index < this.Files.Count; index++)
                {
                    if (string.Equals(this.Files[index].RelativePath, onlyRelativePath, StringComparison.Ordinal))
                    {
                        // The first row with an ordinal path match is replaced in place, keeping
                        // its position. If no row matches, the new row is appended.
                        this.Files[index] = row;
                        return;
                    }
                }
            }

            this.Files.Add(row);
        }

        /// <summary>
        /// Fills the result list: each server result row is paired with the sampled envelope of
        /// the same display name and gets its Identifier, Rules and Metadata details. For a whole
        /// run, sampled files without a result row and files that were not sent get rows of their
        /// own, and the file tree is rebuilt.
        /// </summary>
        private void RenderFiles(PairingProfileOption profile, PairingDryRunResponseDto response, SampleComposition composition, bool preflight = false, string? onlyRelativePath = null)
        {
            // Only a whole run starts from an empty list. A single-file run keeps every other row.
            if (onlyRelativePath is null)
            {
                this.Files.Clear();
            }

            IReadOnlyList<ExternalDataPairingRuleSettings> profileRules = profile.Pairing?.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>();

            // Each sent envelope is correlated with its result by display name.
            Dictionary<string, SampledEnvelope> sampleByDisplayName = composition.Envelopes.ToDictionary(envelope => envelope.DisplayName, StringComparer.Ordinal);
            HashSet<string> consumedSamples = new HashSet<string>(StringComparer.Ordinal);

            // A null response or result list renders no result rows. In a whole run, every sample
            // then falls through to a no-result row below.
            foreach (DryRunPairingResultDto result in response?.Results ?? new List<DryRunPairingResultDto>())
            {
                // A result with no display name is looked up under the empty string and,
                // unmatched, is shown as an unnamed sample.
                string displayName = result.DisplayName ?? string.Empty;
                sampleByDisplayName.TryGetValue(displayName, out SampledEnvelope? sample);
                // Consumed names are what keep a sample from getting a second, no-result row
                // further down.
                if (sample is not null) consumedSamples.Add(displayName);
                // The first profile rule whose ID equals the result's deciding rule, or null when
                // the profile has no such rule.
                ExternalDataPairingRuleSettings? rule = profileRules.FirstOrDefault(item => string.Equals(item.RuleId, result.RuleId, StringComparison.Ordinal));
                // The sent envelope's root object, shared by the identifier, rule and metadata details.
                JObject? envelope = sample?.Envelope;

                List<PairingTextSegment> identifierSegments = BuildIdentifierSegments(result, rule, envelope);
                List<PairingRuleUseRow> ruleUseRows = BuildRuleUseRows(result, profileRules, envelope, false);
                var (metadata, metadataNote) = BuildMetadata(envelope, sample);

                var row = new PairingFileRow(
                    DisplayName: sample?.FileName ?? (string.IsNullOrWhiteSpace(displayName) ? "(unnamed sample)" : displayName),
                    RelativePath: sample?.RelativePath ?? (string.IsNullOrWhiteSpace(displayName) ? "(unnamed sample)" : displayName),
                    SizeBytes: sample?.SizeBytes,
                    Status: NormalizeOutcome(result.Outcome),
                    StatusBrush: StatusBrush(NormalizeOutcome(result.Outcome)),
                    DecidingRule: DescribeDecidingRule(result),
                    WhenGate: BuildWhenGateText(rule, envelope),
                    MatchedClient: result.IdClient?.ToString() ?? string.Empty,
                    // What the file yields, from the metadata its envelope carried.
                    ExtractedText: BuildExtractedText(metadata, metadataNote),
                    // The server's own report for this file, shown verbatim in the Details panel.
                    Diagnostic: result.Diagnostic is null ? "(the server returned no diagnostic for this outcome)" : result.Diagnostic.ToString(Formatting.Indented))
                {
                    IdentifierText = PairingTextSegment.Concat(identifierSegments),
                    IdentifierSegments = identifierSegments,
                    PairingUseText = BuildPairingUseText(ruleUseRows),
                    RuleUseRows = ruleUseRows,
                    RulesNote = ruleUseRows.Count > 0 ? Array.Empty<PairingTextSegment>() : ExplainSegments("(this profile declares no rule, so nothing selects metadata for this file)", PairingValueKind.Missing),
                    MetadataRows = metadata,
                    MetadataNote = metadataNote
                };
                this.AddOrReplaceFileRow(row, onlyRelativePath);
            }

            // Neither no-result nor not-sent rows are added here, and the tree is left for the
            // caller to rebuild.
            if (onlyRelativePath is not null)
            {
                // Only the re-run file is presented; every other file keeps its previous result.
                return;
            }

            // A sample the request carried but the response returned no result row for gets a
            // row of its own, so it is not silently missing from the list.
            HashSet<string> alreadyShown = new HashSet<string>(this.Files.Select(row => row.DisplayName), StringComparer.Ordinal);
            foreach (SampledEnvelope sample in preflight
                ? composition.Envelopes.Where(item => !alreadyShown.Contains(item.DisplayName))
                : composition.Envelopes.Where(sample => !consumedSamples.Contains(sample.DisplayName)))
            {
                // Preflight turns every sample without a row into a preflight row. Otherwise each
                // unanswered sample gets a no-result row.
                this.Files.Add(preflight ? BuildPreflightRow(profile, sample) : new PairingFileRow(
                    DisplayName: sample.FileName,
                    RelativePath: sample.RelativePath,
                    SizeBytes: sample.SizeBytes,
                    Status: NoResultStatus,
                    StatusBrush: StatusBrush(NoResultStatus),
                    DecidingRule: "-",
                    WhenGate: "-",
                    MatchedClient: string.Empty,
                    ExtractedText: "-",
                    Diagnostic: "The server returned no result row for this file.")
                {
                    IdentifierText = "(the server returned no result for this file)",
                    IdentifierSegments = ExplainSegments("(the server returned no result for this file)", PairingValueKind.NotCompared),
                    PairingUseText = "No pairing rule was evaluated for this file: the server returned no result row for it, so nothing was compared.",
                    MetadataNote = ExplainSegments("The server returned no result row for this file, so the sent envelope was not reported on.", PairingValueKind.NotCompared)
                });
            }

            // A sampled local file that was not sent: no rule ran on it and nothing was compared.
            foreach (UnusableSample unusable in composition.Unusable)
            {
                this.Files.Add(new PairingFileRow(
                    DisplayName: unusable.FileName,
                    RelativePath: unusable.RelativePath,
                    SizeBytes: unusable.SizeBytes,
                    Status: NotSentStatus,
                    StatusBrush: StatusBrush(NotSentStatus),
                    DecidingRule: "-",
                    WhenGate: "-",
                    MatchedClient: string.Empty,
                    ExtractedText: "-",
                    Diagnostic: unusable.Reason)
                {
                    IdentifierText = "(this file was not sent)",
                    IdentifierSegments = ExplainSegments("(this file was not sent)", PairingValueKind.NotCompared),
                    PairingUseText = "No pairing rule was evaluated for this file: " + unusable.Reason,
                    MetadataNote = ExplainSegments("This file was not sent, so no metadata reached the server. " + unusable.Reason, PairingValueKind.NotCompared)
                });
            }

            this.RebuildFileTree();
            // First run, or after a run that replaced the whole tree's row objects, the
            // selection has to land on something that is still in the tree.
            if (this.SelectedFileNode is null || !ContainsNode(this._treeRoots, this.SelectedFileNode))
            {
                this.SelectedFileNode = FirstFileNode(this._treeRoots);
            }
        }

        private static bool ContainsNode(IReadOnlyList<PairingFileTreeNode> nodes, PairingFileTreeNode target)
        {
            foreach (PairingFileTreeNode node in nodes)
            {
                if (ReferenceEquals(node, target) || ContainsNode(node.Children, target))
                {
                    return true;
                }
            }

            return false;
        }

        private static PairingFileTreeNode? FirstFileNode(IReadOnlyList<PairingFileTreeNode> nodes)
        {
            foreach (PairingFileTreeNode node in nodes)
            {
                if (!node.IsFolder)
                {
                    return node;
                }

                PairingFileTreeNode? found = FirstFileNode(node.Children);
                if (found is not null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the file tree from <see cref="Files"/>: folders before files, each
        /// alphabetical. Summaries give the file, folder and level counts with the total size,
        /// the spread of outcomes and the file types.
        /// </summary>
        private void RebuildFileTree()
        {
            // The root draft only gathers the top level and never becomes a node itself.
            var root = new TreeDraft(string.Empty, string.Empty);
            foreach (PairingFileRow row in this.Files)
            {
                IReadOnlyList<string> parts = SplitRelativePath(row.RelativePath);
                TreeDraft folder = root;
                // Every part except the last is a folder; the last is the file name. A path
                // "a/b/x.dcm" files x.dcm under folder b inside a. A blank path gives no parts and
                // lands at the root.
                for (int i = 0; i < parts.Count - 1; i++)
                {
                    folder = folder.ChildFolder(parts[i]);
                }

                folder.Files.Add(row);
            }

            this._treeRoots = this.MaterializeTree(root, 0);

            // A folder's total is taken to cover its subtree, so only the roots are summed.
            long totalBytes = this._treeRoots.Sum(node => node.TotalBytes);
            int folderCount = CountFolders(this._treeRoots);
            // Depth starts at 0, so one level of root nodes with one folder level below counts as
            // 2.
            int levels = this._treeRoots.Count == 0 ? 0 : MaxDepth(this._treeRoots) + 1;
            this.FileTreeSummary = this.Files.Count == 0
                ? string.Empty
                : this.Files.Count.ToString(CultureInfo.InvariantCulture) + " file(s) · "
                    + folderCount.ToString(CultureInfo.InvariantCulture) + " folder(s) · "
                    + levels.ToString(CultureInfo.InvariantCulture) + " level(s) · "
                    + PairingFileTreeNode.FormatSize(totalBytes);

            // The per-outcome spread on the top of the result pane: PAIRED first, the rest
            // alphabetical so the line does not reorder between identical runs.
            IEnumerable<string> outcomes = this.Files
                .GroupBy(row => row.Status, StringComparer.Ordinal)
                .OrderByDescending(outcomeGroup => outcomeGroup.Key == "PAIRED")
                .ThenBy(outcomeGroup => outcomeGroup.Key, StringComparer.Ordinal)
                .Select(outcomeGroup => outcomeGroup.Key + " " + outcomeGroup.Count().ToString(CultureInfo.InvariantCulture) + " (" + Percent(outcomeGroup.Count(), this.Files.Count) + ")");
            this.FileOutcomeSummary = this.Files.Count == 0 ? string.Empty : string.Join(" · ", outcomes);

            // What the list holds: one extension per count, biggest first (ties alphabetical).
            List<string> extensions = this.Files
                .GroupBy(ExtensionOf, StringComparer.Ordinal)
                .OrderByDescending(extensionGroup => extensionGroup.Count())
                .ThenBy(extensionGroup => extensionGroup.Key, StringComparer.Ordinal)
                .Select(extensionGroup => extensionGroup.Key + " " + extensionGroup.Count().ToString(CultureInfo.InvariantCulture))
                .ToList();
            this.FileTypesSummary = this.Files.Count == 0 ? string.Empty : string.Join(", ", extensions);
            // The type list is only appended to the tree summary when there is more than one
            // extension.
            if (extensions.Count > 1)
            {
                this.FileTreeSummary = this.FileTreeSummary + " · " + this.FileTypesSummary;
            }

            this.RaisePropertyChanged(nameof(this.HasFiles));

            // The path filter is a view over the tree that was just rebuilt.
            this.FlattenFileTree();
        }

        private static int MaxDepth(IEnumerable<PairingFileTreeNode> nodes)
        {
            // Max throws on an empty sequence, so this is only called with a non-empty root list.
            return nodes.Max(node => node.Children.Count == 0 ? node.Depth : Math.Max(node.Depth, MaxDepth(node.Children)));
        }

        private static string Percent(int count, int total)
        {
            return total == 0
                ? "0%"
                : (100.0 * count / total).ToString("0.#", CultureInfo.InvariantCulture) + "%";
        }

        private static string ExtensionOf(PairingFileRow row)
        {
            string extension = Path.GetExtension(row.DisplayName);
            // Lower-cased so ".DCM" and ".dcm" count as one type. A name with no extension is
            // counted as "(none)".
            return string.IsNullOrWhiteSpace(extension) ? "(none)" : extension.ToLowerInvariant();
        }

        /// <summary>
        /// Materializes one folder level: folders first, then files - each group alphabetical.
        /// </summary>
        private IReadOnlyList<PairingFileTreeNode> MaterializeTree(TreeDraft draft, int depth)
        {
            var nodes = new List<PairingFileTreeNode>(draft.Folders.Count + draft.Files.Count);
            // Folders and files sort case-insensitively here, while the outcome and extension
            // summaries sort ordinally.
            foreach (TreeDraft folderDraft in draft.Folders.Values.OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase))
            {
                // Children are built first, so a folder's node receives its complete subtree. Only
                // folders are tracked, as only they expand.
                nodes.Add(TrackTreeNode(new PairingFileTreeNode(folderDraft.Name, folderDraft.Path, depth, null, MaterializeTree(folderDraft, depth + 1))));
            }

            foreach (PairingFileRow row in draft.Files.OrderBy(item => item.DisplayName, StringComparer.OrdinalIgnoreCase))
            {
                nodes.Add(new PairingFileTreeNode(row.DisplayName, row.RelativePath, depth, row, Array.Empty<PairingFileTreeNode>()));
            }

            return nodes;
        }

        /// <summary>
        /// Re-flattens the visible tree when a folder is expanded or collapsed. Expansion
        /// changes made while the path filter is being applied are ignored.
        /// </summary>
        private PairingFileTreeNode TrackTreeNode(PairingFileTreeNode node)
        {
            // The handler stays attached for the node's lifetime. Rebuilding creates new nodes,
            // and the old ones keep their handlers.
            node.PropertyChanged += (_, args) =>
            {
                // While the filter runs it sets IsExpanded itself. Without this guard each change
                // would flatten again from inside the filter.
                if (args.PropertyName == nameof(PairingFileTreeNode.IsExpanded) && !this._applyingPathFilter)
                {
                    this.FlattenFileTree();
                }
            };
            return node;
        }

        /// <summary>
        /// Applies the path filter to <see cref="_treeRoots"/> and refills <see cref="FileTree"/>
        /// with the visible nodes in display order.
        /// </summary>
        private void FlattenFileTree()
        {
            this._applyingPathFilter = true;
            try
            {
                this.ApplyPathFilter(this._treeRoots);
            }
            finally
            {
                // The flag is reset even when filtering throws, or later expand and collapse
                // clicks would never refresh the list.
                this._applyingPathFilter = false;
            }

            // Cleared and refilled so the bound FileTree instance stays the same.
            this.FileTree.Clear();
            foreach (PairingFileTreeNode node in EnumerateVisible(this._treeRoots))
            {
                this.FileTree.Add(node);
            }

            this.RaisePropertyChanged(nameof(this.FilteredOutAllFiles));
        }

        /// <summary>
        /// Recomputes every node's visibility for the filter text and returns whether this
        /// level has anything to show. A folder stays while any of its descendants match, so
        /// typing a path keeps the branch reaching it instead of hiding the route to it. Every
        /// node is visited, and its verdict stored unconditionally.
        /// </summary>
        private bool ApplyPathFilter(IEnumerable<PairingFileTreeNode> nodes)
        {
            string filter = this._fileFilterText.Trim();
            bool anyVisible = false;
            foreach (PairingFileTreeNode node in nodes)
            {
                if (node.IsFolder)
                {
                    // Descendants are evaluated before the folder, so a folder is visible exactly
                    // when something under it is visible.
                    bool folderVisible = this.ApplyPathFilter(node.Children);
                    // A filter expands every folder on the way to a match.
                    if (folderVisible && filter.Length > 0)
                    {
                        node.IsExpanded = true;
                    }

                    node.IsVisible = folderVisible;
                    anyVisible |= folderVisible;
                }
                else
                {
                    // Folder names are not matched themselves. A filter equal to a folder's name
                    // still shows that folder's files, through their relative paths.
                    node.IsVisible = filter.Length == 0
                        || node.RelativePath.Contains(filter, StringComparison.OrdinalIgnoreCase)
                        || node.Name.Contains(filter, StringComparison.OrdinalIgnoreCase);
                    anyVisible |= node.IsVisible;
                }
            }

            return anyVisible;
        }

        private static IEnumerable<PairingFileTreeNode> EnumerateVisible(IEnumerable<PairingFileTreeNode> nodes)
        {
            foreach (PairingFileTreeNode node in nodes)
            {
                // A hidden node hides its whole subtree, and a collapsed folder shows only itself.
                if (!node.IsVisible)
                {
                    continue;
                }

                yield return node;
                if (node.IsFolder && node.IsExpanded)
                {
                    foreach (PairingFileTreeNode child in EnumerateVisible(node.Children))
                    {
                        yield return child;
                    }
                }
            }
        }

        private static int CountFolders(IEnumerable<PairingFileTreeNode> nodes)
        {
            return nodes.Sum(node => node.IsFolder ? 1 + CountFolders(node.Children) : 0);
        }

        /// <summary>
        /// Splits a file row's relative path into its directories plus the file name, on
        /// forward and back slashes. A bare file name yields a single part, so it lives at
        /// the root level.
        /// </summary>
        /// <returns>Path parts in order; empty when the path is blank.</returns>
        private static IReadOnlyList<string> SplitRelativePath(string relativePath)
        {
            // Empty segments from doubled or leading slashes are dropped, so "/a//b.dcm" gives "a"
            // and "b.dcm".
            return string.IsNullOrWhiteSpace(relativePath)
                ? Array.Empty<string>()
                : relativePath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Tallies how often each rule ID decided a PAIRED or AMBIGUOUS result, to list the
        /// profile's rules with a hit count.
        /// </summary>
        /// <returns>Hit counts keyed by rule ID; an absent rule had no hits in this run.</returns>
        private static Dictionary<string, int> BuildRuleHits(PairingDryRunResponseDto response)
        {
            var hits = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (DryRunPairingResultDto result in response.Results)
            {
                // Only PAIRED and AMBIGUOUS outcomes count, compared ordinally and
                // case-sensitively. Results with a blank rule ID are skipped.
                if (string.IsNullOrWhiteSpace(result.RuleId) || (result.Outcome != "PAIRED" && result.Outcome != "AMBIGUOUS"))
                {
                    continue;
                }

                string ruleId = result.RuleId;
                // GetValueOrDefault starts an unseen rule at 0, so its first hit stores 1.
                hits[ruleId] = hits.GetValueOrDefault(ruleId) + 1;
            }

            return hits;
        }

        /// <summary>
        /// What a rule's predicate matched in the sent envelope: the matched rule report's value
        /// when there is one, otherwise the values other rules resolved, otherwise the places in
        /// the envelope where the rule's selector (or any candidate) found a value.
        /// </summary>
        /// <returns>Coloured segments describing the matched value(s), or their absence.</returns>
        private static List<PairingTextSegment> BuildPredicateValueSegments(DryRunPairingResultDto? result, ExternalDataPairingRuleSettings? rule, JObject? envelope)
        {
            List<DryRunPairingRuleReportDto> rules = result?.Rules ?? new List<DryRunPairingRuleReportDto>();

            // The first rule report that matched.
            DryRunPairingRuleReportDto? matched = rules.FirstOrDefault(entry => entry.Matched);
            // A matched report with a blank value does not count here; the code falls through to
            // the resolved values.
            if (!string.IsNullOrWhiteSpace(matched?.Value))
            {
                return DescribeRuleValue(matched.RuleId, matched.Value, PairingValueKind.Matched);
            }

            // Otherwise, every rule that resolved a value without matching.
            List<DryRunPairingRuleReportDto> pairingValues = rules
                .Where(entry => entry.State == "VALUE_RESOLVED" && !string.IsNullOrWhiteSpace(entry.Value))
                .ToList();
            if (pairingValues.Count > 0)
            {
                var pairing = new List<PairingTextSegment>();
                // At most three resolved values are listed; the rest are summarised as "(+n
                // more)". With five, two are summarised.
                foreach (DryRunPairingRuleReportDto entry in pairingValues.Take(3))
                {
                    if (pairing.Count > 0)
                    {
                        pairing.Add(new PairingTextSegment("; ", PairingValueKind.Plain));
                    }

                    pairing.AddRange(DescribeRuleValue(entry.RuleId, entry.Value, PairingValueKind.Possible));
                }

                if (pairingValues.Count > 3)
                {
                    pairing.Add(new PairingTextSegment(" (+" + (pairingValues.Count - 3).ToString(CultureInfo.InvariantCulture) + " more)", PairingValueKind.NotCompared));
                }

                return pairing;
            }

            // Selector evidence: every place one of the rule's own selectors found a result.
            IReadOnlyList<EnvelopeEvidence> evidence = rule?.Selector is not null ? FindEvidenceMatches(envelope, rule.Selector) : FindCandidateEvidence(envelope);
            if (evidence.Count == 0)
            {
                return new List<PairingTextSegment>() { new PairingTextSegment("(no configured rule resolved a value from this file)", PairingValueKind.Missing) };
            }

            var evidenceSegments = new List<PairingTextSegment>() { new PairingTextSegment("in the sent envelope: ", PairingValueKind.Plain) };
            foreach (EnvelopeEvidence match in evidence.Take(3))
            {
                // The leading label is the first segment, so separators start only after the first
                // piece of evidence. Evidence beyond three is dropped without a count.
                if (evidenceSegments.Count > 1)
                {
                    evidenceSegments.Add(new PairingTextSegment(", ", PairingValueKind.Plain));
                }

                evidenceSegments.AddRange(DescribeEvidenceSegments(match, PairingValueKind.Possible));
            }

            return evidenceSegments;
        }
    }
}
