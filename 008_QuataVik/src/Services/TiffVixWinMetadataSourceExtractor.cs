/*
 * Reads TIFF files and extracts patient-matching fields plus raw diagnostics from two fixed-layout
 * VixWin header blocks and from classical TIFF tags. ClassicTiffTagReader parses the file once.
 * The ImageDescription bytes are then decoded as the old-style header and the Artist bytes as the
 * 512-byte new-style header. Every ASCII tag is scanned for a birth-number-shaped value only when
 * the new header gave no legacy patient id. Failures become warnings or a null result instead of
 * exceptions, and only cancellation propagates to the caller.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Text;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services;

internal sealed class TiffVixWinMetadataSourceExtractor : IMetadataSourceExtractor
{
    /// <summary>
    /// Failure messages logged here never include file content, and the warnings this class adds
    /// keep to the same rule.
    /// </summary>
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    /// <summary>
    /// Byte offsets inside the old-style header, which is read from the TIFF ImageDescription
    /// value. Brightness and contrast at 204 and 205 sit after the notes span, which covers bytes 1
    /// to 200.
    /// </summary>
    private const int OldToothId = 0;
    private const int OldNotesOffset = 1;
    private const int OldNotesLength = 200;
    private const int OldFileFormat = 207;
    private const int OldImageType = 209;
    private const int OldResolution = 210;
    private const int OldGamma = 214;
    private const int OldBrightness = 204;
    private const int OldContrast = 205;

    /// <summary>
    /// Byte offsets inside the new-style header, which is read from the TIFF Artist value. Each
    /// field is fixed-width, and the widths are listed in NewHeaderFields.
    /// </summary>
    private const int NewLastNameOffset = 0;
    private const int NewFirstNameOffset = 31;
    private const int NewLegacyPatientIdOffset = 62;
    private const int NewBirthDateOffset = 68;
    private const int NewRecordMarkerOffset = 76;
    private const int NewProviderOffset = 256;
    private const int NewTimestampOffset = 321;
    private const int NewLfSignatureOffset = 356;
    private const int NewFinalByteOffset = 511;

    /// <summary>
    /// The marker and final byte must both match these values, together with the signature and a
    /// valid timestamp, for the layout to be reported as recognized.
    /// </summary>
    private const byte RecognizedRecordMarker = 0x4F;
    private const byte ExpectedFinalByte = 0x20;

    /// <summary>
    /// Bytes 359 to 510 lie between the L\F signature and the final byte. DescribeHeader reports
    /// only whether this span holds non-zero bytes.
    /// </summary>
    private const int NewTrailingRegionOffset = 359;
    private const int NewTrailingRegionLength = 152;
    /// <summary>
    /// Caps how many uncovered runs DescribeUnmappedRegions reports.
    /// </summary>
    private const int MaxUnmappedRegions = 16;

    /// <summary>
    /// Name, offset and width of each mapped new-header field. DescribeHeader describes exactly
    /// these entries, and DescribeUnmappedRegions treats their spans as covered, so adding or
    /// resizing an entry changes both outputs.
    /// </summary>
    private static readonly (string name, int offset, int length)[] NewHeaderFields =
    {
        ("surname", NewLastNameOffset, 31),
        ("givenName", NewFirstNameOffset, 31),
        ("legacyPatientId", NewLegacyPatientIdOffset, 6),
        ("birthDate", NewBirthDateOffset, 8),
        ("recordMarker", NewRecordMarkerOffset, 1),
        ("provider", NewProviderOffset, 65),
        ("timestamp", NewTimestampOffset, 14),
        ("lfSignature", NewLfSignatureOffset, 3),
        ("finalByte", NewFinalByteOffset, 1),
    };

    public int Order => 20;

    /// <summary>
    /// Expression-bodied, so each read builds a new list. The second constructor argument of each
    /// entry names a key that ExtractSync writes into the output fields, prefixed with the source
    /// name.
    /// </summary>
    public IReadOnlyList<PairingIdentityField> IdentityFields =>
    [
        new PairingIdentityField(
            "vixwin-legacy-patient-id",
            "tiff.TiffLegacyPatientId",
            "PersonalId",
            PairingSignalTier.VendorHeaderField,
            new Newtonsoft.Json.Linq.JObject
            {
                ["kind"] = "vixWinField",
                ["field"] = "legacyPatientId",
            },
            "These VixWin (TIFF) images store a legacy patient identifier in their header, so the patient can be matched from the image header."),
        new PairingIdentityField(
            "tiff-filename-client-id",
            "tiff.TiffFileNameClientId",
            "PersonalId",
            PairingSignalTier.VendorHeaderField,
            new Newtonsoft.Json.Linq.JObject
            {
                ["kind"] = "identifierCandidate",
                ["field"] = "PersonalId",
            },
            "These VixWin images name the patient in the file name - everything before the two-character image index - which Bridge mode treats as the primary patient identity."),
        new PairingIdentityField(
            "tiff-classical-tag-patient-id",
            "tiff.TiffTagPatientId",
            "PersonalId",
            PairingSignalTier.VendorHeaderField,
            new Newtonsoft.Json.Linq.JObject
            {
                ["kind"] = "identifierCandidate",
                ["field"] = "PersonalId",
            },
            "These TIFF images carry a birth-number-shaped identifier in a classical TIFF tag, so the patient can be matched from whichever tag the vendor wrote it to."),
    ];

    public string SourceName => "tiff";

    /// <summary>
    /// Runs the whole extraction synchronously and wraps the result in a completed task.
    /// </summary>
    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        // An already-cancelled token throws before the file is opened.
        token.ThrowIfCancellationRequested();

        try
        {
            return Task.FromResult(ExtractSync(fileName, token));
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Cancellation is rethrown only when this token asked for it. Any other
            // OperationCanceledException falls through to the general handler below.
            throw;
        }
        catch (Exception)
        {
            // Any other failure yields null, the same result as a file that is not a TIFF.
            Log.Debug("TIFF/VixWin extraction failed; details redacted.");
            return Task.FromResult<MetadataExtractionResult?>(null);
        }
    }

    /// <summary>
    /// Returns null only when the file is not a TIFF. In every other case it returns a result,
    /// possibly with empty dictionaries, so that warnings survive.
    /// </summary>
    private MetadataExtractionResult? ExtractSync(string fileName, CancellationToken token)
    {
        var warnings = new List<string>();

        try
        {
            // FileShare.Read lets other readers keep the file open, and the using declaration
            // closes the stream when the method exits.
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            var tiff = ClassicTiffTagReader.Read(stream, token);
            if (tiff == null)
                return null; // not a TIFF at all - the next extractor gets its turn

            warnings.AddRange(tiff.Warnings);

            // BigTIFF files stop here with an empty result carrying the reader's warnings plus
            // this one.
            if (tiff.IsBigTiff)
            {
                warnings.Add("Unsupported BigTIFF signature; VixWin metadata not extracted.");
                return new MetadataExtractionResult(SourceName,
                    new Dictionary<string, string>(StringComparer.Ordinal),
                    new Dictionary<string, object>(StringComparer.Ordinal),
                    warnings);
            }

            // A TIFF with neither header block and no tags produces an empty result without
            // warnings of its own.
            if (tiff.ImageDescription == null && tiff.Artist == null &&
                tiff.TagOccurrences.Count == 0)
            {
                return new MetadataExtractionResult(SourceName,
                    new Dictionary<string, string>(StringComparer.Ordinal),
                    new Dictionary<string, object>(StringComparer.Ordinal),
                    warnings);
            }

            Dictionary<string, string> outputFields =
                new Dictionary<string, string>(StringComparer.Ordinal);
            Dictionary<string, object> raw =
                new Dictionary<string, object>(StringComparer.Ordinal);

            // The file-name id is taken even when neither header block is present, as long as tags
            // exist.
            string? fileClientId = ReadClientIdFromFileName(fileName);
            if (fileClientId != null)
            {
                outputFields["TiffFileNameClientId"] = fileClientId;
                raw["fileClientId"] = fileClientId;
            }

            // The old-style header goes under a single nested key, while the new-style header keys
            // are merged flat into raw below.
            if (tiff.ImageDescription != null)
                raw["oldStyleHeader"] = InterpretOldHeader(tiff.ImageDescription, warnings);

            if (tiff.Artist != null)
            {
                (string? legacyPatientId, string? birthDate, Dictionary<string, object> newRaw) =
                    InterpretNewHeader(tiff.Artist, warnings);
                // Merging with the indexer lets a new-header key overwrite an earlier key of the
                // same name, such as fileClientId.
                foreach (KeyValuePair<string, object> kvp in newRaw)
                    raw[kvp.Key] = kvp.Value;
                // A header id decoded as empty is not published, so the tag scan below still runs.
                if (!string.IsNullOrEmpty(legacyPatientId))
                    outputFields["TiffLegacyPatientId"] = legacyPatientId!;
                if (!string.IsNullOrEmpty(birthDate))
                    outputFields["TiffBirthDate"] = birthDate!;
            }

            // A birth-number-shaped value in any classical TIFF ASCII tag.
            if (tiff.TagOccurrences.Count > 0 && !outputFields.ContainsKey("TiffLegacyPatientId"))
            {
                // The first matching occurrence in reader order wins, and the loop stops there.
                foreach (ClassicTiffTagOccurrence occurrence in tiff.TagOccurrences)
                {
                    // Type 2 is the TIFF ASCII field type. Occurrences whose value was not read as
                    // a single scalar are skipped.
                    if (occurrence.ValueStatus != "scalar" ||
                        occurrence.Type != 2)
                        continue;

                    // NUL and space padding is trimmed from both ends before the shape test, so a
                    // tag padded with NULs still qualifies.
                    string? candidate = occurrence.Value?.ToString()?.Trim('\0', ' ');
                    if (!BirthNumberShape.Looks(candidate))
                        continue;

                    outputFields["TiffTagPatientId"] = candidate!;
                    raw["tagPatientIdTag"] = occurrence.Tag;
                    break;
                }
            }

            // Every occurrence is listed, but a value is copied only for scalar ones. The other
            // occurrences keep only their tag, IFD index, type, count and status.
            if (tiff.TagOccurrences.Count > 0)
            {
                raw["rawTagOccurrences"] = tiff.TagOccurrences.Select(occurrence =>
                {
                    var entry = new Dictionary<string, object?>(StringComparer.Ordinal)
                    {
                        ["tag"] = occurrence.Tag,
                        ["ifdIndex"] = occurrence.IfdIndex,
                        ["type"] = occurrence.Type,
                        ["count"] = occurrence.Count,
                        ["valueStatus"] = occurrence.ValueStatus,
                    };
                    if (occurrence.ValueStatus == "scalar")
                        entry["value"] = occurrence.Value;
                    return entry;
                }).ToList();
            }

            // Output fields can hold file-name, legacy-header, birth-date and tag-derived ids side
            // by side. This method never chooses between them.
            return new MetadataExtractionResult(SourceName, outputFields, raw, warnings);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception)
        {
            // Partial results built before the failure are discarded, and only the warnings are
            // returned.
            warnings.Add("TIFF metadata extraction failed; details redacted.");
            return new MetadataExtractionResult(SourceName,
                new Dictionary<string, string>(StringComparer.Ordinal),
                new Dictionary<string, object>(StringComparer.Ordinal),
                warnings);
        }
    }

    /// <summary>
    /// Decodes the old-style block field by field. Bytes beyond the block's end read as 0 and
    /// slices read as empty, so a short block still yields every key.
    /// </summary>
    private Dictionary<string, object> InterpretOldHeader(byte[] block, List<string> warnings)
    {
        var raw = new Dictionary<string, object>(StringComparer.Ordinal);

        // 232 bytes is the size this method checks for. A shorter block only adds a warning, and
        // decoding continues.
        if (block.Length < 232)
            warnings.Add("VixWin old-style header is truncated; details redacted.");

        // The code page is detected from the notes bytes alone and then used to decode those same
        // bytes.
        byte[] notesRaw = Slice(block, OldNotesOffset, OldNotesLength);
        var detection = TextCodePageDetector.Detect(notesRaw, MetadataTextEncoding.Current);

        raw["toothId"] = ReadByte(block, OldToothId);
        raw["notes"] = DecodeLegacy(notesRaw, detection.CodePage);
        raw["textCodePage"] = new Dictionary<string, object?>(StringComparer.Ordinal)
        {
            ["codePage"] = detection.CodePage,
            ["encoding"] = detection.EncodingName,
            ["source"] = detection.Source,
            ["evidence"] = detection.Evidence,
        };

        raw["fileFormat"] = ReadByte(block, OldFileFormat);
        raw["imageType"] = ReadByte(block, OldImageType);
        // Bytes 210 to 213, little-endian. The value is 0 if the block ends before byte 214.
        raw["resolution"] = ReadU32(block, OldResolution, littleEndian: true);
        raw["gamma"] = ReadByte(block, OldGamma);
        // Brightness is signed, so a stored 0xFF reads as -1. Contrast and gamma are unsigned.
        raw["brightness"] = ReadSByte(block, OldBrightness);
        raw["contrast"] = ReadByte(block, OldContrast);

        return raw;
    }

    /// <summary>
    /// Returns (legacyPatientId, birthDate, rawDictionary) for the
    /// 512-byte new-style header.
    /// </summary>
    private (string? legacyPatientId, string? birthDate, Dictionary<string, object> raw) InterpretNewHeader(
        byte[] block,
        List<string> warnings)
    {
        var raw = new Dictionary<string, object>(StringComparer.Ordinal);

        // 512 bytes are needed to reach the final byte. Shorter blocks still decode every field
        // that fits.
        if (block.Length < NewFinalByteOffset + 1)
            warnings.Add("VixWin new-style header is truncated; details redacted.");

        // Codepage is auto-detected rather than hardcoded.
        TextCodePageDetector.Detection detection = DetectHeaderCodePage(block);

        // Names and provider are cut at the first NUL and decoded with the one code page detected
        // across all three fields.
        string surname = DecodeText(block, NewLastNameOffset, NewFirstNameOffset, detection.CodePage);
        string givenName = DecodeText(block, NewFirstNameOffset, NewFirstNameOffset, detection.CodePage);
        string legacyPatientId = DecodeText(block, NewLegacyPatientIdOffset, 6, detection.CodePage);
        // The birth date ignores the detected code page and is read as ASCII.
        string birthDate = DecodeBirthDate(
            block,
            NewBirthDateOffset,
            8,
            warnings);
        string provider = DecodeText(block, NewProviderOffset, 65, detection.CodePage);
        string? timestamp = DecodeTimestamp(block, warnings);

        // The marker is kept both as decoded text for raw output and as a numeric byte for the
        // layout test.
        string recordMarkerRaw = DecodeText(block, NewRecordMarkerOffset, 1, detection.CodePage);
        int recordMarker = ReadByte(block, NewRecordMarkerOffset);
        bool signaturePresent = HasLfSignature(block);
        int finalByte = ReadByte(block, NewFinalByteOffset);

        // Missing signature and a wrong final byte are reported separately, but either one alone
        // makes the layout candidate.
        if (!signaturePresent)
            warnings.Add("VixWin new-style header has no L\\F signature; details redacted.");
        if (finalByte != ExpectedFinalByte)
            warnings.Add("VixWin new-style header does not end with the expected byte; details redacted.");

        // "recognized" needs the marker, the signature, the final byte and a valid
        // timestamp all to agree.
        string layout = recordMarker == RecognizedRecordMarker
                        && signaturePresent
                        && finalByte == ExpectedFinalByte
                        && timestamp != null
            ? "recognized"
            : "candidate";

        raw["surname"] = surname;
        raw["givenName"] = givenName;
        raw["legacyPatientId"] = legacyPatientId;
        raw["birthDate"] = birthDate;
        raw["provider"] = provider;
        raw["timestamp"] = timestamp;
        raw["recordMarker"] = recordMarkerRaw;
        raw["layout"] = layout;
        raw["textCodePage"] = new Dictionary<string, object?>(StringComparer.Ordinal)
        {
            ["codePage"] = detection.CodePage,
            ["encoding"] = detection.EncodingName,
            ["source"] = detection.Source,
            ["evidence"] = detection.Evidence,
        };

        // Byte-level provenance is computed from the same block and code page, then extended with
        // flags saying which parsed fields produced a value.
        Dictionary<string, object> provenance = DescribeHeader(block, detection.CodePage);
        provenance["parse"] = new Dictionary<string, object?>(StringComparer.Ordinal)
        {
            ["birthDate"] = !string.IsNullOrEmpty(birthDate),
            ["timestamp"] = timestamp != null,
        };
        raw["provenance"] = provenance;

        return (legacyPatientId, birthDate, raw);
    }

    /// <summary>
    /// Returns the timestamp reformatted as ISO-like local text, or null with a warning. A
    /// yyyyMMddHHmmss string maps to yyyy-MM-ddTHH:mm:ss.
    /// </summary>
    private static string? DecodeTimestamp(byte[] block, List<string> warnings)
    {
        string raw = DecodeAscii(Slice(block, NewTimestampOffset, 14));

        // A block too short for the field yields an empty string here, which fails the length
        // check. Embedded NULs or spaces fail the digit check.
        if (raw.Length != 14 || !raw.All(char.IsDigit))
        {
            warnings.Add("VixWin timestamp is not yyyyMMddHHmmss; details redacted.");
            return null;
        }

        // Fourteen digits can still name an impossible month, day or hour. For example, month 13
        // fails here with its own warning.
        if (!DateTime.TryParseExact(
                raw,
                "yyyyMMddHHmmss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime timestamp))
        {
            warnings.Add("VixWin timestamp is not a valid date and time; details redacted.");
            return null;
        }

        return timestamp.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The signature is the three bytes L, backslash, F at offsets 356 to 358. A block too short to
    /// hold them gives an empty slice and false.
    /// </summary>
    private static bool HasLfSignature(byte[] block)
    {
        byte[] signature = Slice(block, NewLfSignatureOffset, 3);
        return signature.Length == 3
               && signature[0] == (byte)'L'
               && signature[1] == (byte)'\\'
               && signature[2] == (byte)'F';
    }

    /// <summary>
    /// The client ID is the file name without its extension and without the
    /// trailing two-character image index.
    /// </summary>
    private static string? ReadClientIdFromFileName(string fileName)
    {
        // Only the last path segment is used, and only its final extension is removed.
        string nameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
        // At least three characters are needed before splitting. Shorter names give no id.
        if (nameWithoutExtension.Length < 3)
            return null;

        // The trailing two characters are the image index, not part of the client ID.
        string imageIndex = nameWithoutExtension[^2..];
        // For example, 1234567801.tif has index 01 and client id 12345678. An index containing
        // punctuation or non-ASCII letters rejects the whole name.
        if (!imageIndex.All(char.IsAsciiLetterOrDigit))
            return null;

        string clientId = nameWithoutExtension[..^2];
        // The remaining id must be at least three characters and contain an ASCII digit. This
        // rejects purely alphabetic names such as ScanA01.
        if (clientId.Length < 3 || !clientId.Any(char.IsAsciiDigit))
            return null;

        return clientId;
    }

    /// <summary>
    /// Returns yyyy-MM-dd for a valid eight-digit date. An empty field gives an empty string
    /// without a warning.
    /// </summary>
    private static string DecodeBirthDate(
        byte[] block,
        int offset,
        int length,
        List<string> warnings)
    {
        string raw = DecodeAscii(Slice(block, offset, length));

        // NULs are removed anywhere in the field, not just at the end, before trimming.
        raw = raw.Replace("\0", string.Empty, StringComparison.Ordinal).Trim();

        if (raw.Length == 0)
            return string.Empty;

        if (raw.Length == 8 && raw.All(char.IsDigit))
        {
            string year = raw[..4];
            string month = raw[4..6];
            string day = raw[6..8];
            // DateTime.TryParse rejects impossible dates such as day 32.
            if (DateTime.TryParse($"{year}-{month}-{day}", out DateTime date))
                return date.ToString("yyyy-MM-dd");

            warnings.Add("VixWin birth date is invalid; details redacted.");
            // Eight digits that do not form a real date are returned unchanged. The parse flag in
            // provenance then still reads true.
            return raw;
        }

        // Any other shape, such as fewer digits or separators, is dropped with a warning.
        warnings.Add("VixWin birth date is not yyyyMMdd; details redacted.");
        return string.Empty;
    }

    /// <summary>
    /// Per-field offset/length/codepage plus an unmapped-region summary.
    /// </summary>
    private static Dictionary<string, object> DescribeHeader(byte[] block, int codePage)
    {
        // Each field entry is built from NewHeaderFields, so the provenance lists the same names
        // the table lists.
        var fields = new Dictionary<string, object>(StringComparer.Ordinal);
        foreach ((string name, int offset, int length) in NewHeaderFields)
            fields[name] = DescribeField(block, offset, length, codePage);

        return new Dictionary<string, object>(StringComparer.Ordinal)
        {
            ["headerLength"] = block.Length,
            ["fields"] = fields,
            ["lfSignature"] = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["offset"] = NewLfSignatureOffset,
                ["length"] = 3,
                ["present"] = HasLfSignature(block),
            },
            ["trailingRegion"] = DescribeRegion(block, NewTrailingRegionOffset, NewTrailingRegionLength),
            ["finalByte"] = new Dictionary<string, object?>(StringComparer.Ordinal)
            {
                ["offset"] = NewFinalByteOffset,
                ["expected"] = ExpectedFinalByte,
                ["actual"] = block.Length > NewFinalByteOffset ? block[NewFinalByteOffset] : null,
            },
            ["unmappedRegions"] = DescribeUnmappedRegions(block),
        };
    }

    /// <summary>
    /// Reports a field's content length up to its first NUL, whether a NUL was found, and how many
    /// high bytes precede it. A block too short for the field yields an empty slice and reports
    /// length 0 content.
    /// </summary>
    private static Dictionary<string, object> DescribeField(byte[] block, int offset, int length, int codePage)
    {
        byte[] slice = Slice(block, offset, length);
        // For example, a 31-byte name slice holding two letters then NULs gives terminator 2,
        // contentLength 2 and terminated true. With no NUL, contentLength is the full width.
        int terminator = Array.IndexOf(slice, (byte)0);
        int contentLength = terminator >= 0 ? terminator : slice.Length;

        // Count bytes ≥0x80 among the content bytes only, not the padding.
        int nonAsciiByteCount = 0;
        for (int i = 0; i < contentLength; i++)
        {
            if (slice[i] >= 128)
                nonAsciiByteCount++;
        }

        return new Dictionary<string, object>(StringComparer.Ordinal)
        {
            ["offset"] = offset,
            ["length"] = length,
            ["contentLength"] = contentLength,
            ["terminated"] = terminator >= 0,
            ["nonAsciiByteCount"] = nonAsciiByteCount,
            ["codePage"] = codePage,
        };
    }

    /// <summary>
    /// Counts non-zero bytes in a fixed span. A span past the block's end slices to empty and
    /// reports zeroFilled true.
    /// </summary>
    private static Dictionary<string, object> DescribeRegion(byte[] block, int offset, int length)
    {
        byte[] slice = Slice(block, offset, length);
        int nonZeroByteCount = 0;
        foreach (byte b in slice)
        {
            if (b != 0)
                nonZeroByteCount++;
        }

        return new Dictionary<string, object>(StringComparer.Ordinal)
        {
            ["offset"] = offset,
            ["length"] = length,
            ["nonZeroByteCount"] = nonZeroByteCount,
            ["zeroFilled"] = nonZeroByteCount == 0,
        };
    }

    /// <summary>
    /// Runs of bytes no named field covers that contain at least one non-zero byte.
    /// </summary>
    private static List<Dictionary<string, object?>> DescribeUnmappedRegions(byte[] block)
    {
        var regions = new List<Dictionary<string, object?>>();
        // Only the first 512 bytes are examined, even when the Artist block is longer.
        int length = Math.Min(block.Length, 512);
        if (length <= 0)
            return regions;

        // Marks every byte that some NewHeaderFields entry spans. For a full header, the uncovered
        // runs are 77 to 255, 335 to 355 and 359 to 510.
        var covered = new bool[length];
        foreach ((string _, int offset, int fieldLength) in NewHeaderFields)
        {
            int start = offset;
            for (int i = start; i < start + fieldLength && i < length; i++)
            {
                if (i >= 0)
                    covered[i] = true;
            }
        }

        // runStart of -1 means no run is open. The loop runs to i == length so that a run reaching
        // the block's end is still closed and reported.
        int runStart = -1;
        int runNonZeroCount = 0;
        for (int i = 0; i <= length; i++)
        {
            bool inRun = i < length && !covered[i];
            if (inRun)
            {
                if (runStart < 0)
                {
                    runStart = i;
                    runNonZeroCount = 0;
                }
                if (block[i] != 0)
                    runNonZeroCount++;
            }
            else if (runStart >= 0)
            {
                // All-zero runs are dropped, and once the cap is reached later runs are skipped.
                if (runNonZeroCount > 0 && regions.Count < MaxUnmappedRegions)
                {
                    regions.Add(new Dictionary<string, object?>(StringComparer.Ordinal)
                    {
                        ["offset"] = runStart,
                        ["length"] = i - runStart,
                        ["nonZeroByteCount"] = runNonZeroCount,
                    });
                }
                runStart = -1;
            }
        }
        return regions;
    }

    /// <summary>
    /// One detection across all of the free-text header fields at once.
    /// </summary>
    private static TextCodePageDetector.Detection DetectHeaderCodePage(byte[] block)
    {
        // Non-zero bytes of the two name fields and the provider are concatenated for one
        // code-page detection. The spaces keep field boundaries visible to the detector.
        var combined = new List<byte>();
        foreach ((int offset, int length) in new[]
                 {
                     (NewLastNameOffset, NewFirstNameOffset),
                     (NewFirstNameOffset, NewFirstNameOffset),
                     (NewProviderOffset, 65),
                 })
        {
            // A field beyond the block's end slices to empty and contributes only its separator.
            byte[] raw = Slice(block, offset, length);
            foreach (byte b in raw)
            {
                if (b != 0)
                    combined.Add(b);
            }
            // A separator between fields, so one field's bytes don't look like a
            // continuation of the next one.
            combined.Add(0x20);
        }

        return TextCodePageDetector.Detect(combined.ToArray(), MetadataTextEncoding.Current);
    }

    /// <summary>
    /// Decodes up to the first NUL with the given code page. Out-of-range fields decode to an empty
    /// string.
    /// </summary>
    private static string DecodeText(byte[] block, int offset, int length, int codePage)
    {
        byte[] raw = Slice(block, offset, length);
        int terminator = Array.IndexOf(raw, (byte)0);
        return DecodeLegacy(terminator >= 0 ? raw[..terminator] : raw, codePage);
    }

    /// <summary>
    /// Returns either the full requested span or an empty array, never a partial slice. Every
    /// caller depends on that all-or-nothing result for its length checks.
    /// </summary>
    private static byte[] Slice(byte[] block, int offset, int length)
    {
        if (offset < 0 || offset + length > block.Length)
            return [];
        byte[] result = new byte[length];
        Array.Copy(block, offset, result, 0, length);
        return result;
    }

    private static string DecodeAscii(byte[] raw)
    {
        return DecodeTextCore(raw, Encoding.ASCII);
    }

    private static string DecodeLegacy(byte[] raw, int codePage)
    {
        return DecodeTextCore(raw, MetadataTextEncoding.Resolve(codePage));
    }

    private static Encoding GetLegacyEncoding()
    {
        return MetadataTextEncoding.Resolve(MetadataTextEncoding.Current);
    }

    /// <summary>
    /// A decoder exception, from a strict Encoding for example, turns into an empty string instead
    /// of aborting the header.
    /// </summary>
    private static string DecodeTextCore(byte[] raw, Encoding enc)
    {
        try
        {
            return enc.GetString(raw);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Out-of-range offsets read as 0, so absent fields look like zero bytes rather than failing.
    /// </summary>
    private static int ReadByte(byte[] block, int offset)
    {
        if (offset < 0 || offset >= block.Length)
            return 0;
        return block[offset];
    }

    /// <summary>
    /// The unchecked cast reinterprets the byte as two's complement, for example 0x80 to -128.
    /// </summary>
    private static int ReadSByte(byte[] block, int offset)
    {
        if (offset < 0 || offset >= block.Length)
            return 0;
        return unchecked((sbyte)block[offset]);
    }

    private static uint ReadU32(byte[] block, int offset, bool littleEndian)
    {
        // Written as offset > Length - 4 to test the four-byte window. Any block shorter than
        // offset plus four returns 0.
        if (offset < 0 || offset > block.Length - 4)
            return 0;
        if (!littleEndian)
            return BinaryPrimitives.ReadUInt32BigEndian(block.AsSpan(offset, 4));
        return BinaryPrimitives.ReadUInt32LittleEndian(block.AsSpan(offset, 4));
    }
}
