using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Bounds kept on what a metadata extractor returns (counts, key and value lengths), and the
/// selectors of the active pairing policy, whose evidence must survive when the envelope is cut to
/// size.
/// </summary>
internal static class MetadataSourceBounds
{
    internal const int MaxKeyLength = 128;
    internal const int MaxPrefixedKeyLength = 192;
    internal const int MaxIdentifierCandidates = 64;
    internal const int MaxIdentifierLength = 256;
    internal const int MaxMetadataEntries = 512;
    internal const int MaxStringValueLength = 4096;
    internal const int MaxWarnings = 16;
    internal const string BoundsWarning = "Metadata was cut to the source bounds.";

    private static readonly AsyncLocal<ActiveSelectorRegistry?> CurrentRegistry = new();

    /// <summary>The result with over-long keys dropped, long values cut and counts capped; a warning tells when anything was cut.</summary>
    internal static MetadataExtractionResult Apply(MetadataExtractionResult result)
    {
        var cut = false;
        var identifiers = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (key, value) in result.IdentifierCandidates)
        {
            if (identifiers.Count >= MaxIdentifierCandidates || key.Length > MaxKeyLength || value is null || value.Length > MaxIdentifierLength)
            {
                cut = true;
                continue;
            }

            identifiers[key] = value;
        }

        var metadata = new Dictionary<string, object>(StringComparer.Ordinal);
        foreach (var (key, value) in result.Metadata)
        {
            if (metadata.Count >= MaxMetadataEntries || key.Length > MaxKeyLength)
            {
                cut = true;
                continue;
            }

            if (value is string text && text.Length > MaxStringValueLength)
            {
                metadata[key] = text[..MaxStringValueLength];
                cut = true;
                continue;
            }

            metadata[key] = value;
        }

        var warnings = result.Warnings.Take(MaxWarnings).ToList();
        cut |= result.Warnings.Count > MaxWarnings;
        if (cut && warnings.Count < MaxWarnings && !warnings.Contains(BoundsWarning))
        {
            warnings.Add(BoundsWarning);
        }

        return new MetadataExtractionResult(result.SourceName, identifiers, metadata, warnings);
    }

    /// <summary>"{source}.{key}"; false when the key is blank or the result too long.</summary>
    internal static bool TryCreatePrefixedKey(string sourceName, string key, out string prefixedKey)
    {
        prefixedKey = string.Empty;
        if (string.IsNullOrWhiteSpace(sourceName) || string.IsNullOrWhiteSpace(key))
        {
            return false;
        }

        var candidate = sourceName + "." + key;
        if (candidate.Length > MaxPrefixedKeyLength)
        {
            return false;
        }

        prefixedKey = candidate;
        return true;
    }

    /// <summary>Makes the registry the active one for this async flow until the scope is disposed.</summary>
    internal static IDisposable UseActiveSelectorRegistry(ActiveSelectorRegistry? registry)
    {
        var previous = CurrentRegistry.Value;
        CurrentRegistry.Value = registry;
        return new Scope(previous);
    }

    /// <summary>True when the active policy reads this raw TIFF tag (in this IFD and type when the selector names them).</summary>
    internal static bool IsActiveRawTiffTagIdentity(int tag, int ifdIndex, int dataType)
        => CurrentRegistry.Value?.IsActiveRawTiffTag(tag, ifdIndex, dataType) == true;

    private sealed class Scope(ActiveSelectorRegistry? previous) : IDisposable
    {
        public void Dispose() => CurrentRegistry.Value = previous;
    }

    /// <summary>The selectors a pairing policy reads, from its rules and their conditions.</summary>
    internal sealed class ActiveSelectorRegistry
    {
        private readonly IReadOnlyList<ExternalDataPairingV2SelectorSettings> _selectors;

        private ActiveSelectorRegistry(IReadOnlyList<ExternalDataPairingV2SelectorSettings> selectors)
        {
            _selectors = selectors;
        }

        /// <summary>Null when there is no policy or it reads nothing.</summary>
        internal static ActiveSelectorRegistry? Create(ExternalDataPairingSettings? pairing)
        {
            var selectors = new List<ExternalDataPairingV2SelectorSettings>();
            foreach (var rule in pairing?.Rules ?? [])
            {
                if (rule.Selector is not null)
                {
                    selectors.Add(rule.Selector);
                }

                foreach (var condition in rule.When ?? [])
                {
                    if (condition.Selector is not null)
                    {
                        selectors.Add(condition.Selector);
                    }
                }
            }

            return selectors.Count == 0 ? null : new ActiveSelectorRegistry(selectors);
        }

        /// <summary>The sidecar selectors of the policy, which the sidecar extractors are asked to read.</summary>
        internal IReadOnlyList<ExternalDataPairingV2SelectorSettings> SidecarSelectors
            => _selectors.Where(selector => string.Equals(selector.Kind, PairingPolicyCatalog.SidecarKind, StringComparison.Ordinal)).ToList();

        internal bool IsActiveRawTiffTag(int tag, int ifdIndex, int dataType)
            => _selectors.Any(selector =>
                string.Equals(selector.Kind, PairingPolicyCatalog.TiffTagKind, StringComparison.Ordinal)
                && selector.Tag == tag
                && (selector.IfdIndex is null || selector.IfdIndex == ifdIndex)
                && (selector.Type is null || selector.Type == dataType));

        /// <summary>An occurrence of the raw TIFF dump ({tag, ifdIndex, type, …}) an active tiffTag selector reads.</summary>
        internal bool IsActiveRawTiffOccurrence(object? occurrence)
        {
            if (occurrence is not IReadOnlyDictionary<string, object?> fields
                || !TryGetInt(fields, "tag", out var tag))
            {
                return false;
            }

            TryGetInt(fields, "ifdIndex", out var ifdIndex);
            TryGetInt(fields, "type", out var type);
            return IsActiveRawTiffTag(tag, ifdIndex, type);
        }

        /// <summary>A source field an active selector reads (by its keyword, field or the last JSON pointer step).</summary>
        internal bool IsActiveSourceField(string sourceName, string key, object? value)
            => _selectors.Any(selector => Names(selector).Any(name => string.Equals(name, key, StringComparison.OrdinalIgnoreCase)));

        /// <summary>An identifier candidate an active identifierCandidate selector names.</summary>
        internal bool IsActiveCandidate(string sourceName, string key, IReadOnlyDictionary<string, object?> sourceFields)
            => _selectors.Any(selector =>
                string.Equals(selector.Kind, PairingPolicyCatalog.IdentifierCandidateKind, StringComparison.Ordinal)
                && (string.Equals(selector.Field, key, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(selector.Field, sourceName + "." + key, StringComparison.OrdinalIgnoreCase)));

        private static IEnumerable<string> Names(ExternalDataPairingV2SelectorSettings selector)
        {
            if (!string.IsNullOrWhiteSpace(selector.Keyword))
            {
                yield return selector.Keyword;
            }

            if (!string.IsNullOrWhiteSpace(selector.Field))
            {
                yield return selector.Field;
            }

            if (!string.IsNullOrWhiteSpace(selector.JsonPointer))
            {
                yield return selector.JsonPointer.TrimEnd('/').Split('/').Last();
            }
        }

        private static bool TryGetInt(IReadOnlyDictionary<string, object?> fields, string name, out int value)
        {
            value = 0;
            if (!fields.TryGetValue(name, out var raw) || raw is null)
            {
                return false;
            }

            try
            {
                value = Convert.ToInt32(raw, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
