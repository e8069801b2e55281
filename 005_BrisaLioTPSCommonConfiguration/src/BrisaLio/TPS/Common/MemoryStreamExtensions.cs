/*
 * Fluent helpers that append a single byte, a byte array or ASCII text to a MemoryStream. Each
 * returns the same stream so calls can be chained.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace BrisaLio.TPS.Common
{
    public static class MemoryStreamExtensions
    {
        public static MemoryStream Append(this MemoryStream stream, byte value)
        {
            Append(stream, new[] { value });
            return stream;
        }

        public static MemoryStream Append(this MemoryStream stream, byte[] values)
        {
            stream.Write(values, 0, values.Length);
            return stream;
        }
        /// <summary>
        /// ASCII encoding writes one byte per char and maps every char outside 0–127 to '?'. For
        /// example, "é" appends the single byte 0x3F.
        /// </summary>
        public static MemoryStream Append(this MemoryStream memoryStream, string text)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
            Append(memoryStream, bytes);
            return memoryStream;
        }
        public static void Example()
        {
            MemoryStream ms = new MemoryStream();
            ms.Append((byte)2);
        }
    }
}
