/*
 * Reads a text export of at most 65536 bytes, detects its code page, and walks its INI-like lines,
 * storing each usable key under its section in a metadata dictionary. Keys from the Patient file
 * section are stored bare and keys from other sections as Section.KEY. Afterwards NOM, PRENOM,
 * SECU and DATE are copied into an identifiers dictionary. TryExtractAsync wraps the synchronous
 * Extract, which returns null for a wrong extension or a missing Patient file section. Any
 * non-cancellation failure becomes a one-warning result with empty dictionaries, while line and
 * entry limits stop parsing early with a warning and keep what was gathered.
 */
using System.Globalization;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Extractor for Carestream FileData text exports (<c>*.txt</c>)
/// with INI-like sections: <c>[Patient file]</c> with <c>NOM=…</c> (surname),
/// <c>PRENOM=…</c> (first name), <c>SECU=…</c> (birth number) and <c>DATE=YYYYMMDD</c>.
/// A <c>[Patient file]</c> section must be present; keys of other sections are kept as
/// nested <c>Section.KEY</c> metadata. The text code page is detected and recorded.
/// Reads are line-, entry- and byte-bounded; extraction failures never surface document
/// content in their diagnostics.
/// </summary>
internal sealed class CarestreamFileDataMetadataSourceExtractor : IMetadataSourceExtractor
{
    internal const int MaxDocumentBytes = 65536;
    private const int MaxLineCount = 2048;
    private const int MaxEntryCount = 128;
    private const int MaxKeyLength = 32;
    private const string Source = "filedata";
    internal const string PatientFileSection = "Patient file";

    public int Order => 16;
    public string SourceName => Source;

