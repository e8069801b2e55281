/*
 * Declares immutable records for a TIFF read: one per tag occurrence with its IFD index, plus the
 * overall result with warnings.
 */
namespace QuataVik.Services;

internal sealed record ClassicTiffTagOccurrence(ushort Tag, int IfdIndex, ushort Type, uint Count, string ValueStatus, object? Value);

internal sealed record ClassicTiffReadResult(
    bool IsBigTiff,
    IReadOnlyList<ClassicTiffTagOccurrence> TagOccurrences,
    byte[]? ImageDescription,
    byte[]? Artist,
    IReadOnlyList<string> Warnings);
