using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Setup
{
    /// <summary>
    /// The extraction wizard step: which extractor families the agent runs and the document ceiling. The wizard can
    /// only offer the families listed here; an unknown id is rejected at save time.
    /// </summary>
    public static class PropojkaSetupExtraction
    {
        /// <summary>
        /// Families are stored as one comma-separated string of ids, written in catalogue order by
        /// Save.
        /// </summary>
        public const string FamiliesKey = "GlobalSettings:Extraction:EnabledFamilies";
        public const string WriteObjectKey = "GlobalSettings:Extraction:WriteObject";
        public const string MaxDocumentBytesKey = "GlobalSettings:Extraction:MaxDocumentBytes";

        /// <summary>The staging folder the extraction object is written into.</summary>
        public const string DocumentFolderName = "_extraction";

        /// <summary>Smallest accepted document ceiling.</summary>
        public const int MinDocumentBytes = 1024;

        /// <summary>Largest accepted document ceiling.</summary>
        public const int MaxDocumentBytes = 131072;

        /// <summary>The ceiling the proposal defaults to: 128 KiB.</summary>
        public const int DefaultDocumentBytes = 131072;

        /// <summary>
        /// These ids are the stored and compared form, matched ordinally and case-sensitively;
        /// renaming one leaves existing stored values unrecognised.
        /// </summary>
        public const string DicomFamilyId = "dicom";
        public const string TiffFamilyId = "tiff";
        public const string SignatureFamilyId = "signature";
        public const string FilePathFamilyId = "filepath";

        /// <summary>
        /// The families, in the order the step lists them.
        /// </summary>
        public static IReadOnlyList<PropojkaSetupExtractorFamily> Families { get; } =
        [
            new PropojkaSetupExtractorFamily(
                DicomFamilyId,
                "DICOM",
                "DICOM headers, including PatientID and the rest of the dataset."),
            new PropojkaSetupExtractorFamily(
                TiffFamilyId,
                "TIFF / VixWin",
                "Classic TIFF tags and the VixWin patient header."),
            new PropojkaSetupExtractorFamily(
                SignatureFamilyId,
                "Signature",
                "Magic bytes that identify the format regardless of extension."),
            new PropojkaSetupExtractorFamily(
                FilePathFamilyId,
                "File name and path",
                "File name, folder path and configured JSON sidecars.")
        ];

        /// <summary>
        /// The offer presented before anything has been confirmed: every family on, the default ceiling, and the
        /// object written.
        /// </summary>
        public static PropojkaSetupExtractionSettings Propose()
            => new(
                [.. Families.Select(family => family.Id)],
                true,
                DefaultDocumentBytes);

        /// <summary>
        /// Whether a non-blank family list has been stored.
        /// </summary>
        public static bool IsConfigured(IAppConfig config)
        {
            // A stored value of only commas or spaces still counts as configured here, yet Load
            // turns it into an empty family list.
            return !string.IsNullOrWhiteSpace(config.Get<string>(FamiliesKey));
        }

        /// <summary>
        /// Reads the current settings, falling any absent value back to the proposal. The stored ceiling is clamped
        /// into the accepted range.
        /// </summary>
        public static PropojkaSetupExtractionSettings Load(IAppConfig config)
        {
            ArgumentNullException.ThrowIfNull(config);

            var rawFamilies = config.Get<string>(FamiliesKey);
            var proposal = Propose();

            // Only an absent key falls back to every family. A stored value that is empty, or
            // names only unknown ids, yields an empty list, which Validate rejects. For example,
            // "tiff, ,dicom,dicom" loads as [dicom, tiff].
            var families = rawFamilies is null
                ? proposal.Families
                : NormalizeFamilies(rawFamilies.Split(
                    ',',
                    StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

            // Each value falls back to the proposal on its own, so a partly written configuration
            // mixes stored and default values.
            var writeExtractionObject = config.Get<bool?>(WriteObjectKey) ?? proposal.WriteExtractionObject;
            var maxDocumentBytes = config.Get<int?>(MaxDocumentBytesKey) ?? proposal.MaxDocumentBytes;

            // Clamping means Load never returns a ceiling that Validate would reject. For example,
            // a stored 500 reads back as 1024 and a stored 200000 as 131072.
            return new PropojkaSetupExtractionSettings(families, writeExtractionObject, EffectiveMaxDocumentBytes(maxDocumentBytes));
        }

        /// <summary>
        /// Proves a candidate configuration can be written without a second error path: exactly the same checks
        /// <see cref="Save"/> applies, returned instead of thrown. At least one family must stay on, every family must
        /// be known, and the ceiling must lie inside the accepted range.
        /// </summary>
        public static string? Validate(PropojkaSetupExtractionSettings? settings)
        {
            if (settings is null)
            {
                return "There is no extraction configuration to save.";
            }

            // This check runs before the unknown-id check, so an empty list reports the empty-list
            // message rather than an unknown-family one.
            if (settings.Families.Count == 0)
            {
                return "Enable at least one extractor family; with every family off nothing would be extracted.";
            }

            // Duplicates are not rejected here; NormalizeFamilies collapses them when Save writes
            // the value.
            var unknown = settings.Families
                .Where(id => !Families.Any(family => string.Equals(family.Id, id, StringComparison.Ordinal)))
                .ToList();
            if (unknown.Count > 0)
            {
                return "The extraction configuration names unsupported families: " + string.Join(", ", unknown) + ".";
            }

            // Both bounds are inclusive, so 1024 and 131072 are both accepted.
            if (settings.MaxDocumentBytes is < MinDocumentBytes or > MaxDocumentBytes)
            {
                return "The document ceiling is " + settings.MaxDocumentBytes.ToString()
                    + " bytes; it must be from " + MinDocumentBytes.ToString(CultureInfo.InvariantCulture)
                    + " to " + MaxDocumentBytes.ToString(CultureInfo.InvariantCulture) + " bytes.";
            }

            return null;
        }

        /// <summary>
        /// Writes the configuration, re-proving it through <see cref="Validate"/> first so no caller can write a shape
        /// the wizard could not have displayed. The stored ceiling is the validated value verbatim.
        /// </summary>
        public static void Save(IAppConfig config, PropojkaSetupExtractionSettings settings)
        {
            ArgumentNullException.ThrowIfNull(config);
            ArgumentNullException.ThrowIfNull(settings);

            // Save repeats the check, so a caller that skipped Validate gets the same message,
            // thrown as an ArgumentException.
            var problem = Validate(settings);
            if (problem is not null)
            {
                throw new ArgumentException(problem, nameof(settings));
            }

            // Normalizing on write keeps the stored string independent of the order and repeats in
            // the editor. For example, [tiff, dicom, tiff] is stored as "dicom,tiff".
            config.Set(FamiliesKey, string.Join(",", NormalizeFamilies(settings.Families)));
            config.Set(WriteObjectKey, settings.WriteExtractionObject);
            config.Set(MaxDocumentBytesKey, settings.MaxDocumentBytes);
        }

        /// <summary>
        /// Keeps only known family ids, deduplicated, in catalogue order rather than editor order, so the stored
        /// value is stable.
        /// </summary>
        public static IReadOnlyList<string> NormalizeFamilies(IEnumerable<string>? families)
        {
            if (families is null)
            {
                return [];
            }

            // Whitespace ids are dropped, but ids are not trimmed: " dicom" stays unknown and is
            // filtered out below.
            var requested = new HashSet<string>(
                families.Where(id => !string.IsNullOrWhiteSpace(id)),
                StringComparer.Ordinal);

            // Iterating the catalogue rather than the request is what drops unknown ids and fixes
            // the order.
            return Families
                .Select(family => family.Id)
                .Where(requested.Contains)
                .ToArray();
        }

        /// <summary>
        /// The configured ceiling clamped into the accepted range.
        /// </summary>
        public static int EffectiveMaxDocumentBytes(int configured)
            => Math.Clamp(configured, MinDocumentBytes, MaxDocumentBytes);

        /// <summary>Comma-separated display names for the read-back, in catalogue order.</summary>
        public static string DescribeFamilies(IReadOnlyList<string>? families)
        {
            // A null list yields "none" rather than throwing.
            var names = Families
                .Where(family => families is not null && families.Contains(family.Id, StringComparer.Ordinal))
                .Select(family => family.DisplayName)
                .ToList();

            return names.Count == 0 ? "none" : string.Join(", ", names);
        }
    }
}
