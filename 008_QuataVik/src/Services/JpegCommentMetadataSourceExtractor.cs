/*
 * Pulls text from a JPEG's comment and APP1 segments and searches it for a person name and a
 * patient id. TryExtractAsync first rejects file names without a JPEG extension, reads at most 256
 * KiB, and requires the FF D8 start before walking the marker segments. AppendPrintable splits
 * each COM or APP1 payload into printable runs, and AppendRun decodes runs of four or more bytes
 * using a detected code page. The joined texts go into metadata, and the PersonName regex plus the
 * DigitRun and BirthNumberShape checks fill the requested map. It returns null whenever the file
 * is skipped, unreadable, not a JPEG by content, or yields no text.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

// Content-only offline JPEG boundary.
//
// This extractor reads only the first 256 KiB of the selected file as a streamed local
// segment. It decodes no pixel data and emits only comment/EXIF text keys plus a
// person-name match and a birth-number-shaped patient id. Source name: "jpeg".
// Requested metadata values: patient name and patient id when found.
internal sealed class JpegCommentMetadataSourceExtractor : IMetadataSourceExtractor
{
    private const string Source = "jpeg";

    public int Order => 24;

    public string SourceName => Source;

    /// <summary>
    /// Only segments lying wholly inside this first 256 KiB are read; a segment that extends past
    /// it ends the walk.
    /// </summary>
    private const int PrefixLength = 256 * 1024;
    /// <summary>
    /// Caps each of the comment and EXIF builders separately; AppendPrintable shows how the cap is
    /// checked.
    /// </summary>
    private const int MaxTextLength = 4096;
    private const byte MarkerPrefix = 0xFF;
    private const byte StartOfImage = 0xD8;
    private const byte EndOfImage = 0xD9;
    private const byte Comment = 0xFE;
    private const byte App1 = 0xE1;

    /// <summary>
    /// Matches a surname, an optional second part joined by a space, tab or hyphen, a comma, and
    /// then a capitalised given name, as in Doe-Smith, Jane. The separators exclude newlines, so a
    /// match cannot span two decoded runs.
    /// </summary>
    private static readonly Regex PersonName = new(
        @"\p{Lu}[\p{L}]{1,}(?:[\t \-]\p{Lu}?[\p{L}]*)?[\t ]*,[\t ]*\p{Lu}[\p{L}]+",
        RegexOptions.CultureInvariant);
    /// <summary>
    /// The lookarounds require the run to stand alone: in 1234567890 all ten digits match, while an
    /// 11-digit run matches nothing.
    /// </summary>
    private static readonly Regex DigitRun = new(
        @"(?<!\d)(\d{9,10})(?!\d)",
        RegexOptions.CultureInvariant);

    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        // Delegates with an empty selector list.
        return TryExtractAsync(fileName, Array.Empty<ExternalDataPairingV2SelectorSettings>(), token);
    }

    public Task<MetadataExtractionResult?> TryExtractAsync(
        string fileName,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
        CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        // The extension check comes first, so non-JPEG names cost no file access.
        if (!IsJpegName(fileName))
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        byte[] prefix;
        try
        {
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            var readCount = (int)Math.Min(stream.Length, PrefixLength);
            prefix = new byte[readCount];
            var totalRead = 0;
            while (totalRead < readCount)
            {
                // Cancellation is checked before each read, and the first catch below rethrows
                // only cancellation raised by this token.
                token.ThrowIfCancellationRequested();
                var read = stream.Read(prefix, totalRead, readCount - totalRead);
                if (read == 0)
                {
                    break;
                }
                totalRead += read;
            }
            if (totalRead != readCount)
            {
                Array.Resize(ref prefix, totalRead);
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception)
        {
            // Any other open or read failure yields null instead of a warning.
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        if (prefix.Length < 4 || prefix[0] != 0xFF || prefix[1] != StartOfImage)
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        var commentText = new StringBuilder();
        var exifText = new StringBuilder();
        var offset = 2;
        // Each step needs the marker byte pair and a 2-byte length. For example, at offset 2 the
        // bytes FF FE 00 10 give length 16, which counts the length bytes themselves, so the
        // payload is 14 bytes from offset 6 and the next marker is read at offset 20.
        while (offset + 4 <= prefix.Length)
        {
            // A non-FF byte where a marker is expected means the segment structure is lost; the
            // walk stops but keeps the text already gathered.
            if (prefix[offset] != MarkerPrefix)
            {
                break;
            }

            var markerCode = prefix[offset + 1];
            if (markerCode == EndOfImage || markerCode == 0xDA)
            {
                break;
            }

            var segmentLength = System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(
                prefix.AsSpan(offset + 2, 2));
            // A length below 2 would make the payload length negative, and a segment running past
            // the buffer end cannot be sliced, so either case ends the walk.
            if (segmentLength < 2 || offset + 2 + segmentLength > prefix.Length)
            {
                break;
            }

            var payload = prefix.AsSpan(offset + 4, segmentLength - 2);
            if (markerCode == Comment)
            {
                AppendPrintable(commentText, payload, MaxTextLength);
            }
            else if (markerCode == App1)
            {
                AppendPrintable(exifText, payload, MaxTextLength);
            }

            offset += 2 + segmentLength;
        }

        var comment = commentText.ToString().Trim();
        var exif = exifText.ToString().Trim();
        if (comment.Length == 0 && exif.Length == 0)
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        var requested = new Dictionary<string, string>(StringComparer.Ordinal);
        var metadata = new Dictionary<string, object>(StringComparer.Ordinal);
        if (comment.Length > 0)
        {
            metadata["jpeg.comment"] = comment;
        }

        if (exif.Length > 0)
        {
            metadata["jpeg.exifText"] = exif;
        }

        // The newline separator keeps the last comment word and the first EXIF word from fusing
        // into one name or digit match.
        var combined = comment + "\n" + exif;
        var nameMatch = PersonName.Match(combined);
        if (nameMatch.Success)
        {
            requested["jpeg.patientName"] = nameMatch.Value.Trim();
        }

        // Only the first 9-10 digit run that BirthNumberShape accepts is kept; later candidates
        // are ignored.
        foreach (Match digits in DigitRun.Matches(combined))
        {
            if (!BirthNumberShape.Looks(digits.Value))
            {
                continue;
            }

            requested["jpeg.patientId"] = digits.Value;
            break;
        }

        return Task.FromResult<MetadataExtractionResult?>(
            new MetadataExtractionResult(Source, requested, metadata, Array.Empty<string>()));
    }

    private static bool IsJpegName(string fileName)
    {
        var extension = System.IO.Path.GetExtension(fileName);
        return extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
               || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
               || extension.Equals(".jpe", StringComparison.OrdinalIgnoreCase)
               || extension.Equals(".jif", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Bytes below 0x20 and the 0x7F byte split runs, while bytes from 0x80 up are kept so that
    /// legacy code-page letters survive to decoding. The limit is checked before each byte, so the
    /// last appended run may carry the text past it.
    /// </summary>
    private static void AppendPrintable(StringBuilder builder, ReadOnlySpan<byte> payload, int limit)
    {
        var buffer = new List<byte>(payload.Length);
        foreach (var b in payload)
        {
            if (builder.Length >= limit)
            {
                return;
            }

            if (b >= 0x20 && b != 0x7F)
            {
                buffer.Add(b);
            }
            else
            {
                // End of a printable run; decode it and reset the buffer.
                AppendRun(builder, buffer);
                buffer.Clear();
            }
        }

        // Flushes a run that reaches the end of the payload without a terminating control byte.
        AppendRun(builder, buffer);
    }

    private static void AppendRun(StringBuilder builder, List<byte> run)
    {
        // Runs under four bytes are dropped, which discards short binary fragments between control
        // bytes.
        if (run.Count < 4)
        {
            return;
        }

        // Detect whether the run carries a legacy code page (e.g. a Czech EXIF comment
        // stored in Windows-1250) and decode accordingly before it reaches the text buffer.
        var data = run.ToArray();
        var detection = TextCodePageDetector.Detect(data, 1250);
        builder.Append(MetadataTextEncoding.Resolve(detection.CodePage).GetString(data));
        // Each run ends with a newline, which the PersonName pattern cannot cross.
        builder.Append('\n');
    }
}