    public Task<MetadataExtractionResult> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        try
        {
            return Task.FromResult(Extract(fileName, token));
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Only cancellation of this token is rethrown; any other OperationCanceledException
            // falls through to the general catch and becomes a warning.
            throw;
        }
        catch (Exception)
        {
            return Task.FromResult(WarningResult("FileData extraction failed; details redacted."));
        }
    }

    private static MetadataExtractionResult? Extract(string fileName, CancellationToken token)
    {
        // The extension check ignores case, so ".TXT" is accepted; any other extension returns
        // null without opening the file.
        if (!string.Equals(Path.GetExtension(fileName), ".txt", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // The buffer is one byte larger than the limit, so an oversized file shows up as a full
        // buffer without being read to its end; a 70000-byte file stops at 65537 bytes and is
        // rejected below, while a 65536-byte file reads fully and then hits read == 0.
        byte[] buffer = new byte[MaxDocumentBytes + 1];
        int length = 0;
        try
        {
            using FileStream stream = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            while (length < buffer.Length)
            {
                token.ThrowIfCancellationRequested();
                // Read may return fewer bytes than asked, so the loop keeps appending at length
                // until the buffer is full or the stream ends.
                int read = stream.Read(buffer, length, buffer.Length - length);
                if (read == 0)
                {
                    break;
                }
                length += read;
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception)
        {
            return WarningResult("FileData document could not be read; details redacted.");
        }

        if (length > MaxDocumentBytes)
        {
            return WarningResult("FileData document exceeds the raw-byte limit; metadata omitted.");
        }

        TextCodePageDetector.Detection detection = TextCodePageDetector.Detect(
            buffer.AsSpan(0, length),
            MetadataTextEncoding.Current);
        string document = MetadataTextEncoding.Resolve(detection.CodePage).GetString(buffer, 0, length);
        // A byte order mark left by decoding would otherwise stay at the start of the first line,
        // and Trim does not remove U+FEFF, so a leading [Patient file] header would not be
        // recognised.
        if (document.Length > 0 && document[0] == '\uFEFF')
        {
            document = document[1..];
        }

        Dictionary<string, object?> metadata = new(StringComparer.Ordinal)
        {
            ["textCodePage"] = new Dictionary<string, object?>
            {
                ["codePage"] = detection.CodePage,
                ["encoding"] = detection.EncodingName,
                ["source"] = detection.Source,
                ["evidence"] = detection.Evidence
            }
        };
        Dictionary<string, string> identifiers = new(StringComparer.Ordinal);
        List<string> warnings = [];
        // Splitting on '\n' alone leaves a trailing '\r' on CRLF lines, which the Trim below
        // removes.
        string[] lines = document.Split('\n');
        // Blank and comment lines count toward the 2048-line limit, and lines past it are never
        // looked at.
        int limit = Math.Min(lines.Length, MaxLineCount);
        if (lines.Length > MaxLineCount)
        {
            warnings.Add("FileData line count exceeds the limit; remaining lines omitted.");
        }

        string? section = null;
        bool patientSectionSeen = false;
        int entries = 0;
        for (int index = 0; index < limit; index++)
        {
            token.ThrowIfCancellationRequested();
            string line = lines[index].Trim();
            if (line.Length == 0 || line[0] == '#' || line[0] == ';')
            {
                continue;
            }

            // A header needs brackets at both ends; its name is trimmed and compared ignoring
            // case, so "[ PATIENT FILE ]" also marks the section as seen.
            if (line[0] == '[' && line[^1] == ']')
            {
                section = line[1..^1].Trim();
                if (string.Equals(section, PatientFileSection, StringComparison.OrdinalIgnoreCase))
                {
                    patientSectionSeen = true;
                }
                continue;
            }

            int equals = line.IndexOf('=');
            // equals <= 0 skips lines with no '=' (-1) or an empty key (0), and pairs that appear
            // before any header are dropped.
            if (equals <= 0 || section == null)
            {
                continue;
            }
            string key = line[..equals].Trim();
            // Only the first '=' splits, so "NOM=A=B" gives key NOM and value "A=B".
            string value = line[(equals + 1)..].Trim();
            if (!IsUsableKey(key) || value.Length == 0)
            {
                continue;
            }
            // Only usable entries are counted, duplicates included; the 129th one ends the loop,
            // so the first 128 are kept and a repeated key keeps its last value.
            entries++;
            if (entries > MaxEntryCount)
            {
                warnings.Add("FileData entry count exceeds the limit; remaining entries omitted.");
                break;
            }
            // For example "KEY=1" under [Patient file] is stored as "KEY", while under [Study] it
            // is stored as "Study.KEY".
            string entryKey = string.Equals(section, PatientFileSection, StringComparison.OrdinalIgnoreCase)
                ? key
                : section + "." + key;
            metadata[entryKey] = value;
        }

        // The section only has to appear; a Patient file header with no entries still yields a
        // result.
        if (!patientSectionSeen)
        {
            return null;
        }

        // Lookups are ordinal and case-sensitive, so a lowercase "nom" key fills no LastName.
        AddCandidate(identifiers, metadata, "NOM", "LastName");
        AddCandidate(identifiers, metadata, "PRENOM", "FirstName");
        AddCandidate(identifiers, metadata, "SECU", "BirthNumber");
        // DATE is only found bare when it came from the Patient file section; its normalized form
        // goes to both metadata and identifiers.
        if (metadata.TryGetValue("DATE", out object? dateRaw)
            && dateRaw is string rawDate)
        {
            string normalized = NormalizeDate(rawDate);
            metadata["birthDate"] = normalized;
            identifiers["BirthDate"] = normalized;
        }

        return new MetadataExtractionResult(
            Source,
            identifiers,
            metadata,
            warnings);
    }

    private static void AddCandidate(
        IDictionary<string, string> identifiers,
        IReadOnlyDictionary<string, object?> metadata,
        string metadataKey,
        string candidateKey)
    {
        // Non-string values such as the textCodePage dictionary and blank strings are skipped;
        // stored identifiers are trimmed.
        if (metadata.TryGetValue(metadataKey, out object? value)
            && value is string text
            && !string.IsNullOrWhiteSpace(text))
        {
            identifiers[candidateKey] = text.Trim();
        }
    }

    /// <summary>
    /// "19850317" becomes "1985-03-17"; anything not exactly eight characters or not a real date,
    /// such as "19851345", is returned trimmed but otherwise unchanged.
    /// </summary>
    private static string NormalizeDate(string value)
    {
        string trimmed = value.Trim();
        if (trimmed.Length == 8
            && DateTime.TryParseExact(
                trimmed,
                "yyyyMMdd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime date))
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        return trimmed;
    }

    /// <summary>
    /// Accepts 1 to 32 characters of letters, digits (including non-ASCII ones), '-', '.' and '_';
    /// "PATIENT ID" fails on its space.
    /// </summary>
    private static bool IsUsableKey(string key)
    {
        if (key.Length > MaxKeyLength || key.Length == 0)
        {
            return false;
        }
        foreach (char ch in key)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '-' && ch != '.' && ch != '_')
            {
                return false;
            }
        }
        return true;
    }

    private static MetadataExtractionResult WarningResult(string warning) =>
        new(Source,
            new Dictionary<string, string>(StringComparer.Ordinal),
            new Dictionary<string, object?>(StringComparer.Ordinal),
            new[] { warning });
}
