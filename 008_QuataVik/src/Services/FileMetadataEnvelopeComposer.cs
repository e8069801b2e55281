/*
 * Turns raw metadata JSON into a compact v1 envelope that fits a UTF-8 byte budget. Compose parses
 * the input, stamps the envelope version and, when an extraction document is given, its file
 * identity, then sorts every object ordinally. CollectOptionalFields walks the sorted tree and
 * records each field that IsRequiredProperty does not protect, with a pruning tier from
 * GetPruningTier. If the serialized text is too large, those fields are removed one at a time,
 * re-serializing after each removal and keeping a running count in a metadataOmission marker.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Produces the immutable v1 envelope only for files that match a configured invariant.
/// </summary>
internal static class FileMetadataEnvelopeComposer
{
    /// <summary>
    /// Error codes placed in the result's ErrorCode on failure; a successful result carries null
    /// instead.
    /// </summary>
    internal const string MetadataTooLargeCode = "FILE_METADATA_TOO_LARGE";
    internal const string InvalidMetadataCode = "FILE_METADATA_INVALID";
    /// <summary>
    /// Written to the root documentKind property by StampExtractionIdentity whenever an extraction
    /// document is supplied.
    /// </summary>
    internal const string ExtractionDocumentKind = "propojka.extraction.document";

    private const string SourceExtractorsKey = "sourceExtractors";
    private const string IdentifierCandidatesKey = "identifierCandidates";
    private const string MetadataKey = "metadata";
    private const string OmissionKey = "metadataOmission";
    private const string DocumentKindKey = "documentKind";
    private const string FileKey = "file";

    /// <summary>Hard wire-envelope maximum.</summary>
    private const int MaxMetadataBytes = 131_072;


    /// <summary>
    /// Returns FILE_METADATA_INVALID for unparseable JSON or a blank extraction relative path.
    /// Otherwise the result is either the smallest prefix of the pruning order that fits, or
    /// FILE_METADATA_TOO_LARGE with the last measured size and omission count.
    /// </summary>
    internal static FileMetadataEnvelopeCompositionResult Compose(
        string rawMetadataJson,
        ExternalDataPairingSettings? pairing,
        ExternalDataLegacyPairingSettings? legacyPairing,
        int maxBytes,
        ExtractionDocumentFile? extractionDocument = null)
    {
        // The caller's budget can only tighten the hard cap: a maxBytes of 200000 becomes 131072,
        // while 50000 stays 50000.
        var effectiveMaxBytes = Math.Min(maxBytes, MaxMetadataBytes);
        var root = ParseMetadataRoot(rawMetadataJson);
        if (root is null)
        {
            return new FileMetadataEnvelopeCompositionResult(false, null, 0, 0, InvalidMetadataCode);
        }

        if (extractionDocument is not null && string.IsNullOrWhiteSpace(extractionDocument.RelativePath))
        {
            return new FileMetadataEnvelopeCompositionResult(false, null, 0, 0, InvalidMetadataCode);
        }

        // An incoming marker is dropped so the reported count reflects only this pass; left in
        // place it would survive, because IsRequiredProperty always protects metadataomission.
        root.Remove(OmissionKey);
        root["metadataEnvelopeVersion"] = 1;
        if (extractionDocument is not null)
        {
            StampExtractionIdentity(root, extractionDocument);
        }
        // Sorting must come before collection: SortObjects replaces every property with deep
        // clones, so tokens gathered earlier would no longer belong to root and removing them
        // would not shrink the output.
        SortObjects(root);
        var selectorRegistry = MetadataSourceBounds.ActiveSelectorRegistry.Create(pairing);
        // Per-source metadata values are read once here so that identifier-candidate checks can
        // ask the selector registry about a source's whole field set.
        var sourceMetadata = ReadSourceMetadata(root);

        var optionalFields = new List<OptionalField>();
        CollectOptionalFields(root, string.Empty, pairing, legacyPairing, selectorRegistry, sourceMetadata, extractionDocument is not null, optionalFields);
        var omittedFieldCount = 0;

        var json = Serialize(root);
        var byteCount = Encoding.UTF8.GetByteCount(json);

        // A version-2 pairing whose tree carries the source-bounds warning fails even when small,
        // and no pruning is attempted; the omission count is reported as zero.
        if (pairing?.Version == 2 && ContainsActiveSelectorBoundsWarning(root))
        {
            return new FileMetadataEnvelopeCompositionResult(false, null, byteCount, 0, MetadataTooLargeCode);
        }

        if (byteCount <= effectiveMaxBytes)
        {
            return Success(root, json, byteCount, omittedFieldCount, extractionDocument);
        }

        // Remove lowest numeric tiers first. Within a tier, paths go in descending ordinal order.
        foreach (var optionalField in optionalFields.OrderBy(field => field.Tier).ThenByDescending(field => field.Path, StringComparer.Ordinal))
        {
            // Property values are removed through their JProperty so the key disappears with the
            // value; array items are removed directly. Tokens are held by reference, so later
            // removals are unaffected by index shifts in the same array.
            if (optionalField.Token.Parent is JProperty parentProperty)
            {
                parentProperty.Remove();
            }
            else
            {
                optionalField.Token.Remove();
            }

            omittedFieldCount++;
            // The marker is rebuilt with the new count on every iteration and adds bytes of its
            // own, so one removal can save less than the removed field's size.
            AddOmissionMarker(root, omittedFieldCount);
            json = Serialize(root);
            byteCount = Encoding.UTF8.GetByteCount(json);
            if (byteCount <= effectiveMaxBytes)
            {
                return Success(root, json, byteCount, omittedFieldCount, extractionDocument);
            }
        }

        // Every optional field has been removed and the envelope is still over budget.
        return new FileMetadataEnvelopeCompositionResult(false, null, byteCount, omittedFieldCount, MetadataTooLargeCode);
    }

    /// <summary>
    /// Blank input and valid non-object JSON both count as well-formed, because ParseMetadataRoot
    /// wraps them rather than failing.
    /// </summary>
    internal static bool IsMetadataJsonWellFormed(string rawMetadataJson) =>
        ParseMetadataRoot(rawMetadataJson) is not null;

    /// <summary>
    /// Blank input yields an empty object. Valid JSON whose root is not an object yields
    /// {"original": raw text}; for example "[1,2]" is kept as that string, not as an array. Any
    /// parse error from either reader yields null.
    /// </summary>
    private static JObject? ParseMetadataRoot(string rawMetadataJson)
    {
        if (string.IsNullOrWhiteSpace(rawMetadataJson))
        {
            return new JObject();
        }

        // Validate strictly first; non-object roots are kept as their raw text.
        try
        {
            using var validation = JsonDocument.Parse(rawMetadataJson);
            if (validation.RootElement.ValueKind != JsonValueKind.Object)
            {
                return new JObject { ["original"] = rawMetadataJson };
            }

            // Newtonsoft loads the already-validated text with date parsing off, so ISO-like
            // strings remain strings and serialize back unchanged.
            using var reader = new StringReader(rawMetadataJson);
            using JsonReader jsonReader = new JsonTextReader(reader)
            {
                DateParseHandling = DateParseHandling.None
            };
            return JObject.Load(jsonReader);
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
        catch (JsonReaderException)
        {
            return null;
        }
    }

    /// <summary>
    /// Walks the tree depth-first, adding prunable tokens to fields. Protected properties are
    /// skipped together with everything beneath them. Nested containers are recursed so that their
    /// leaves become individually prunable. Identifier-candidate containers are added whole, and
    /// raw TIFF occurrence arrays are filtered per occurrence.
    /// </summary>
    private static void CollectOptionalFields(
        JToken token,
        string propertyPath,
        ExternalDataPairingSettings? pairing,
        ExternalDataLegacyPairingSettings? legacyPairing,
        MetadataSourceBounds.ActiveSelectorRegistry? selectorRegistry,
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, object?>> sourceMetadata,
        bool protectExtractionIdentity,
        ICollection<OptionalField> fields)
    {
        if (token is JObject obj)
        {
            foreach (var property in obj.Properties().ToArray())
            {
                var childPath = JoinPath(propertyPath, property.Name);
                if (IsRequiredProperty(
                    childPath,
                    property.Name,
                    property.Value,
                    pairing,
                    legacyPairing,
                    selectorRegistry,
                    sourceMetadata,
                    protectExtractionIdentity))
                {
                    continue;
                }

                if (IsIdentifierCandidateEntry(childPath) && property.Value is JObject or JArray)
                {
                    // Presence can train current and future accounts; discard it before generic value pruning.
                    fields.Add(new OptionalField(property.Value, childPath, GetPruningTier(childPath)));
                    continue;
                }

                if (property.Value is JObject or JArray)
                {
                    // When no selector registry exists, an occurrence array falls through to the
                    // generic recursion below.
                    if (IsRawTiffOccurrenceArray(childPath))
                    {
                        if (property.Value is JArray occurrenceArray && selectorRegistry is not null)
                        {
                            foreach (var occurrence in occurrenceArray)
                            {
                                // Occurrences the registry reports as active stay in place; only
                                // the inactive ones become prunable, and the array itself is never
                                // recursed.
                                if (!selectorRegistry.IsActiveRawTiffOccurrence(ToPlainObject(occurrence)))
                                {
                                    fields.Add(new OptionalField(occurrence, childPath, GetPruningTier(childPath)));
                                }
                            }

                            continue;
                        }
                    }

                    CollectOptionalFields(property.Value, childPath, pairing, legacyPairing, selectorRegistry, sourceMetadata, protectExtractionIdentity, fields);
                    continue;
                }

                fields.Add(new OptionalField(property.Value, childPath, GetPruningTier(childPath)));
            }

            return;
        }

        if (token is JArray array)
        {
            for (var index = 0; index < array.Count; index++)
            {
                var item = array[index];
                if (item is JObject or JArray)
                {
                    CollectOptionalFields(item, $"{propertyPath}[{index}]", pairing, legacyPairing, selectorRegistry, sourceMetadata, protectExtractionIdentity, fields);
                }
                else
                {
                    // The tier comes from the array's own path rather than the indexed path, so a
                    // segment such as "items[0]" does not have to match tier keywords.
                    fields.Add(new OptionalField(item, $"{propertyPath}[{index}]", GetPruningTier(propertyPath)));
                }
            }
        }
    }

    /// <summary>
    /// Version-1 targets and the v2 active selector are required; v2 metadata and extracted tags are not.
    /// </summary>
    private static bool IsRequiredProperty(
        string path,
        string propertyName,
        JToken propertyValue,
        ExternalDataPairingSettings? pairing,
        ExternalDataLegacyPairingSettings? legacyPairing,
        MetadataSourceBounds.ActiveSelectorRegistry? selectorRegistry,
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, object?>> sourceMetadata,
        bool protectExtractionIdentity)
    {
        // Active selector evidence is checked first, so it is protected even under names that the
        // later rules would leave prunable.
        if (IsActiveSelectorProperty(path, propertyName, propertyValue, selectorRegistry, sourceMetadata))
        {
            return true;
        }

        if (protectExtractionIdentity)
        {
            // Only properties beneath file are protected; the file property itself is not matched,
            // so it is recursed like any object and its children are then protected here.
            if (string.Equals(path, DocumentKindKey, StringComparison.Ordinal) ||
                path.StartsWith($"{FileKey}.", StringComparison.Ordinal))
            {
                return true;
            }
        }

        var normalizedPropertyName = Normalize(propertyName);

        // For candidate entries, version 1 keeps only non-blank strings whose key matches a v1
        // rule. With no pairing, any non-null, non-blank value is kept. Any other version protects
        // nothing here beyond what IsActiveSelectorProperty already kept.
        if (IsIdentifierCandidateEntry(path))
        {
            if (pairing?.Version == 1)
            {
                // v1 keeps active target candidate evidence.
                return propertyValue.Type == JTokenType.String &&
                    !string.IsNullOrWhiteSpace(propertyValue.Value<string>()) &&
                    IsActivePairingCandidate(propertyName, pairing);
            }

            // v2 selectors are object identities, never flattened strings or target columns.
            return pairing is null &&
                propertyValue.Type != JTokenType.Null &&
                !string.IsNullOrWhiteSpace(propertyValue.ToString());
        }

        // Names are compared after Normalize, so "metadata_omission" or "Warnings" at any depth
        // also match.
        if (normalizedPropertyName is "metadataenvelopeversion" or "metadataomission" or "warnings")
        {
            return true;
        }

        // A sourceExtractors property nested anywhere below the root is kept whole; the root one
        // is walked so that its contents can be pruned.
        if (normalizedPropertyName == "sourceextractors" && !string.Equals(path, SourceExtractorsKey, StringComparison.Ordinal))
        {
            return true;
        }

        if (string.Equals(path, $"{SourceExtractorsKey}.{IdentifierCandidatesKey}", StringComparison.Ordinal) &&
            normalizedPropertyName == Normalize(IdentifierCandidatesKey))
        {
            // Empty candidate objects are contract presence, not pairing values.
            return false;
        }

        // In legacy fuzzy mode, name fields under sourceExtractors.metadata are protected as well;
        // for example "first_name" normalizes to "firstname".
        if (pairing is null && legacyPairing?.Fuzzy == true && path.StartsWith($"{SourceExtractorsKey}.{MetadataKey}.", StringComparison.Ordinal))
        {
            return IsFuzzyIdentityField(normalizedPropertyName);
        }

        // The fallback applies at every depth; for example "Patient-ID" normalizes to "patientid"
        // and is kept.
        return IsLegacyIdentityName(normalizedPropertyName);
    }

    private static bool IsIdentifierCandidateEntry(string path) =>
        path.StartsWith($"{SourceExtractorsKey}.{IdentifierCandidatesKey}.", StringComparison.Ordinal);

    /// <summary>
    /// Requires a registry and a property name of the form "source.key". Under metadata, the
    /// registry judges the field's plain value, except for tiff rawTagOccurrences, which
    /// CollectOptionalFields judges per occurrence. Under identifier candidates, the registry
    /// judges the source's collected metadata fields.
    /// </summary>
    private static bool IsActiveSelectorProperty(
        string path,
        string propertyName,
        JToken propertyValue,
        MetadataSourceBounds.ActiveSelectorRegistry? selectorRegistry,
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, object?>> sourceMetadata)
    {
        if (selectorRegistry is null || !TrySplitSourceKey(propertyName, out var sourceName, out var key))
        {
            return false;
        }

        if (path.StartsWith($"{SourceExtractorsKey}.{MetadataKey}.", StringComparison.Ordinal))
        {
            return (!string.Equals(sourceName, "tiff", StringComparison.Ordinal) ||
                    !key.Equals("rawTagOccurrences", StringComparison.OrdinalIgnoreCase)) &&
                selectorRegistry.IsActiveSourceField(sourceName, key, ToPlainObject(propertyValue));
        }

        return path.StartsWith($"{SourceExtractorsKey}.{IdentifierCandidatesKey}.", StringComparison.Ordinal) &&
            sourceMetadata.TryGetValue(sourceName, out var sourceFields) &&
            selectorRegistry.IsActiveCandidate(sourceName, key, sourceFields);
    }

    /// <summary>
    /// Groups the dotted property names directly under sourceExtractors.metadata by source,
    /// case-insensitively. For example "dicom.PatientID": "7" becomes sources["dicom"]["PatientID"]
    /// = "7". Names without a valid split are ignored, and a later key differing only in case
    /// overwrites an earlier one. A missing or non-object metadata node yields an empty map.
    /// </summary>
    private static Dictionary<string, IReadOnlyDictionary<string, object?>> ReadSourceMetadata(JObject root)
    {
        var sources = new Dictionary<string, Dictionary<string, object?>>(StringComparer.OrdinalIgnoreCase);
        if (root[SourceExtractorsKey]?[MetadataKey] is not JObject metadata)
        {
            return new Dictionary<string, IReadOnlyDictionary<string, object?>>(StringComparer.OrdinalIgnoreCase);
        }

        foreach (var property in metadata.Properties())
        {
            if (!TrySplitSourceKey(property.Name, out var sourceName, out var key))
            {
                continue;
            }

            if (!sources.TryGetValue(sourceName, out var fields))
            {
                fields = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                sources.Add(sourceName, fields);
            }
            fields[key] = ToPlainObject(property.Value);
        }

        return sources.ToDictionary(
            pair => pair.Key,
            pair => (IReadOnlyDictionary<string, object?>)pair.Value,
            StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Splits at the first dot and needs text on both sides: "tiff.rawTagOccurrences" gives
    /// ("tiff", "rawTagOccurrences"), "a.b.c" gives ("a", "b.c"), and ".x" or "x." fail with empty
    /// outputs.
    /// </summary>
    private static bool TrySplitSourceKey(string flattenedKey, out string sourceName, out string key)
    {
        var separator = flattenedKey.IndexOf('.');
        if (separator <= 0 || separator == flattenedKey.Length - 1)
        {
            sourceName = string.Empty;
            key = string.Empty;
            return false;
        }

        sourceName = flattenedKey[..separator];
        key = flattenedKey[(separator + 1)..];
        return true;
    }

    /// <summary>
    /// Converts tokens into dictionaries, lists and primitive values for the selector registry;
    /// token kinds other than object, array and value become null.
    /// </summary>
    private static object? ToPlainObject(JToken token) =>
        token switch
        {
            JObject obj => obj.Properties().ToDictionary(
                property => property.Name,
                property => ToPlainObject(property.Value),
                StringComparer.Ordinal),
            JArray array => array.Select(ToPlainObject).ToList(),
            JValue value => value.Value,
            _ => null
        };

    /// <summary>
    /// Matches both a nested tiff object path and the flattened "tiff.rawTagOccurrences" key under
    /// metadata, ignoring case.
    /// </summary>
    private static bool IsRawTiffOccurrenceArray(string path) =>
        path.EndsWith(".tiff.rawTagOccurrences", StringComparison.OrdinalIgnoreCase) ||
        path.Equals("sourceExtractors.metadata.tiff.rawTagOccurrences", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Searches every object at any depth for a warnings array containing the sentence, either on
    /// its own or as the tail of a longer string.
    /// </summary>
    private static bool ContainsActiveSelectorBoundsWarning(JToken token)
    {
        if (token is JObject obj)
        {
            if (obj["warnings"] is JArray warnings &&
                warnings.Values<string>().Any(warning =>
                    warning is not null &&
                    (string.Equals(warning, "Active selector evidence omitted by source bounds.", StringComparison.Ordinal) ||
                     warning.EndsWith("Active selector evidence omitted by source bounds.", StringComparison.Ordinal))))
            {
                return true;
            }

            return obj.Properties().Any(property => ContainsActiveSelectorBoundsWarning(property.Value));
        }

        return token is JArray array && array.Any(ContainsActiveSelectorBoundsWarning);
    }

    /// <summary>
    /// Rule section and key are compared case-sensitively against the raw, unnormalized candidate
    /// key.
    /// </summary>
    private static bool IsActivePairingCandidate(string candidateKey, ExternalDataPairingSettings? pairing) =>
        pairing is not null
        && pairing.Version == 1
        && pairing.Rules.Any(rule =>
            string.Equals(rule.SourceSection, IdentifierCandidatesKey, StringComparison.Ordinal)
            && string.Equals(rule.SourceKey, candidateKey, StringComparison.Ordinal));

    private static bool IsFuzzyIdentityField(string normalizedName) =>
        normalizedName switch
        {
            "firstname" or "birthdate" or "patientfirstname" or "patientbirthdate" or "lastname" or "patientlastname" or "patientname" => true,
            _ => false
        };

    private static bool IsLegacyIdentityName(string normalizedName) =>
        normalizedName is "personalid" or "idexternal" or "patientid" or "patientidentifier";

    /// <summary>
    /// Tiers are tested in order and the first match wins. For example
    /// "sourceExtractors.metadata.tiff.width" is tier 0 because of "width", despite tiff;
    /// "...dicom.fileSize" is tier 1 because dicom is tested before size. Unmatched paths fall to
    /// tier 0, and tier 0 is pruned first.
    /// </summary>
    private static int GetPruningTier(string propertyPath)
    {
        var propertySegments = propertyPath
            .Split('.', StringSplitOptions.RemoveEmptyEntries)
            .Select(Normalize)
            .ToArray();
        // Keep the budgeted metadata/file contract. Purge image-geometry debris
        // even when extractor capture limits decoded it into the envelope.
        if (propertySegments.Any(segment =>
            segment.Contains("exif", StringComparison.Ordinal) ||
            segment.Contains("xmp", StringComparison.Ordinal) ||
            segment.Contains("iptc", StringComparison.Ordinal) ||
            segment.Contains("imagemetadata", StringComparison.Ordinal) ||
            segment is "signature" or "width" or "height" or "colorspace" or "densityx" or "densityy" or "densityunits"))
        {
            return 0;
        }
        if (propertySegments.Any(segment => segment.Contains("sister", StringComparison.Ordinal) || segment.Contains("sibling", StringComparison.Ordinal)))
        {
            return 2;
        }

        if (propertySegments.Any(segment =>
            segment.Contains("dicom", StringComparison.Ordinal) ||
            segment.Contains("tiff", StringComparison.Ordinal) ||
            segment.Contains("vixwin", StringComparison.Ordinal) ||
            segment.Contains("rawheader", StringComparison.Ordinal) ||
            segment.Contains("headerraw", StringComparison.Ordinal)))
        {
            return 1;
        }

        // Path/file stat diagnostics.
        if (propertySegments.Any(segment =>
            segment.Contains("timestamp", StringComparison.Ordinal) ||
            segment.Contains("created", StringComparison.Ordinal) ||
            segment.Contains("modified", StringComparison.Ordinal) ||
            segment.Contains("size", StringComparison.Ordinal) ||
            segment is "path" or "fullpath" or "directoryname" or "parentfoldername"))
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Keeps only letters and digits, lowercased invariantly: "Patient_ID" becomes "patientid".
    /// </summary>
    private static string Normalize(string value) => new(value.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
    private static string JoinPath(string parent, string child) => string.IsNullOrEmpty(parent) ? child : $"{parent}.{child}";

    /// <summary>
    /// Inserts the marker at its ordinal position among the root properties, so the root stays in
    /// the order SortObjects produced.
    /// </summary>
    private static void AddOmissionMarker(JObject root, int omittedFieldCount)
    {
        root.Remove(OmissionKey);
        var marker = new JProperty(
            OmissionKey,
            new JObject
            {
                ["version"] = 1,
                ["omittedFieldCount"] = omittedFieldCount
            });

        var nextProperty = root.Properties().FirstOrDefault(property => string.CompareOrdinal(property.Name, OmissionKey) > 0);
        if (nextProperty is null)
        {
            root.Add(marker);
        }
        else
        {
            nextProperty.AddBeforeSelf(marker);
        }
    }

    /// <summary>
    /// Rebuilds each object from deep-cloned values in ordinal name order, recursing into them.
    /// Array element order is kept, but objects inside arrays are sorted too.
    /// </summary>
    private static void SortObjects(JToken token)
    {
        if (token is JObject obj)
        {
            var orderedProperties = obj.Properties()
                .Select(property => new JProperty(property.Name, property.Value.DeepClone()))
                .OrderBy(property => property.Name, StringComparer.Ordinal)
                .ToArray();
            obj.RemoveAll();
            foreach (var property in orderedProperties)
            {
                obj.Add(property);
                SortObjects(property.Value);
            }
        }
        else if (token is JArray array)
        {
            foreach (var item in array)
            {
                SortObjects(item);
            }
        }
    }

    /// <summary>
    /// Compact formatting; all byte counts and budget checks are measured on this exact form.
    /// </summary>
    private static string Serialize(JObject root) => JsonConvert.SerializeObject(root, Formatting.None);

    private static FileMetadataEnvelopeCompositionResult Success(
        JObject root,
        string json,
        int byteCount,
        int omittedFieldCount,
        ExtractionDocumentFile? extractionDocument)
    {
        // Without an extraction document, the JSON already measured by Compose is returned
        // unchanged.
        if (extractionDocument is null)
        {
            return new FileMetadataEnvelopeCompositionResult(true, json, byteCount, omittedFieldCount, null);
        }

        var extractionJson = Serialize(root);
        var totalBytes = Encoding.UTF8.GetByteCount(extractionJson);
        // Extraction documents get a fixed ceiling of 131072 + 2048 = 133120 bytes, independent of
        // the caller's maxBytes.
        if (totalBytes > MaxMetadataBytes + 2_048)
        {
            return new FileMetadataEnvelopeCompositionResult(
                false,
                null,
                totalBytes,
                omittedFieldCount,
                MetadataTooLargeCode);
        }

        return new FileMetadataEnvelopeCompositionResult(true, extractionJson, totalBytes, omittedFieldCount, null);
    }

    /// <summary>
    /// Normalizes the relative path by turning backslashes into slashes, trimming, then stripping
    /// leading slashes: " \scans\a.tif" becomes "scans/a.tif", with file name "a.tif" and extension
    /// ".tif". A path without a slash is its own file name. Any existing documentKind and file
    /// values are overwritten.
    /// </summary>
    private static void StampExtractionIdentity(JObject root, ExtractionDocumentFile extractionDocument)
    {
        var relativePath = extractionDocument.RelativePath.Replace('\\', '/').Trim().TrimStart('/');
        var fileName = relativePath[(relativePath.LastIndexOf('/') + 1)..];
        var fileObject = new JObject
        {
            ["relativePath"] = relativePath,
            ["fileName"] = fileName,
            ["extension"] = Path.GetExtension(fileName)
        };
        if (extractionDocument.SizeBytes is { } sizeBytes)
        {
            fileObject["sizeBytes"] = sizeBytes;
        }
        if (extractionDocument.LocalModifiedUtc is { } modifiedUtc)
        {
            // SpecifyKind relabels the kind without converting the time, so the round-trip "O"
            // string always ends in Z.
            fileObject["localModifiedUtc"] =
                DateTime.SpecifyKind(modifiedUtc, DateTimeKind.Utc).ToString("O", CultureInfo.InvariantCulture);
        }

        root[DocumentKindKey] = ExtractionDocumentKind;
        root[FileKey] = fileObject;
    }

    /// <summary>
    /// Holds a reference to the token to remove, its dotted path for ordering within a tier, and
    /// its tier.
    /// </summary>
    private sealed record OptionalField(JToken Token, string Path, int Tier);
}
