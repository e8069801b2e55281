/*
 * Reads at most the first 132 bytes of a file and classifies it by fixed byte signatures.
 * TryExtractAsync runs its checks in a fixed order: the DICOM marker first, which returns null,
 * then PNG, JPEG, TIFF/BigTIFF, then the known unsupported set, and otherwise an unknown-signature
 * warning. Only PNG, JPEG and plain TIFF go on to ReadImageInfo, which asks ImageMagick for
 * dimensions, color space and density; every other outcome records at most a format name. Warnings
 * are fixed strings, so no exception text or path reaches the result, and CreateResult always
 * passes an empty requested-values map.
 */
using ImageMagick;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

// Signature-presence boundary only.
//
// Recognized content formats:
// - PNG from 89 50 4E 47 0D 0A 1A 0A.
// - JPEG from FF D8 FF.
// - TIFF / BigTIFF from II or MM signatures with TIFF marker 42 or 43.
//
// Unknown or malformed content produces no metadata except an allowlisted warning.
// Known unsupported formats only record the detected format name with a warning.
// A DICOM preamble yields no result. The extractor never returns paths.
// Source name: "signature". Requested metadata values: none.
internal sealed class FileSignatureMetadataSourceExtractor : IMetadataSourceExtractor
{
    /// <summary>
    /// 132 bytes covers the longest check: HasDicomPreamble reads offsets 128-131, while the
    /// signature tests need at most 12 bytes.
    /// </summary>
    private const int PrefixLength = 132;
    private static readonly byte[] PngSignature =
    [
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A
    ];
    private const string Source = "signature";

    public int Order => 25; // after JPEG comment

    public string SourceName => Source;

    /// <summary>
    /// Does all its work synchronously and hands back a completed task; cancellation is checked
    /// only once, before the file is opened.
    /// </summary>
    public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        var metadata = new Dictionary<string, object>(StringComparer.Ordinal);
        var warnings = new List<string>();
        byte[] prefix;

        try
        {
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            // A file shorter than 132 bytes gets a shorter buffer. For example, a 10-byte file
            // yields a 10-byte prefix, which is enough for the PNG or TIFF checks but makes
            // HasDicomPreamble false.
            prefix = new byte[Math.Min(PrefixLength, (int)Math.Min(stream.Length, PrefixLength))];
            var totalRead = 0;
            // Read may return fewer bytes than asked for, so the loop runs until the buffer is
            // full or the stream reports its end.
            while (totalRead < prefix.Length)
            {
                var read = stream.Read(prefix, totalRead, prefix.Length - totalRead);
                if (read == 0)
                {
                    break;
                }
                totalRead += read;
            }
            if (totalRead != prefix.Length)
            {
                // Shrinks the buffer to what was actually read, so later length checks never see
                // trailing zero bytes.
                Array.Resize(ref prefix, totalRead);
            }
        }
        catch (Exception)
        {
            // Any open or read failure, such as a missing file or denied access, collapses to the
            // same fixed warning; the exception is dropped, so neither its message nor the path
            // enters the result.
            warnings.Add("Unsupported or unknown content signature; format not inferred.");
            return Task.FromResult<MetadataExtractionResult?>(CreateResult(metadata, warnings));
        }

        // This is checked before the image signatures, so a file carrying the marker at offset 128
        // returns null even if its leading bytes match one of them.
        if (HasDicomPreamble(prefix))
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        if (StartsWith(prefix, PngSignature))
        {
            metadata["format"] = "PNG";
            // ReadImageInfo reopens the file by name, and the format key stays set even if that
            // call fails.
            ReadImageInfo(fileName, metadata, warnings);
        }
        else if (prefix.Length >= 3 && prefix[0] == 0xFF && prefix[1] == 0xD8 && prefix[2] == 0xFF)
        {
            metadata["format"] = "JPEG";
            ReadImageInfo(fileName, metadata, warnings);
        }
        else if (TryReadTiffSignature(prefix, out var tiffFormat, out var malformed))
        {
            // A malformed TIFF records only a warning and no format key.
            if (malformed)
            {
                warnings.Add("Recognized TIFF signature is malformed or unsupported; details redacted.");
            }
            else
            {
                metadata["format"] = tiffFormat;
                // BigTIFF keeps its format name but is not passed to ImageMagick.
                if (string.Equals(tiffFormat, "TIFF", StringComparison.Ordinal))
                {
                    ReadImageInfo(fileName, metadata, warnings);
                }
            }
        }
        else if (TryGetUnsupportedFormat(prefix, out var unsupportedFormat))
        {
            // Known unsupported signature - recorded with a warning, no content parsing.
            metadata["detectedFormat"] = unsupportedFormat;
            warnings.Add("Unsupported content signature; metadata not extracted.");
        }
        else
        {
            warnings.Add("Unsupported or unknown content signature; format not inferred.");
        }

        if (metadata.Count == 0 && warnings.Count == 0)
        {
            return Task.FromResult<MetadataExtractionResult?>(null);
        }

