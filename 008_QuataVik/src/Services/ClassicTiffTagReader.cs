/*
 * Scans a classic TIFF file's chain of image file directories and returns its raw tag occurrences,
 * the ImageDescription and Artist payloads from the first directory, and a list of warnings. Read
 * checks the byte-order mark and magic number, then follows each directory's next-offset link
 * under limits on directory count, entry count and cycles. ReadOccurrence decodes each entry,
 * using GetPayloadStatus and ReadPayload to size and locate its data. The two header tags are read
 * again as raw bytes into HeaderAccumulator instances. Every read goes through ReadExact on one
 * shared stream, so each step sets the stream position itself.
 */
using System.Buffers.Binary;
using System.Text;

namespace QuataVik.Services;

internal static class ClassicTiffTagReader
{
    private const ushort ImageDescriptionTag = 270;
    private const ushort ArtistTag = 315;
    /// <summary>
    /// Limits: at most 4096 entries per directory, 32 directories and 16 recorded occurrences in
    /// total. ASCII data is capped at 4096 bytes per tag, and other tag data and the combined
    /// header payloads at 16777216 bytes.
    /// </summary>
    private const int MaxEntriesPerIfd = 4096;
    private const int MaxIfdCount = 32;
    private const int MaxOccurrences = 16;
    private const int MaxAsciiBytes = 4096;
    private const int MaxVixWinTagBytes = 16777216;
    /// <summary>
    /// Status labels stored on occurrences. The helpers use the separate literal "ok" for success,
    /// which never ends up on a stored occurrence.
    /// </summary>
    private const string ScalarStatus = "scalar";
    private const string MultipleStatus = "multiple";
    private const string UnsupportedStatus = "unsupported";
    private const string InvalidStatus = "invalid";
    private const string OversizedStatus = "oversized";
    private const string OutOfBoundsStatus = "outOfBounds";
    private const string TruncatedStatus = "truncated";
    private const string EmptyStatus = "empty";

    /// <summary>
    /// Byte width of one value for each TIFF field type code; for example 3, a 16-bit short, is 2
    /// and 5, an unsigned rational, is 8. A type missing from this table is reported as
    /// unsupported.
    /// </summary>
    private static readonly IReadOnlyDictionary<ushort, int> TypeSizes =
        new Dictionary<ushort, int>
        {
            [1] = 1,
            [2] = 1,
            [3] = 2,
            [4] = 4,
            [5] = 8,
            [6] = 1,
            [7] = 1,
            [8] = 2,
            [9] = 4,
            [10] = 8,
            [11] = 4,
            [12] = 8
        };

