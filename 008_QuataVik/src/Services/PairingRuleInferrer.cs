using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Infers the pairing rule candidates of a folder from its sampled files: every identity field the
/// metadata extractors declare (a DICOM Patient ID tag, a TIFF or VixWin header field, a birth
/// number in a birth-number folder, an external id) is one candidate, carrying on how many files
/// it resolved a value and the distinct values it resolved; so is a birth number in the file names
/// (an inferred probe, with no base rule). <see cref="PairingRuleScorer"/> ranks them.
/// </summary>
internal static class PairingRuleInferrer
{
    /// <summary>The rule id of the inferred file-name probe, which no extractor declares.</summary>
    internal const string FileNameProbeRuleId = "filename-personal-id";

    /// <summary>
    /// A birth number in a file name: ten digits that are not part of a longer number. The whole
    /// match is the value, so the rule needs no typed capture group (a version 2 policy, which the
    /// dry run sends).
    /// </summary>
    internal const string FileNameBirthNumberPattern = "(?<![0-9])[0-9]{10}(?![0-9])";

    internal static async Task<IReadOnlyList<PairingSignalCandidate>> InferAsync(
        IMetadataSourceExtractor extractor,
        IReadOnlyList<string> files,
        CancellationToken token)
    {
        var fields = extractor.IdentityFields;
        var resolved = fields.Select(_ => new List<string>()).ToArray();
        var fileNameValues = new List<string>();
        foreach (var file in files)
        {
            token.ThrowIfCancellationRequested();
            var named = System.Text.RegularExpressions.Regex.Match(Path.GetFileName(file), FileNameBirthNumberPattern);
            if (named.Success && BirthNumberShape.Looks(named.Value))
            {
                fileNameValues.Add(named.Value);
            }

            var result = await extractor.TryExtractAsync(file, token).ConfigureAwait(false);
            if (result is null)
            {
                continue;
            }

            for (var index = 0; index < fields.Count; index++)
            {
                if (result.IdentifierCandidates.TryGetValue(fields[index].CandidateKey, out var value) && !string.IsNullOrWhiteSpace(value))
                {
                    resolved[index].Add(value.Trim());
                }
            }
        }

        return fields
            .Select((field, index) => new PairingSignalCandidate(
                field.SignalKey,
                field.Tier,
                field.Selector,
                field.Reason ?? "Files in this folder resolve " + field.CandidateKey + ".",
                resolved[index].Count,
                files.Count,
                resolved[index].Distinct(StringComparer.Ordinal).ToList()))
            .Append(new PairingSignalCandidate(
                string.Empty,
                PairingSignalTier.ExtractedCandidate,
                new Newtonsoft.Json.Linq.JObject
                {
                    ["kind"] = "filename",
                    ["extract"] = new Newtonsoft.Json.Linq.JObject { ["pattern"] = FileNameBirthNumberPattern },
                },
                "The file names carry a birth number, so the patient can be matched from the file's name.",
                fileNameValues.Count,
                files.Count,
                fileNameValues.Distinct(StringComparer.Ordinal).ToList()))
            .ToList();
    }
}
