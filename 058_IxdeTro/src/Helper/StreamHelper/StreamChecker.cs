using System.IO;

namespace IxdeTro.Helper.StreamHelper;

/// <summary>Checks of the streams handed to the library.</summary>
internal static class StreamChecker
{
    /// <summary>A readable, seekable stream with data in it.</summary>
    public static bool CheckStreamForWorkWithLength(this Stream stream) =>
        stream != null && stream.CanRead && stream.CanSeek && stream.Length > 0;

    /// <summary>A stream that can be read (or written, when forWrite is set).</summary>
    public static bool CheckStreamForWork(this Stream stream, bool forWrite = false) =>
        stream != null && (forWrite ? stream.CanWrite : stream.CanRead);

    /// <summary>True when the stream is longer than the in-memory limit of the settings (none when null).</summary>
    public static bool IsHugeFile(this Stream stream, int? maxFileSizeInMemory) =>
        maxFileSizeInMemory.HasValue && stream.CanSeek && stream.Length > maxFileSizeInMemory.Value;
}
