using System.IO;
using System.Text.Json;

namespace Helpers.Serializations
{
    /// <summary>
    /// JSON through System.Text.Json with its default options unless options are given.
    /// </summary>
    public static class SerializationHelpers
    {
        public static string JsonSerialize<T>(this T obj, bool writeIndented = false)
        {
            return JsonSerializer.Serialize(obj, new JsonSerializerOptions { WriteIndented = writeIndented });
        }

        public static T JsonDeserialize<T>(this string json, JsonSerializerOptions options = null)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        /// <summary>
        /// Writes the JSON of obj into the stream from its current position. The stream stays open
        /// for the caller unless leaveOpen is false, and its position is left after the JSON.
        /// </summary>
        public static void JsonSerializeStream<T>(T obj, Stream stream, JsonSerializerOptions options = null, bool leaveOpen = true)
        {
            JsonSerializer.Serialize(stream, obj, options);
            stream.Flush();
            if (!leaveOpen)
            {
                stream.Dispose();
            }
        }
    }
}
