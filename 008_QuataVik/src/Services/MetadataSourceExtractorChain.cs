/*
 * Combines several metadata extractors into one by running them in ascending Order and merging
 * what they return. Each source's result is bounded, its keys are prefixed with its source name
 * and its warnings are tagged with that name, so equal keys from different sources stay apart. A
 * source that throws adds a redacted warning and the remaining sources still run. After merging,
 * an unprefixed PersonalId or IdExternal entry is added when exactly one distinct non-blank value
 * for it exists across the prefixed keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

internal sealed class MetadataSourceExtractorChain(IEnumerable<IMetadataSourceExtractor> extractors) : IMetadataSourceExtractor
{
    /// <summary>
    /// Sorted once at construction; both extraction and IdentityFields walk extractors in this
    /// order.
    /// </summary>
    private readonly IMetadataSourceExtractor[] _extractors = extractors.OrderBy(e => e.Order).ToArray();

    public int Order => int.MaxValue;
    public string SourceName => "combined";

    /// <summary>
    /// Union of all extractors' identity fields, deduplicated by CandidateKey: if two sources
    /// declare the same key, only the field from the one with the lower Order is kept.
    /// </summary>
    public IReadOnlyList<PairingIdentityField> IdentityFields
    {
        get
        {
            var list = new List<PairingIdentityField>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var ex in _extractors)
                foreach (var f in ex.IdentityFields)
                    if (seen.Add(f.CandidateKey))
                        list.Add(f);
            return list;
        }
    }

    /// <summary>
    /// Same as the overload below with no sidecar selectors.
    /// </summary>
    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
        => TryExtractAsync(fileName, Array.Empty<ExternalDataPairingV2SelectorSettings>(), token);

    public async Task<MetadataExtractionResult?> TryExtractAsync(
        string fileName,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
        CancellationToken token)
    {
        var identifiers = new Dictionary<string, string>(StringComparer.Ordinal);
        var metadata = new Dictionary<string, object?>(StringComparer.Ordinal);
        var warnings = new List<string>();
        var omittedPrefixedKey = false;

        foreach (var extractor in _extractors)
        {
            try
            {
                var result = await extractor.TryExtractAsync(fileName, sidecarSelectors, token).ConfigureAwait(false);
                if (result is null)
                    continue;

                // Every non-null result goes through MetadataSourceBounds.Apply before any of its
                // keys are merged.
                var bounded = MetadataSourceBounds.Apply(result);
                foreach (var (key, value) in bounded.IdentifierCandidates)
                {
                    // A key that cannot be prefixed is dropped and only a flag is set, so the
                    // output gets one warning however many keys were lost.
                    if (MetadataSourceBounds.TryCreatePrefixedKey(bounded.SourceName, key, out var prefixedKey))
                        identifiers[prefixedKey] = value;
                    else
                        omittedPrefixedKey = true;
                }

                foreach (var (key, value) in bounded.Metadata)
                {
                    if (MetadataSourceBounds.TryCreatePrefixedKey(bounded.SourceName, key, out var prefixedKey))
                        metadata[prefixedKey] = value;
                    else
                        omittedPrefixedKey = true;
                }

                foreach (var warning in bounded.Warnings)
                    warnings.Add($"[{bounded.SourceName}] {warning}");
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Only cancellation of the caller's own token escapes; any other
                // OperationCanceledException falls to the next catch and counts as a failure of
                // that source.
                throw;
            }
            catch (Exception)
            {
                // Do not propagate source extractor failures broadly; they may include file paths.
                warnings.Add($"[{extractor.SourceName}] extraction failed; details redacted.");
            }
        }

        if (omittedPrefixedKey)
            warnings.Add("Source-prefixed metadata keys omitted by UTF-8 key limit.");

        // Runs after every source has merged so that alias matching can see prefixed keys from all
        // sources.
        AddCanonicalIdentityAliases(identifiers);

        // Null only when nothing at all was produced; a result carrying only warnings is still
        // returned so that failures stay visible.
        if (identifiers.Count == 0 && metadata.Count == 0 && warnings.Count == 0)
            return null;

        return new MetadataExtractionResult(
            SourceName,
            identifiers,
            metadata,
            warnings);
    }

    private static readonly string[] CanonicalIdentityFields = ["PersonalId", "IdExternal"];

    /// <summary>
    /// An existing unprefixed key is kept as is. Example: "a.PersonalId"="7" and "b.PersonalId"="7"
    /// give PersonalId="7"; if b held "8" there are two distinct values and no alias is added.
    /// </summary>
    private static void AddCanonicalIdentityAliases(Dictionary<string, string> identifiers)
    {
        foreach (var field in CanonicalIdentityFields)
        {
            if (identifiers.ContainsKey(field))
                continue;

            var suffix = "." + field;
            var matches = identifiers
                .Where(entry => entry.Key.EndsWith(suffix, StringComparison.Ordinal))
                .Select(entry => entry.Value)
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Distinct(StringComparer.Ordinal)
                .ToList();

            if (matches.Count == 1)
                identifiers[field] = matches[0];
        }
    }
}