    /// <summary>
    /// Returns null when the header is neither classic nor big TIFF. Otherwise it returns a result
    /// whose warnings explain any point where the walk stopped early. Cancellation throws
    /// OperationCanceledException from any of the loops.
    /// </summary>
    public static ClassicTiffReadResult? Read(FileStream stream, CancellationToken token)
    {
        if (stream.Length < 8)
            return null;

        // The header is always read from the start, whatever position the stream already had.
        stream.Position = 0;
        var header = new byte[8];
        if (ReadExact(stream, header, token) != header.Length)
            return null;

        // II marks little-endian and MM big-endian byte order; every later multi-byte read uses
        // this flag.
        bool littleEndian;
        if (header[0] == (byte)'I' && header[1] == (byte)'I')
            littleEndian = true;
        else if (header[0] == (byte)'M' && header[1] == (byte)'M')
            littleEndian = false;
        else
            return null;

        var magic = ReadU16(header, 2, littleEndian);
        // Magic 43 marks a BigTIFF file, which this reader does not walk; it gets a result with
        // the first flag set, no tags and no warnings.
        if (magic == 43)
            return new ClassicTiffReadResult(
                true,
                Array.Empty<ClassicTiffTagOccurrence>(),
                null,
                null,
                Array.Empty<string>());
        if (magic != 42)
            return null;

        var occurrences = new List<ClassicTiffTagOccurrence>();
        var warnings = new List<string>();
        var visited = new HashSet<uint>();
        var imageDescription = new HeaderAccumulator();
        var artist = new HeaderAccumulator();
        // A local function, so the early return inside the entry loop and the normal return build
        // the same result from the shared lists. A header value is withheld as null once its
        // accumulator has a conflict.
        ClassicTiffReadResult CreateResult() =>
            new(
                false,
                occurrences,
                imageDescription.HasConflicts ? null : imageDescription.Value,
                artist.HasConflicts ? null : artist.Value,
                warnings);
        // The header's last four bytes give the first directory offset. Zero ends the chain, so a
        // first offset of zero yields an empty result.
        var offset = ReadU32(header, 4, littleEndian);
        var ifdCount = 0;
        var occurrencesTruncated = false;
        var hiddenActiveEvidenceTruncated = false;
        var vixWinHeaderBytes = 0;

        while (offset != 0)
        {
            token.ThrowIfCancellationRequested();
            if (ifdCount >= MaxIfdCount)
            {
                warnings.Add("TIFF IFD chain exceeds the limit.");
                break;
            }

            // Each offset is recorded before it is processed, so a link back to any earlier
            // directory ends the walk instead of looping.
            if (!visited.Add(offset))
            {
                warnings.Add("TIFF IFD chain contains a cycle.");
                break;
            }

            // There must be room for the two-byte entry count. Unsigned 64-bit arithmetic keeps an
            // offset near uint.MaxValue from wrapping.
            if (offset + 2UL > (ulong)stream.Length)
            {
                warnings.Add("TIFF IFD offset is outside file bounds.");
                break;
            }

            stream.Position = offset;
            var countBuffer = new byte[2];
            if (ReadExact(stream, countBuffer, token) != countBuffer.Length)
            {
                warnings.Add("TIFF IFD entry count is unreadable.");
                break;
            }

            var entryCount = ReadU16(countBuffer, 0, littleEndian);
            if (entryCount > MaxEntriesPerIfd)
            {
                warnings.Add("TIFF IFD entry count exceeds the limit.");
                break;
            }

            // Entries are 12 bytes each and are followed by a four-byte next offset. For offset 8
            // and 10 entries the next offset sits at 8 + 2 + 120 = 130, so the file must be at
            // least 134 bytes long. Checking this first stops a short file before any entry is
            // read.
            var nextOffsetPosition = offset + 2UL + (ulong)entryCount * 12;
            if (nextOffsetPosition + 4 > (ulong)stream.Length)
            {
                warnings.Add("TIFF IFD entry is truncated.");
                break;
            }

            var entry = new byte[12];
            for (var i = 0; i < entryCount; i++)
            {
                token.ThrowIfCancellationRequested();
                // Recomputed for every entry because ReadOccurrence and ReadPayload move the
                // shared stream to out-of-line tag data.
                stream.Position = offset + 2 + i * 12;
                if (ReadExact(stream, entry, token) != entry.Length)
                {
                    warnings.Add("TIFF IFD entry is truncated.");
                    // A failed entry read returns at once with what was gathered, skipping the
                    // summary warnings added after the loop.
                    return CreateResult();
                }

                var tag = ReadU16(entry, 0, littleEndian);
                var dataType = ReadU16(entry, 2, littleEndian);
                // Only the first 16 entries across all directories are kept. A later entry just
                // sets flags, one of them when MetadataSourceBounds.IsActiveRawTiffTagIdentity
                // accepts its tag, directory index and type.
                if (occurrences.Count < MaxOccurrences)
                {
                    occurrences.Add(ReadOccurrence(stream, entry, ifdCount, littleEndian, token));
                }
                else
                {
                    occurrencesTruncated = true;
                    if (MetadataSourceBounds.IsActiveRawTiffTagIdentity(tag, ifdCount, dataType))
                        hiddenActiveEvidenceTruncated = true;
                }

                // Header tags count only in the first directory. Once a tag's accumulator is in
                // conflict, its later occurrences are not read at all.
                if (ifdCount == 0 && (tag == ImageDescriptionTag || tag == ArtistTag))
                {
                    var targetAccumulator = tag == ImageDescriptionTag
                        ? imageDescription
                        : artist;
                    if (!targetAccumulator.HasConflicts)
                    {
                        // Both header tags share one byte budget: if ImageDescription data took
                        // 100 bytes, an Artist payload may take at most 16777116 bytes before it
                        // is reported as oversized.
                        var maxHeaderBytes = MaxVixWinTagBytes - vixWinHeaderBytes;
                        var payload = ReadPayload(
                            stream,
                            entry,
                            littleEndian,
                            maxHeaderBytes,
                            token);
                        // Any read failure marks the tag as conflicting, so its value is dropped
                        // from the result and a warning names the cause.
                        if (payload.status != "ok")
                        {
                            targetAccumulator.MarkConflict();
                            warnings.Add(HeaderReadWarning(payload.status));
                        }
                        else
                        {
                            vixWinHeaderBytes += payload.payload!.Length;
                            targetAccumulator.Add(payload.payload);
                        }
                    }
                }
            }

            var nextOffsetBuffer = new byte[4];
            // After the entries, the stream returns to the next-offset slot located before the
            // loop.
            stream.Position = (long)nextOffsetPosition;
            if (ReadExact(stream, nextOffsetBuffer, token) != nextOffsetBuffer.Length)
            {
                warnings.Add("TIFF IFD entry is truncated.");
                break;
            }

            offset = ReadU32(nextOffsetBuffer, 0, littleEndian);
            // The counter rises with each link followed and becomes the directory index stored on
            // occurrences.
            ifdCount++;
        }

        // Summary warnings are added once after the walk, however many entries triggered them.
        if (occurrencesTruncated)
            warnings.Add("TIFF raw tag occurrences truncated by count limit.");
        if (hiddenActiveEvidenceTruncated)
            warnings.Add("Active selector evidence omitted by source bounds.");
        if (imageDescription.HasConflicts || artist.HasConflicts)
            warnings.Add("TIFF VixWin tag has conflicting occurrences; details redacted.");
        return CreateResult();
    }

