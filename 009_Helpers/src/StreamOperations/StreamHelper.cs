using System.IO;
using System.Text;

namespace Helpers.StreamOperations
{
    public static class StreamHelper
    {
        /// <summary>
        /// A stream that is missing, unreadable or empty cannot be processed.
        /// </summary>
        public static bool IsBadInputStream(this Stream stream)
        {
            return stream == null || !stream.CanRead || (stream.CanSeek && stream.Length == 0);
        }

        /// <summary>
        /// Reads the stream to its end as UTF-8 text, from its current position. The stream stays
        /// open.
        /// </summary>
        public static string GetStringFromStream(Stream stream)
        {
            using var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, leaveOpen: true);
            return reader.ReadToEnd();
        }
    }
}
