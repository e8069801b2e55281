/*
 * Reads at most the first 132 bytes of a `.img` file and recognizes a TIFF, BigTIFF or JPEG
 * container from the leading signature bytes. When a container is recognized, it adds study and
 * patient context taken from the folders after a `romexis_images` segment and an image number
 * taken from the file name. It returns null for other extensions, for files with a DICOM preamble
 * and for unrecognized signatures. A read failure gives a result holding only a warning. The file
 * read is synchronous, so every returned task is already completed.
 */
using System.Buffers.Binary;
using System.Globalization;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

internal sealed class RomexisImgMetadataSourceExtractor : IMetadataSourceExtractor
{
    private const int PrefixLength = 132;
    private const string RomExisImagesSegment = "romexis_images";
    private const string Source = "romexis";

    public int Order => 22;

    public string SourceName => Source;

    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        // The extension test runs before any file access, so files that are not `.img` are never
        // opened.
        if (!string.Equals(Path.GetExtension(fileName), ".img", StringComparison.OrdinalIgnoreCase))
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        byte[] prefix;
        try
        {
            using var stream = new FileStream(
                fileName,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);

            // The read length is capped at the prefix size: a 50-byte file reads 50 bytes and a 1
            // MB file reads 132, so the cast to int cannot overflow.
            var count = (int)Math.Min(stream.Length, PrefixLength);
            prefix = new byte[count];
            var totalRead = 0;
            // Read may return fewer bytes than requested, so the loop keeps reading until the
            // buffer is full or the stream ends.
            while (totalRead < count)
            {
                token.ThrowIfCancellationRequested();
                var read = stream.Read(prefix, totalRead, count - totalRead);
                if (read == 0)
                {
                    break;
                }

                totalRead += read;
            }

            // Trimming the buffer means the later length checks see only bytes actually read, not
            // trailing zeros.
            if (totalRead != count)
            {
                Array.Resize(ref prefix, totalRead);
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Only cancellation from this call's own token is rethrown; any other exception falls
            // through to the warning result below.
            throw;
        }
        catch (Exception)
        {
            // Any other failure, such as a missing or locked file, becomes a result with empty
            // dictionaries and a fixed message that carries no exception text.
            return Task.FromResult<MetadataExtractionResult?>(WarningResult(
                "ROMEXIS image could not be read; details redacted."));
        }

        // A file that begins with a DICOM preamble yields null even when its first bytes look like
        // a TIFF or JPEG signature.
        if (HasDicomPreamble(prefix))
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        var metadata = new Dictionary<string, object?>(StringComparer.Ordinal);
        var identifiers = new Dictionary<string, string>(StringComparer.Ordinal);
        var warnings = new List<string>();

        if (!TryReadContainer(prefix, metadata))
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        // Path context is added only after a container was recognized, so an unrecognized `.img`
        // file gets no path metadata either.
        AddPathContext(fileName, metadata, identifiers);

        return Task.FromResult<MetadataExtractionResult?>(new MetadataExtractionResult(
            Source,
            identifiers,
            metadata,
            warnings));
    }