        return Task.FromResult<MetadataExtractionResult?>(CreateResult(metadata, warnings));
    }

    private static MetadataExtractionResult CreateResult(
        Dictionary<string, object> metadata,
        List<string> warnings)
    {
        return new MetadataExtractionResult(
            Source,
            new Dictionary<string, string>(StringComparer.Ordinal),
            metadata,
            warnings);
    }

    /// <summary>
    /// Fields are written one by one, so if ImageMagick throws after width is stored, the earlier
    /// fields stay alongside the warning. Density keys appear only when the info reports a density.
    /// </summary>
    private static void ReadImageInfo(string fileName, Dictionary<string, object> metadata, List<string> warnings)
    {
        try
        {
            var info = new MagickImageInfo(fileName);
            metadata["width"] = info.Width;
            metadata["height"] = info.Height;
            metadata["colorSpace"] = info.ColorSpace.ToString();
            if (info.Density is not null)
            {
                metadata["densityX"] = info.Density.X;
                metadata["densityY"] = info.Density.Y;
                metadata["densityUnits"] = info.Density.Units.ToString();
            }
        }
        catch (Exception)
        {
            warnings.Add("Recognized image signature metadata unavailable; details redacted.");
        }
    }

    /// <summary>
    /// True only when the prefix is the full 132 bytes and the four bytes at offsets 128-131 match,
    /// so a shorter file can never match.
    /// </summary>
    private static bool HasDicomPreamble(ReadOnlySpan<byte> prefix)
    {
        return prefix.Length >= PrefixLength
               && prefix[128] == 0x44
               && prefix[129] == 0x49
               && prefix[130] == 0x43
               && prefix[131] == 0x4D;
    }

    /// <summary>
    /// Returns false instead of throwing when bytes is shorter than the signature, so callers need
    /// no length guard. For example, a 1-byte prefix checked against the 2-byte BM signature gives
    /// false.
    /// </summary>
    private static bool StartsWith(ReadOnlySpan<byte> bytes, ReadOnlySpan<byte> signature)
    {
        return bytes.Length >= signature.Length
               && bytes.Slice(0, signature.Length).SequenceEqual(signature);
    }

    /// <summary>
    /// Returns true for any II or MM start, even when the marker is wrong, and malformed then tells
    /// the caller to warn. For example, 49 49 2A 00 reads little-endian as 42 and gives TIFF, 4D 4D
    /// 00 2B reads big-endian as 43 and gives BigTIFF, and 49 49 with only 3 bytes is malformed.
    /// </summary>
    private static bool TryReadTiffSignature(ReadOnlySpan<byte> prefix, out string format, out bool malformed)
    {
        format = string.Empty;
        malformed = false;
        if (prefix.Length < 2)
        {
            return false;
        }

        var isLittleEndian = prefix[0] == 0x49 && prefix[1] == 0x49;
        var isBigEndian = prefix[0] == 0x4D && prefix[1] == 0x4D;
        // Anything that does not start with II or MM returns false, so the caller falls through to
        // the unsupported-format checks.
        if (!isLittleEndian && !isBigEndian)
        {
            return false;
        }

        if (prefix.Length < 4)
        {
            malformed = true;
            return true;
        }

        var marker = isLittleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(prefix.Slice(2, 2))
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(prefix.Slice(2, 2));
        if (marker == 42)
        {
            format = "TIFF";
            return true;
        }

        if (marker == 43)
        {
            format = "BigTIFF";
            return true;
        }

        malformed = true;
        return true;
    }

    // ------------------------------------------------------------------
    // Known unsupported format detection (GIF, PDF, BMP, WEBP).
    // Signature presence only - no content parsing, no metadata extraction.
    // ------------------------------------------------------------------
    private static bool TryGetUnsupportedFormat(ReadOnlySpan<byte> prefix, out string format)
    {
        format = string.Empty;

        // GIF87a / GIF89a
        if (StartsWith(prefix, "GIF87a"u8) || StartsWith(prefix, "GIF89a"u8))
        {
            format = "GIF";
            return true;
        }

        // PDF: %PDF-
        if (StartsWith(prefix, "%PDF-"u8))
        {
            format = "PDF";
            return true;
        }

        // BMP: BM
        if (StartsWith(prefix, "BM"u8))
        {
            // Only two bytes are compared, so any file starting with BM lands here; the TIFF MM
            // start has already been claimed earlier.
            format = "BMP";
            return true;
        }

        // WEBP: RIFF....WEBP
        if (prefix.Length >= 12
            && StartsWith(prefix, "RIFF"u8)
            && prefix.Slice(8, 4).SequenceEqual("WEBP"u8))
        {
            // Bytes 4-7 between RIFF and WEBP are not inspected, and the 12-byte guard keeps the
            // Slice in range.
            format = "WEBP";
            return true;
        }

        // With no match here, the caller falls back to the unknown-signature warning.
        return false;
    }
}
