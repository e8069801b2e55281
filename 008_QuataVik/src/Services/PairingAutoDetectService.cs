using Newtonsoft.Json;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Looks at a data folder for the pairing editor: samples its files (leaving out the app's own
/// folders), tells which file types are there by extension and leading bytes, and proposes a file
/// selection for them, and the pairing rules the metadata of the sampled files supports
/// (<see cref="PairingRuleInferrer"/>, ranked by <see cref="PairingRuleScorer"/>), as a policy of
/// the version its rules need.
/// </summary>
internal sealed class PairingAutoDetectService(IMetadataSourceExtractor extractor) : IPairingAutoDetectService
{
    private const int SignatureBytes = 4;

    /// <summary>How many of a rule's values the proposal shows.</summary>
    private const int SampleValueCount = 5;

    public Task<PairingAutoDetectResult> DetectAsync(PairingAutoDetectRequest request, CancellationToken cancellationToken = default)
        => Task.Run(() => DetectCoreAsync(request, cancellationToken), cancellationToken);

    private async Task<PairingAutoDetectResult> DetectCoreAsync(PairingAutoDetectRequest request, CancellationToken token)
    {
        var warnings = new List<string>();
        if (string.IsNullOrWhiteSpace(request.FolderPath) || !Directory.Exists(request.FolderPath))
        {
            warnings.Add("The folder does not exist.");
            return Empty(warnings);
        }

        var scan = PairingScanLimits.Normalize(request.Scan);
        var files = EnumerateFiles(request.FolderPath, scan.MaxDepth, token)
            .Where(path => !PairingFileSampler.IsApplicationArtifact(path))
            .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
            .ToList();
        var sample = PairingFileSampler.Sample(files, PairingScanLimits.NormalizeSampleLimit(request.SampleLimit), request.FolderPath);

        var types = new Dictionary<(string Extension, string Signature), int>();
        foreach (var file in sample)
        {
            token.ThrowIfCancellationRequested();
            var extension = Path.GetExtension(file).ToLowerInvariant();
            var signature = request.ReadFileBytes ? ReadSignature(file) : string.Empty;
            types[(extension, signature)] = types.TryGetValue((extension, signature), out var count) ? count + 1 : 1;
        }

        var detected = types
            .OrderByDescending(pair => pair.Value)
            .Select(pair => new DetectedFileType(pair.Key.Extension, pair.Key.Signature, pair.Value))
            .ToList();
        var extensions = detected.Select(type => type.Extension).Where(ext => ext.Length > 0).Distinct().ToList();
        var selection = new ProposedFileSelection(
            extensions.Count == 0 ? "*" : string.Join(";", extensions.Select(ext => "*" + ext)),
            string.Empty,
            string.Empty);
        if (sample.Count == 0)
        {
            warnings.Add("The folder holds no files to sample.");
        }

        var ranking = PairingRuleScorer.Rank(await PairingRuleInferrer.InferAsync(extractor, sample, token).ConfigureAwait(false), scan.MaxRules);
        var targets = extractor.IdentityFields.ToDictionary(field => field.SignalKey, field => field.TargetKind, StringComparer.Ordinal);
        // The file-name probe has no base rule; it reads a personal id.
        var rules = ranking.Chosen.Select(entry => new ExternalDataPairingRuleSettings
        {
            RuleId = entry.Candidate.BaseRuleId.Length > 0 ? entry.Candidate.BaseRuleId : PairingRuleInferrer.FileNameProbeRuleId,
            Priority = entry.Priority,
            Selector = entry.Candidate.Selector.ToObject<ExternalDataPairingV2SelectorSettings>(),
            When = [],
            Target = new ExternalDataPairingV2TargetSettings
            {
                Kind = targets.TryGetValue(entry.Candidate.BaseRuleId, out var kind) ? kind : PairingIdentityField.PersonalIdTarget,
            },
        }).ToList();
        var proposed = ranking.Chosen.Select((entry, index) => new ProposedPairingRule(
            rules[index].RuleId!,
            entry.Priority,
            JsonConvert.SerializeObject(rules[index]),
            entry.Candidate.Reason,
            entry.Candidate.FilesWithValue,
            entry.Candidate.FilesScanned,
            entry.Confidence,
            entry.Candidate.Values.Take(SampleValueCount).ToList())).ToList();
        var unused = ranking.Rejected
            .Where(rejection => rejection.Candidate.FilesWithValue > 0)
            .Select(rejection => new UnusedSignal(rejection.Candidate.BaseRuleId.Length > 0 ? rejection.Candidate.BaseRuleId : PairingRuleInferrer.FileNameProbeRuleId, rejection.Reason, rejection.Candidate.FilesWithValue))
            .ToList();
        var policyJson = rules.Count == 0
            ? "{}"
            : PairingPolicyJson.Export(PairingFileSelectionSettings.Empty with { FileMask = selection.FileMask }, new ExternalDataPairingSettings
            {
                Version = PairingPolicyCatalog.ResolvePolicyVersion(rules),
                TargetAllowlist = rules.Select(rule => rule.Target!.Kind).Distinct(StringComparer.Ordinal)
                    .Select(kind => new ExternalDataPairingV2TargetSettings { Kind = kind }).ToList(),
                Normalization = new ExternalDataPairingV2NormalizationSettings { Mode = "trimOnlyExact" },
                Resolution = new ExternalDataPairingV2ResolutionSettings { Mode = "priorityTiers" },
                Rules = rules,
            });

        return new PairingAutoDetectResult(sample.Count, detected, selection, policyJson, proposed, unused, warnings);
    }

    private static PairingAutoDetectResult Empty(List<string> warnings)
        => new(0, [], new ProposedFileSelection("*", string.Empty, string.Empty), "{}", [], [], warnings);

    private static IEnumerable<string> EnumerateFiles(string root, int maxDepth, CancellationToken token)
    {
        var options = new EnumerationOptions
        {
            RecurseSubdirectories = maxDepth != 0,
            IgnoreInaccessible = true,
            MaxRecursionDepth = maxDepth < 0 ? int.MaxValue : maxDepth,
        };
        foreach (var file in Directory.EnumerateFiles(root, "*", options))
        {
            token.ThrowIfCancellationRequested();
            yield return file;
        }
    }

    private static string ReadSignature(string file)
    {
        try
        {
            using var stream = File.OpenRead(file);
            var buffer = new byte[SignatureBytes];
            var read = stream.Read(buffer, 0, buffer.Length);
            return Convert.ToHexString(buffer, 0, read);
        }
        catch (IOException)
        {
            return string.Empty;
        }
        catch (UnauthorizedAccessException)
        {
            return string.Empty;
        }
    }
}