    private static bool TryReadContainer(
        ReadOnlySpan<byte> prefix,
        IDictionary<string, object?> metadata)
    {
        // Because `&&` binds tighter than `||`, each alternative carries its own length check, so
        // both the byte-order marker and the two version bytes are present.
        if (prefix.Length >= 4 && prefix[0] == (byte)'I' && prefix[1] == (byte)'I' ||
            prefix.Length >= 4 && prefix[0] == (byte)'M' && prefix[1] == (byte)'M')
        {
            var littleEndian = prefix[0] == (byte)'I';
            var version = littleEndian
                ? BinaryPrimitives.ReadUInt16LittleEndian(prefix.Slice(2, 2))
                : BinaryPrimitives.ReadUInt16BigEndian(prefix.Slice(2, 2));

            // For example, bytes 49 49 2A 00 read little-endian give 42, so the container is
            // recorded as TIFF.
            if (version == 42)
            {
                metadata["containerFormat"] = "TIFF";
                metadata["byteOrder"] = littleEndian ? "littleEndian" : "bigEndian";

                // The first directory offset is stored only when all 8 header bytes were read, and
                // it is widened to long.
                if (prefix.Length >= 8)
                {
                    var firstIfdOffset = littleEndian
                        ? BinaryPrimitives.ReadUInt32LittleEndian(prefix.Slice(4, 4))
                        : BinaryPrimitives.ReadUInt32BigEndian(prefix.Slice(4, 4));
                    metadata["firstIfdOffset"] = (long)firstIfdOffset;
                }

                return true;
            }

            // For BigTIFF, only the format and byte order are recorded; no offset is read.
            if (version == 43)
            {
                metadata["containerFormat"] = "BigTIFF";
                metadata["byteOrder"] = littleEndian ? "littleEndian" : "bigEndian";
                return true;
            }

            // A byte-order marker with any other version returns false at once, so the JPEG check
            // is not reached.
            return false;
        }

        // A JPEG is recognized by FF D8 FF at the start, and only its format is recorded.
        if (prefix.Length >= 3 &&
            prefix[0] == 0xFF &&
            prefix[1] == 0xD8 &&
            prefix[2] == 0xFF)
        {
            metadata["containerFormat"] = "JPEG";
            return true;
        }

        return false;
    }

    private static void AddPathContext(
        string fileName,
        IDictionary<string, object?> metadata,
        IDictionary<string, string> identifiers)
    {
        var parts = fileName.Split(['/', '\\'], StringSplitOptions.RemoveEmptyEntries);
        var romexisIndex = Array.FindIndex(
            parts,
            segment => string.Equals(segment, RomExisImagesSegment, StringComparison.OrdinalIgnoreCase));

        // Three segments must follow `romexis_images`; they are read as a year, a month and a
        // patient folder, and each one is checked on its own.
        if (romexisIndex >= 0 && romexisIndex + 3 < parts.Length)
        {
            // `NumberStyles.None` accepts digits only, with no sign or whitespace, so together
            // with the length test this accepts only exactly four digits.
            if (parts[romexisIndex + 1].Length == 4 &&
                int.TryParse(
                    parts[romexisIndex + 1],
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out var year))
            {
                metadata["studyYear"] = year;
            }

            // Only two-digit segments count: "7" is skipped and "07" gives 7. The value range is
            // not checked, so "13" is stored as 13.
            if (parts[romexisIndex + 2].Length == 2 &&
                int.TryParse(
                    parts[romexisIndex + 2],
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out var month))
            {
                metadata["studyMonth"] = month;
            }

            var patientFolder = parts[romexisIndex + 3];
            // The folder name is kept when it is 1 to 32 characters long. It becomes an identifier
            // only when it is all ASCII digits: "00417" is stored as the string "00417", with
            // leading zeros intact.
            if (patientFolder.Length is > 0 and <= 32)
            {
                metadata["patientFolder"] = patientFolder;
                if (patientFolder.All(char.IsAsciiDigit))
                {
                    identifiers["PatientFolderNumber"] = patientFolder;
                }
            }
        }

        var fileStem = Path.GetFileNameWithoutExtension(fileName);
        // The stem must be `I` or `i` followed by 1 to 10 digits; "I0042" gives 42. TryParse still
        // rejects values above int range, such as "I9999999999".
        if (fileStem.Length is > 1 and <= 11 &&
            fileStem[0] is 'I' or 'i' &&
            fileStem[1..].All(char.IsAsciiDigit) &&
            int.TryParse(
                fileStem[1..],
                NumberStyles.None,
                CultureInfo.InvariantCulture,
                out var imageNumber))
        {
            metadata["imageNumber"] = imageNumber;
        }
    }

    private static bool HasDicomPreamble(ReadOnlySpan<byte> prefix)
    {
        // The check needs the full 132 bytes: a 128-byte preamble followed by "DICM" at offset
        // 128. Shorter reads never count as DICOM.
        return prefix.Length >= PrefixLength &&
               prefix.Slice(128, 4).SequenceEqual("DICM"u8);
    }

    private static MetadataExtractionResult WarningResult(string warning)
    {
        return new MetadataExtractionResult(
            Source,
            new Dictionary<string, string>(StringComparer.Ordinal),
            new Dictionary<string, object?>(StringComparer.Ordinal),
            [warning]);
    }
}