    /// <summary>
    /// Decodes one 12-byte entry, with the checks in a fixed order: an unknown type wins over a
    /// zero count, and size or bounds failures win over the undefined-type and multiple-value
    /// cases. For example, type 3 with count 2 is 4 bytes, so it passes the size check and is then
    /// reported as multiple without its data being read.
    /// </summary>
    private static ClassicTiffTagOccurrence ReadOccurrence(
        FileStream stream,
        byte[] entry,
        int ifdIndex,
        bool littleEndian,
        CancellationToken token)
    {
        var tag = ReadU16(entry, 0, littleEndian);
        var dataType = ReadU16(entry, 2, littleEndian);
        var count = ReadU32(entry, 4, littleEndian);
        if (!TypeSizes.TryGetValue(dataType, out var typeSize))
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, UnsupportedStatus, null);
        if (count == 0)
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, EmptyStatus, null);

        // ASCII text is capped at 4096 bytes and every other type at 16777216.
        var maxPayload = dataType == 2 ? MaxAsciiBytes : MaxVixWinTagBytes;
        var payloadStatus = GetPayloadStatus(
            stream,
            entry,
            littleEndian,
            count,
            typeSize,
            maxPayload,
            out _,
            out _);
        if (payloadStatus != "ok")
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, payloadStatus, null);

        // Type 7 data is checked for size and bounds but never decoded.
        if (dataType == 7)
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, UnsupportedStatus, null);
        // Only ASCII may hold more than one value; numeric arrays are reported with their count
        // and not read.
        if (dataType != 2 && count > 1)
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, MultipleStatus, null);

        var payload = ReadPayload(stream, entry, littleEndian, maxPayload, token);
        if (payload.status != "ok")
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, payload.status, null);
        if (dataType == 2)
        {
            var (status, value) = ReadAscii(payload.payload!);
            return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, status, value);
        }

        var (dataStatus, dataValue) = ReadNumeric(payload.payload!, dataType, littleEndian);
        return new ClassicTiffTagOccurrence(tag, ifdIndex, dataType, count, dataStatus, dataValue);
    }

    /// <summary>
    /// Accepts text whose only NUL, if any, is the last byte: "abc\0" gives "abc", "ab\0cd\0" is
    /// multiple, and a lone "\0" gives an empty string. Any byte above 127 before the end makes it
    /// unsupported.
    /// </summary>
    private static (string status, object? value) ReadAscii(byte[] bytes)
    {
        var nul = Array.IndexOf(bytes, (byte)0);
        if (nul >= 0 && nul != bytes.Length - 1)
            return (MultipleStatus, null);

        var end = nul >= 0 ? nul : bytes.Length;
        for (var i = 0; i < end; i++)
        {
            if (bytes[i] > 127)
                return (UnsupportedStatus, null);
        }

        return (ScalarStatus, Encoding.ASCII.GetString(bytes, 0, end));
    }

    /// <summary>
    /// Turns one value into a boxed number of its TIFF type, or into a reduced fraction string for
    /// rationals. Callers pass exactly one value's bytes, so types 5, 10 and 12 have the 8 bytes
    /// they read.
    /// </summary>
    private static (string status, object? value) ReadNumeric(byte[] bytes, ushort type, bool littleEndian)
    {
        switch (type)
        {
            case 5:
            {
                // For an unsigned rational the numerator is the first four bytes and the
                // denominator the next four; a zero denominator makes the value invalid.
                var denominator = ReadU32(bytes, 4, littleEndian);
                var rational = denominator == 0
                    ? (InvalidStatus, (string?)null)
                    : (ScalarStatus, FormatRational(
                        ReadU32(bytes, 0, littleEndian),
                        denominator));
                return (rational.Item1, rational.Item2);
            }
            case 10:
            {
                // For a signed rational both halves are reinterpreted as int, so 3/-6 reaches
                // FormatRational with a negative denominator and becomes -1/2.
                var denominator = (int)ReadU32(bytes, 4, littleEndian);
                var rational = denominator == 0
                    ? (InvalidStatus, (string?)null)
                    : (ScalarStatus, FormatRational(
                        (int)ReadU32(bytes, 0, littleEndian),
                        denominator));
                return (rational.Item1, rational.Item2);
            }
        }

        // Types 2 and 7 never reach here from ReadOccurrence. Any code without an arm yields null
        // and is reported as unsupported.
        object? value = type switch
        {
            1 => bytes[0],
            3 => ReadU16(bytes, 0, littleEndian),
            4 => ReadU32(bytes, 0, littleEndian),
            6 => unchecked((sbyte)bytes[0]),
            8 => unchecked((short)ReadU16(bytes, 0, littleEndian)),
            9 => unchecked((int)ReadU32(bytes, 0, littleEndian)),
            11 => BitConverter.Int32BitsToSingle(
                unchecked((int)ReadU32(bytes, 0, littleEndian))),
            12 => BitConverter.Int64BitsToDouble(
                unchecked((long)ReadU64(bytes, 0, littleEndian))),
            _ => null
        };

        if (value is null)
            return (UnsupportedStatus, null);
        // NaN and infinite floating values are reported as invalid instead of being returned.
        return value switch
        {
            float number when !float.IsFinite(number) => (InvalidStatus, null),
            double number when !double.IsFinite(number) => (InvalidStatus, null),
            _ => (ScalarStatus, value)
        };
    }

    /// <summary>
    /// Moves the sign to the numerator and divides both parts by their greatest common divisor: 6/4
    /// becomes "3/2", 10/5 becomes "2" and 0/5 becomes "0". Numbers are formatted with the
    /// invariant culture.
    /// </summary>
    private static string? FormatRational(long numerator, long denominator)
    {
        if (denominator == 0)
            return null;
        if (denominator < 0)
        {
            numerator = -numerator;
            denominator = -denominator;
        }

        var divisor = GreatestCommonDivisor(Math.Abs(numerator), denominator);
        numerator /= divisor;
        denominator /= divisor;
        return denominator == 1
            ? numerator.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : $"{numerator.ToString(System.Globalization.CultureInfo.InvariantCulture)}/" +
                denominator.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Euclid's algorithm on non-negative inputs. It returns 1 when both inputs are zero, so
    /// callers never divide by zero.
    /// </summary>
    private static long GreatestCommonDivisor(long left, long right)
    {
        while (right != 0)
        {
            var temporary = right;
            right = left % right;
            left = temporary;
        }

        return left == 0 ? 1 : left;
    }

    /// <summary>
    /// Reads an entry's full data using the entry's own type and count, up to maxBytes. Data of
    /// four bytes or fewer is copied from the entry's last four bytes; larger data is read from the
    /// file offset stored there.
    /// </summary>
    private static (string status, byte[]? payload) ReadPayload(
        FileStream stream,
        byte[] entry,
        bool littleEndian,
        int maxBytes,
        CancellationToken token)
    {
        var count = ReadU32(entry, 4, littleEndian);
        var dataType = ReadU16(entry, 2, littleEndian);
        if (!TypeSizes.TryGetValue(dataType, out var typeSize))
            return (UnsupportedStatus, null);

        var payloadStatus = GetPayloadStatus(
            stream,
            entry,
            littleEndian,
            count,
            typeSize,
            maxBytes,
            out var totalBytes,
            out var absoluteOffset);
        if (payloadStatus != "ok")
            return (payloadStatus, null);

        var payload = new byte[totalBytes];
        if (totalBytes <= 4)
        {
            Array.Copy(entry, 8, payload, 0, totalBytes);
            return ("ok", payload);
        }

        stream.Position = absoluteOffset;
        // A short read returns truncated rather than partial bytes.
        if (ReadExact(stream, payload, token) != payload.Length)
            return (TruncatedStatus, null);
        return ("ok", payload);
    }

    /// <summary>
    /// The byte length is count times type size in unsigned 64-bit arithmetic, so a count of
    /// 4294967295 with 8-byte values cannot overflow before the maxBytes check. length is set once
    /// the size passes. offset stays -1 for inline data and is set only when the stored offset plus
    /// length fits in the file.
    /// </summary>
    private static string GetPayloadStatus(
        FileStream stream,
        byte[] entry,
        bool littleEndian,
        uint count,
        int typeSize,
        int maxBytes,
        out int length,
        out long offset)
    {
        length = 0;
        offset = -1;
        ulong totalBytes = (ulong)count * (uint)typeSize;
        if (totalBytes > (ulong)maxBytes)
            return OversizedStatus;

        length = (int)totalBytes;
        if (totalBytes <= 4)
            return "ok";

        var valueOffset = ReadU32(entry, 8, littleEndian);
        if (valueOffset + totalBytes > (ulong)stream.Length)
            return OutOfBoundsStatus;

        offset = valueOffset;
        return "ok";
    }

    /// <summary>
    /// Maps a failure status to a header warning; any other status, truncated included, falls back
    /// to the truncated message.
    /// </summary>
    private static string HeaderReadWarning(string status)
    {
        return status switch
        {
            UnsupportedStatus => "TIFF tag type is unsupported.",
            OversizedStatus => "TIFF tag omitted by raw-size limit.",
            OutOfBoundsStatus => "TIFF tag data offset is outside file bounds.",
            _ => "TIFF tag data is truncated."
        };
    }

    /// <summary>
    /// Collects payloads for one header tag: the first is kept and identical repeats are ignored. A
    /// differing byte sequence or a call to MarkConflict sets HasConflicts, which then stays set.
    /// </summary>
    private sealed class HeaderAccumulator
    {
        public byte[]? Value { get; private set; }

        public bool HasConflicts { get; private set; }

        public void Add(byte[] value)
        {
            if (Value is null)
            {
                Value = value;
                return;
            }

            if (!Value.AsSpan().SequenceEqual(value))
                HasConflicts = true;
        }

        public void MarkConflict() => HasConflicts = true;
    }

    /// <summary>
    /// Slice throws if fewer than the needed bytes remain past offset, so callers pass buffers of
    /// known length.
    /// </summary>
    private static ushort ReadU16(ReadOnlySpan<byte> bytes, int offset, bool littleEndian)
    {
        return littleEndian
            ? BinaryPrimitives.ReadUInt16LittleEndian(bytes.Slice(offset, 2))
            : BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(offset, 2));
    }

    private static uint ReadU32(ReadOnlySpan<byte> bytes, int offset, bool littleEndian)
    {
        return littleEndian
            ? BinaryPrimitives.ReadUInt32LittleEndian(bytes.Slice(offset, 4))
            : BinaryPrimitives.ReadUInt32BigEndian(bytes.Slice(offset, 4));
    }

    private static ulong ReadU64(ReadOnlySpan<byte> bytes, int offset, bool littleEndian)
    {
        return littleEndian
            ? BinaryPrimitives.ReadUInt64LittleEndian(bytes.Slice(offset, 8))
            : BinaryPrimitives.ReadUInt64BigEndian(bytes.Slice(offset, 8));
    }

    /// <summary>
    /// Loops because Read may return fewer bytes than asked and checks cancellation between reads.
    /// It returns the count actually read, which falls short only at end of stream.
    /// </summary>
    private static int ReadExact(FileStream stream, byte[] buffer, CancellationToken token)
    {
        var total = 0;
        while (total < buffer.Length)
        {
            token.ThrowIfCancellationRequested();
            var read = stream.Read(buffer, total, buffer.Length - total);
            if (read == 0)
                break;
            total += read;
        }

        return total;
    }
}
