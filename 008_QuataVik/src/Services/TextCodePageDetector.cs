using System.Text;

namespace QuataVik.Services;

/// <summary>
/// Guesses the code page of legacy text bytes: a UTF-8 byte order mark or valid multi-byte UTF-8
/// is UTF-8, bytes all below 0x80 are ASCII, anything else is read in the fallback code page the
/// caller knows for the source (Windows-1250 for Czech imaging software).
/// </summary>
internal static class TextCodePageDetector
{
    internal const int Utf8CodePage = 65001;
    internal const int AsciiCodePage = 20127;

    /// <summary>The chosen code page, its name, what decided it and the counts behind it.</summary>
    internal readonly record struct Detection(int CodePage, string EncodingName, string Source, string Evidence);

    internal static Detection Detect(ReadOnlySpan<byte> data, int fallbackCodePage)
    {
        if (data.StartsWith((ReadOnlySpan<byte>)[0xEF, 0xBB, 0xBF]))
        {
            return Create(Utf8CodePage, "bom", $"bytes={data.Length}");
        }

        var highBytes = 0;
        foreach (var b in data)
        {
            if (b >= 0x80)
            {
                highBytes++;
            }
        }

        var evidence = $"bytes={data.Length} high={highBytes}";
        if (highBytes == 0)
        {
            return Create(AsciiCodePage, "ascii", evidence);
        }

        if (IsValidUtf8(data))
        {
            return Create(Utf8CodePage, "utf8", evidence);
        }

        return Create(fallbackCodePage, "fallback", evidence);
    }

    internal static Detection Detect(byte[] data, int fallbackCodePage) => Detect(data.AsSpan(), fallbackCodePage);

    /// <summary>
    /// The code page of a DICOM Specific Character Set (0008,0005); for several values the last one
    /// that is not the default repertoire. Null for an unknown term or no value.
    /// </summary>
    internal static int? CodePageForDicomCharacterSet(string? declared)
    {
        if (string.IsNullOrWhiteSpace(declared))
        {
            return null;
        }

        var terms = declared.Split('\\').Select(term => term.Trim()).Where(term => term.Length > 0).ToList();
        var term = terms.LastOrDefault(t => t is not ("ISO_IR 6" or "ISO 2022 IR 6")) ?? terms.LastOrDefault() ?? string.Empty;
        return term.Replace("ISO 2022 IR", "ISO_IR", StringComparison.Ordinal) switch
        {
            "ISO_IR 6" => AsciiCodePage,
            "ISO_IR 100" => 28591,
            "ISO_IR 101" => 28592,
            "ISO_IR 109" => 28593,
            "ISO_IR 110" => 28594,
            "ISO_IR 144" => 28595,
            "ISO_IR 127" => 28596,
            "ISO_IR 126" => 28597,
            "ISO_IR 138" => 28598,
            "ISO_IR 148" => 28599,
            "ISO_IR 203" => 28605,
            "ISO_IR 192" => Utf8CodePage,
            "GB18030" => 54936,
            "GBK" => 936,
            _ => null,
        };
    }

    /// <summary>The web name of a code page ("windows-1250"), or "cp{n}" when this runtime has no such encoding.</summary>
    internal static string EncodingName(int codePage)
    {
        try
        {
            return MetadataTextEncoding.Resolve(codePage).WebName;
        }
        catch (Exception)
        {
            return "cp" + codePage;
        }
    }

    private static Detection Create(int codePage, string source, string evidence)
        => new(codePage, EncodingName(codePage), source, evidence);

    private static bool IsValidUtf8(ReadOnlySpan<byte> data)
    {
        try
        {
            new UTF8Encoding(false, true).GetCharCount(data);
            return true;
        }
        catch (DecoderFallbackException)
        {
            return false;
        }
    }
}
