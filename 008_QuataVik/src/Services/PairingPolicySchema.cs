/*
 * Holds the constants, lookup lists and validators that describe pairing-rule policies: document
 * versions, rule roles, condition operators, selector kinds with their closed field lists, target
 * kinds, and typed value parsing and comparison. ResolvePolicyVersion picks the lowest version
 * that covers what the rules use: any filter rule needs 4, any extract or ordering operator needs
 * 3, and anything else stays at 2. Typed matching runs MatchesTyped, then TryCompare, then
 * TryParseValue, then TryParseDate, and it fails as soon as either side does not parse. All name
 * lookups compare ordinally, so they are case-sensitive. Two records carry file-selection settings
 * copied from a profile and the outcome of a policy import.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>AV284-T15f: persistable pairing-rule policy models and metadata.</summary>
internal static class PairingPolicyCatalog
{
    /// <summary>Indexed validation failure (Idx-18, Err-01).</summary>
    internal const string InvalidPairingRulesErrorCode = "INVALID_PAIRING_RULES";

    /// <summary>
    /// Policy document version. 2 = matchRules/candidate + trimOnlyExact normalization (historical).
    /// 3 = typed extract definitions and typed filter conditions. 4 = filter-role rules and their
    /// filesystem/DICOM-tag selector metadata.
    /// </summary>
    internal const int PolicyVersion = 2;

    /// <summary>
    /// ResolvePolicyVersion returns this when some rule or condition has an extract, or a condition
    /// uses an ordering operator, and no rule is a filter.
    /// </summary>
    internal const int TypedPolicyVersion = 3;

    /// <summary>
    /// This takes precedence over both other versions as soon as any rule reports IsFilter.
    /// </summary>
    internal const int FilterPolicyVersion = 4;

    /// <summary>Rule role: discards candidate files without setting a pairing target.</summary>
    internal const string FilterRuleKind = "filter";

    internal const string CandidateRuleKind = "candidate";
    /// <summary>
    /// This has the same text as ClientIdentifierTargetKind, so ordinal comparisons treat the two
    /// as the same kind.
    /// </summary>
    internal const string TargetKindClientIdentifier = "ClientIdentifier";

    /// <summary>Local cap for captured text values compiled into pairing profiles.</summary>
    internal const int MaxCaptureGroups = 16;

    /// <summary>
    /// These are the four types IsKnownCaptureValueType accepts and TryParseValue can parse. The
    /// constants listed are compile-time values, so the list is complete even though they are
    /// declared further down.
    /// </summary>
    internal static readonly IReadOnlyList<string> CaptureValueTypes =
    [
        StringValueType,
        IntegerValueType,
        DecimalValueType,
        DateValueType,
    ];

    internal const string StringValueType = "string";

    internal const string IntegerValueType = "integer";

    internal const string DecimalValueType = "decimal";

    internal const string DateValueType = "date";

    /// <summary>
    /// These are inclusive limits; the checks that enforce them live outside this class.
    /// </summary>
    internal const int MaxRules = 32;
    internal const int MaxWhenConditions = 4;
    internal const int MinTiffTag = 1;
    internal const int MaxTiffTag = 65535;
    internal const int MinTiffIfdIndex = 0;
    internal const int MaxTiffIfdIndex = 31;
    internal const int MinTiffType = 1;
    internal const int MaxTiffType = 12;

    internal const string NormalizationMode = "trimOnlyExact";
    internal const string ResolutionMode = "priorityTiers";

    /// <summary>
    /// Operators that only make sense on text. Equals and notEquals are missing because
    /// MatchesTyped also applies them to typed values.
    /// </summary>
    internal static readonly IReadOnlyList<string> StringOnlyConditionOperators =
    [
        ContainsOperator,
        StartsWithOperator,
        EndsWithOperator,
        LengthOperator,
        RegexOperator,
    ];

    /// <summary>
    /// A when condition that uses any of these is enough to make RequiresTypedPolicyVersion return
    /// true.
    /// </summary>
    internal static readonly IReadOnlyList<string> OrderingConditionOperators =
    [
        GreaterThanOperator,
        GreaterOrEqualOperator,
        LessThanOperator,
        LessOrEqualOperator,
    ];

    /// <summary>
    /// A null operator counts as supported. ConditionValueLabel and MatchesTyped both fall through
    /// to equality for null, so a condition with no operator acts as equals.
    /// </summary>
    internal static bool IsSupportedConditionOperator(string value) =>
        value == null || ConditionOperators.Any(item => string.Equals(item, value, System.StringComparison.Ordinal));

    /// <summary>
    /// Returns false for null, because no list entry is ordinally equal to null.
    /// </summary>
    internal static bool IsStringOnlyOperator(string value) =>
        StringOnlyConditionOperators.Any(item => string.Equals(item, value, System.StringComparison.Ordinal));

    internal static bool IsOrderingOperator(string value) =>
        OrderingConditionOperators.Any(item => string.Equals(item, value, System.StringComparison.Ordinal));

    /// <summary>
    /// The explicit null check makes null an unknown type. ResolveValueType relies on this when it
    /// falls back to string.
    /// </summary>
    internal static bool IsKnownCaptureValueType(string value) =>
        value != null && CaptureValueTypes.Any(item => string.Equals(item, value, System.StringComparison.Ordinal));

    /// <summary>
    /// The first character must be an ASCII letter, and the rest may be ASCII letters, digits or
    /// underscores. "Visit_2" passes, while "2nd", "_id" and "Größe" fail. The loop checks the
    /// first character again, which does no harm.
    /// </summary>
    internal static bool IsValidCaptureName(string name)
    {
        if (string.IsNullOrEmpty(name) || !System.Char.IsAsciiLetter(name[0]))
        {
            return false;
        }

        foreach (var ch in name)
        {
            if (!System.Char.IsAsciiLetterOrDigit(ch) && ch != '_')
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Uses string when there is no selector, no extract, or an empty extract value. Otherwise it
    /// asks the extract's GroupType for its value and keeps the answer only if it is one of the
    /// four known types.
    /// </summary>
    internal static string ResolveValueType(ExternalDataPairingV2SelectorSettings selector)
    {
        var extract = selector?.Extract;
        if (extract is null || string.IsNullOrEmpty(extract.Value))
        {
            return StringValueType;
        }

        var type = extract.GroupType(extract.Value);
        return IsKnownCaptureValueType(type) ? type : StringValueType;
    }

    /// <summary>
    /// Gives the readable wording for an operator. Contains reuses its own operator text. Equals,
    /// null and any unknown operator all map to "equals".
    /// </summary>
    internal static string ConditionValueLabel(string conditionOperator) =>
        conditionOperator switch
        {
            LengthOperator => "exact length",
            RegexOperator => "pattern",
            StartsWithOperator => "starts with",
            EndsWithOperator => "ends with",
            ContainsOperator => ContainsOperator,
            GreaterThanOperator => "greater than",
            GreaterOrEqualOperator => "at least",
            LessThanOperator => "less than",
            LessOrEqualOperator => "at most",
            NotEqualsOperator => "not equal to",
            _ => EqualsOperator,
        };

    /// <summary>
    /// Only versions 2, 3 and 4 are accepted. Null, 1 and anything newer are rejected.
    /// </summary>
    internal static bool IsSupportedPolicyVersion(int? version) =>
        version is 2 or 3 or 4;

    /// <summary>
    /// A null collection or null entries give false, because the comparison with true absorbs the
    /// nulls.
    /// </summary>
    internal static bool RequiresFilterPolicyVersion(IEnumerable<ExternalDataPairingRuleSettings> rules) =>
        rules?.Any(rule => rule?.IsFilter == true) == true;

    /// <summary>
    /// Example: a rule set with one filter rule and one extract selector resolves to 4, because the
    /// filter check runs first.
    /// </summary>
    internal static int ResolvePolicyVersion(IEnumerable<ExternalDataPairingRuleSettings> rules) =>
        RequiresFilterPolicyVersion(rules)
            ? FilterPolicyVersion
            : RequiresTypedPolicyVersion(rules)
                ? TypedPolicyVersion
                : PolicyVersion;

    /// <summary>
    /// A null rule list, null rules and null When lists all count as empty. One typed condition
    /// inside an otherwise plain candidate rule is enough to return true.
    /// </summary>
    internal static bool RequiresTypedPolicyVersion(IEnumerable<ExternalDataPairingRuleSettings> rules) =>
        (rules ?? [])
        .Any(rule =>
            rule?.Selector?.Extract is not null ||
            (rule?.When ?? [])
            .Any(condition =>
                condition?.Selector?.Extract is not null ||
                IsOrderingOperator(condition?.Operator)));

    /// <summary>
    /// The result is boxed, and value stays null on failure. Null text always fails, and so does an
    /// unknown valueType, even when the text is usable.
    /// </summary>
    internal static bool TryParseValue(string valueType, string text, out object value)
    {
        value = null;
        if (text == null)
        {
            return false;
        }

        switch (valueType)
        {
            case StringValueType:
                value = text;
                return true;
            // Only a leading sign is allowed, so "-42" becomes -42L. " 42", "4.0", "1,000" and
            // values beyond the range of long all fail.
            case IntegerValueType:
                if (long.TryParse(
                        text,
                        System.Globalization.NumberStyles.AllowLeadingSign,
                        CultureInfo.InvariantCulture,
                        out var integer))
                {
                    value = integer;
                    return true;
                }

                return false;
            // A sign and a decimal point are allowed, but exponents, whitespace and group
            // separators are not. "-3.50" becomes -3.50m, while "1e3" and "1,5" fail.
            case DecimalValueType:
                if (decimal.TryParse(
                        text,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                        CultureInfo.InvariantCulture,
                        out var number))
                {
                    value = number;
                    return true;
                }

                return false;
            // The date is stored as a boxed DateOnly, which lets TryCompare pattern-match it
            // against another date.
            case DateValueType:
                if (TryParseDate(text, out var date))
                {
                    value = date;
                    return true;
                }

                return false;
            default:
                return false;
        }
    }

    /// <summary>Accepted exact date formats; other inputs fall back to an offset parse.</summary>
    internal static readonly string[] DateFormats =
    [
        "yyyy-MM-dd",
        "yyyyMMdd",
        "dd.MM.yyyy",
        "d.M.yyyy",
    ];

    /// <summary>
    /// Whitespace-only input is rejected first. Then the exact formats are tried with the invariant
    /// culture, and only after that does the looser offset parse run. "dd.MM.yyyy" needs two-digit
    /// day and month, and "d.M.yyyy" covers the short forms.
    /// </summary>
    internal static bool TryParseDate(string text, out System.DateOnly date)
    {
        date = default;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        if (System.DateOnly.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out date))
        {
            return true;
        }

        // Text without an offset is taken as UTC. Text with an offset is converted to UTC before
        // its date is taken, so 01:00 at +02:00 becomes 23:00 UTC and yields the previous day.
        if (System.DateTimeOffset.TryParse(
                text,
                CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AllowWhiteSpaces |
                System.Globalization.DateTimeStyles.AssumeUniversal,
                out var offset))
        {
            date = System.DateOnly.FromDateTime(offset.UtcDateTime);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both sides are parsed with the same type, and one failure makes the whole comparison fail.
    /// Strings compare ordinally, reduced to -1, 0 or 1. As strings "10" sorts before "9", but as
    /// integers 10 is greater.
    /// </summary>
    internal static bool TryCompare(string valueType, string left, string right, out int comparison)
    {
        comparison = 0;
        if (!TryParseValue(valueType, left, out var parsedLeft) ||
            !TryParseValue(valueType, right, out var parsedRight))
        {
            return false;
        }

        // Since both values come from the same valueType, their runtime types always agree.
        // Callers only ever test the sign of the result.
        comparison = (parsedLeft, parsedRight) switch
        {
            (string a, string b) => System.Math.Sign(string.CompareOrdinal(a, b)),
            (long a, long b) => a.CompareTo(b),
            (decimal a, decimal b) => a.CompareTo(b),
            (System.DateOnly a, System.DateOnly b) => a.CompareTo(b),
            _ => 0,
        };
        return true;
    }

    /// <summary>
    /// Unparsable input returns false for every operator, including notEquals. Operators other than
    /// the four ordering ones and notEquals, including equals, contains and null, are treated as
    /// equality. Example: integer, greaterThan, "10" against "9" gives true, but with the string
    /// type it gives false.
    /// </summary>
    internal static bool MatchesTyped(string valueType, string conditionOperator, string candidate, string expected)
    {
        if (!TryCompare(valueType, candidate, expected, out var comparison))
        {
            return false;
        }

        return conditionOperator switch
        {
            GreaterThanOperator => comparison > 0,
            GreaterOrEqualOperator => comparison >= 0,
            LessThanOperator => comparison < 0,
            LessOrEqualOperator => comparison <= 0,
            NotEqualsOperator => comparison != 0,
            _ => comparison == 0,
        };
    }

    internal const string EqualsOperator = "equals";
    internal const string NotEqualsOperator = "notEquals";
    internal const string ContainsOperator = "contains";
    internal const string StartsWithOperator = "startsWith";
    internal const string EndsWithOperator = "endsWith";
    internal const string LengthOperator = "length";
    internal const string RegexOperator = "regex";
    internal const string GreaterThanOperator = "greaterThan";
    internal const string GreaterOrEqualOperator = "greaterOrEqual";
    internal const string LessThanOperator = "lessThan";
    internal const string LessOrEqualOperator = "lessOrEqual";

    /// <summary>
    /// This is the full set IsSupportedConditionOperator checks against. It is the text operators
    /// plus the ordering operators.
    /// </summary>
    internal static readonly IReadOnlyList<string> ConditionOperators =
    [
        EqualsOperator,
        NotEqualsOperator,
        ContainsOperator,
        StartsWithOperator,
        EndsWithOperator,
        LengthOperator,
        RegexOperator,
        GreaterThanOperator,
        GreaterOrEqualOperator,
        LessThanOperator,
        LessOrEqualOperator,
    ];

    /// <summary>
    /// These are all operators except the ordering ones, which are the ones that need typed values.
    /// </summary>
    internal static readonly IReadOnlyList<string> TextConditionOperators =
    [
        EqualsOperator,
        NotEqualsOperator,
        ContainsOperator,
        StartsWithOperator,
        EndsWithOperator,
        LengthOperator,
        RegexOperator,
    ];

    /// <summary>
    /// IsKnownSelectorKind checks selector kinds against this list.
    /// </summary>
    internal static readonly IReadOnlyList<string> SelectorKinds =
    [
        DicomTagKind,
        VixWinFieldKind,
        TiffTagKind,
        SignatureKind,
        FilesystemFieldKind,
        FilenameKind,
        FolderKind,
        PathKind,
        IdentifierCandidateKind,
        SidecarKind,
    ];

    internal const string DicomTagKind = "dicomTag";
    internal const string VixWinFieldKind = "vixWinField";
    internal const string TiffTagKind = "tiffTag";
    internal const string SignatureKind = "signature";
    internal const string FilesystemFieldKind = "filesystemField";
    internal const string FilenameKind = "filename";
    internal const string FolderKind = "folder";
    internal const string PathKind = "path";
    internal const string IdentifierCandidateKind = "identifierCandidate";
    internal const string SidecarKind = "sidecar";

    /// <summary>
    /// ClosedFieldOptions returns this list for vixWinField selectors.
    /// </summary>
    internal static readonly IReadOnlyList<string> VixWinFields =
    [
        "surname",
        "givenName",
        "legacyPatientId",
        "birthDate",
        "recordMarker",
    ];

    internal static readonly IReadOnlyList<string> SignatureFormats =
    [
        "dicom",
        "tiff",
        "jpeg",
        "png",
        "pdf",
    ];

    /// <summary>
    /// ClosedFieldOptions returns this list for filesystemField selectors.
    /// </summary>
    internal static readonly IReadOnlyList<string> FilesystemFields =
    [
        "FileSizeBytes",
        "FileCreatedUtc",
        "FileModifiedUtc",
    ];

    /// <summary>
    /// These names have the same text as PersonalIdTargetKind and IdExternalTargetKind.
    /// </summary>
    internal static readonly IReadOnlyList<string> IdentifierCandidateFields =
    [
        "PersonalId",
        "IdExternal",
    ];

    internal static readonly IReadOnlyList<string> SidecarParsers =
    [
        "json",
    ];

    /// <summary>
    /// IsKnownTargetKind checks target kinds against this list. Of these, only ClientIdentifier
    /// needs a type code.
    /// </summary>
    internal static readonly IReadOnlyList<string> TargetKinds =
    [
        PersonalIdTargetKind,
        IdExternalTargetKind,
        ClientIdentifierTargetKind,
    ];

    internal const string PersonalIdTargetKind = "PersonalId";
    internal const string IdExternalTargetKind = "IdExternal";
    internal const string ClientIdentifierTargetKind = "ClientIdentifier";

    /// <summary>Closed non-DICOM field options for a selector Kind; empty for tag/range kinds.</summary>
    internal static IReadOnlyList<string> ClosedFieldOptions(string selectorKind) => selectorKind switch
    {
        VixWinFieldKind => VixWinFields,
        FilesystemFieldKind => FilesystemFields,
        IdentifierCandidateKind => IdentifierCandidateFields,
        _ => [],
    };

    /// <summary>
    /// Only vixWinField, filesystemField and identifierCandidate have closed options. Every other
    /// kind, including an unknown or null one, gets an empty list and so returns false.
    /// </summary>
    internal static bool UsesClosedField(string selectorKind) => ClosedFieldOptions(selectorKind).Count > 0;

    /// <summary>
    /// Null and unlisted kinds return false, and so does a kind that differs only in letter case.
    /// </summary>
    internal static bool IsKnownSelectorKind(string kind) => Contains(SelectorKinds, kind);

    internal static bool IsKnownTargetKind(string kind) => Contains(TargetKinds, kind);

    /// <summary>
    /// The comparison is ordinal, so "clientIdentifier" does not require a type code.
    /// </summary>
    internal static bool TargetRequiresTypeCode(string kind) =>
        string.Equals(kind, ClientIdentifierTargetKind, System.StringComparison.Ordinal);

    /// <summary>Catalog names and constants compare with ordinal semantics, matching the profile compiler.</summary>
    private static bool Contains(IReadOnlyList<string> values, string candidate)
    {
        // Null returns before the loop, so the ordinal comparison never sees a null candidate.
        if (candidate == null)
        {
            return false;
        }

        for (var index = 0; index < values.Count; index++)
        {
            if (string.Equals(values[index], candidate, System.StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A valid DICOM attribute keyword: an ASCII letter followed by ASCII letters and digits.
    /// The engine resolves keywords against the compiled-in <c>DicomDictionary</c>
    /// (case-insensitive); an unknown keyword surfaces as a rule warning and the sample test
    /// falls back to its manual fixture, so the editor checks the shape only.
    /// </summary>
    internal static bool IsValidDicomKeyword(string keyword)
    {
        // Whitespace-only input is rejected, and so is any non-ASCII letter. "PatientID" passes,
        // while "Patient_ID", "0010" and "(0010,0020)" fail.
        if (string.IsNullOrWhiteSpace(keyword))
        {
            return false;
        }

        if (!IsAsciiLetter(keyword[0]))
        {
            return false;
        }

        for (var index = 1; index < keyword.Length; index++)
        {
            var character = keyword[index];
            if (!IsAsciiLetter(character) && !char.IsAsciiDigit(character))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>Sidecar extension as saved: a leading dot followed by letters and digits.</summary>
    internal static bool IsValidSidecarExtension(string extension)
    {
        // ".json" and ".dcm" pass. "json", "." and ".tar.gz" fail, because every character after
        // the leading dot must be a letter or digit.
        if (string.IsNullOrWhiteSpace(extension) || extension[0] != '.' || extension.Length <= 1)
        {
            return false;
        }

        for (var index = 1; index < extension.Length; index++)
        {
            if (!char.IsAsciiLetterOrDigit(extension[index]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// RFC 6901 pointer: empty (the root) or '/'-separated tokens with only the "~0"/"~1"
    /// escapes — strings the engine's JsonPointerResolver parses instead of rejecting.
    /// </summary>
    internal static bool IsValidJsonPointer(string pointer)
    {
        // Null fails and an empty string passes as the root. Any other pointer must start with
        // '/'. Each '~' must be followed by '0' or '1', and the index skips that digit. So "/a~1b"
        // passes, while "/a~2" and "/a~" fail. All other characters are allowed.
        if (pointer == null)
        {
            return false;
        }

        if (pointer.Length == 0)
        {
            return true;
        }

        if (pointer[0] != '/')
        {
            return false;
        }

        for (var index = 0; index < pointer.Length; index++)
        {
            if (pointer[index] != '~')
            {
                continue;
            }

            if (index + 1 >= pointer.Length || (pointer[index + 1] != '0' && pointer[index + 1] != '1'))
            {
                return false;
            }

            index++;
        }

        return true;
    }

    /// <summary>
    /// Accepts only ASCII a–z and A–Z, so accented letters fail IsValidDicomKeyword.
    /// </summary>
    private static bool IsAsciiLetter(char character) =>
        (character >= 'a' && character <= 'z') || (character >= 'A' && character <= 'Z');
}

/// <summary>
/// File-mask, exclusion, filesystem-metadata, and folder-path-regex rules applied before pairing-rule matching.
/// AV284-T15c: mirrors the TorterexExt V10 external-mode file-pickup pipeline.
/// Filesystem metadata filters operate on UTC values and are evaluated before any file read.
/// Folder-path regexes run against the full file path and are evaluated before any file read; a file whose
/// folder is excluded is skipped regardless of FileMask (T15f-AC12 folder-path precedence).
/// </summary>
internal sealed record PairingFileSelectionSettings(
    string FileMask,
    string FileExclude,
    string FolderRegexMask,
    string FolderRegexExclude,
    string FileRegexMask,
    string FileRegexExclude,
    System.DateTimeOffset? DateCreatedMin,
    System.DateTimeOffset? DateCreatedMax,
    long? MaxFileSizeBytes)
{
    /// <summary>
    /// Every setting in this shared instance is null.
    /// </summary>
    internal static readonly PairingFileSelectionSettings Empty = new(
        FileMask: null,
        FileExclude: null,
        FolderRegexMask: null,
        FolderRegexExclude: null,
        FileRegexMask: null,
        FileRegexExclude: null,
        DateCreatedMin: null,
        DateCreatedMax: null,
        MaxFileSizeBytes: null);

    /// <summary>
    /// This copies the nine profile values one to one. A null profile throws a
    /// NullReferenceException when the first property is read.
    /// </summary>
    internal static PairingFileSelectionSettings FromProfile(ExternalDataProfileSettings profile) =>
        new(
            FileMask: profile.FileMask,
            FileExclude: profile.FileExclude,
            FolderRegexMask: profile.FolderRegexMask,
            FolderRegexExclude: profile.FolderRegexExclude,
            FileRegexMask: profile.FileRegexMask,
            FileRegexExclude: profile.FileRegexExclude,
            DateCreatedMin: profile.DateCreatedMin,
            DateCreatedMax: profile.DateCreatedMax,
            MaxFileSizeBytes: profile.MaxFileSizeBytes);
}

/// <summary>A parsed, validated pairing policy.</summary>
internal sealed record PairingPolicyImportResult(
    bool IsSuccess,
    PairingFileSelectionSettings Selection,
    ExternalDataPairingSettings Pairing,
    IReadOnlyList<string> Errors);
