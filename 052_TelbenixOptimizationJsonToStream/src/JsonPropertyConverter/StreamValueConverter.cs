using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telbenix.Optimization.Abstractions;

namespace Telbenix.Optimization.JsonToStreamOperations.JsonPropertyConverter;

/// <summary>
/// A JSON string value to a stream of its UTF-8 text and back; the text (base64 in the DTOs) is not decoded.
/// </summary>
public class StreamValueConverter : JsonConverter<Stream>
{
    private readonly IStreamHandler _streamHandler;

    public StreamValueConverter(IStreamHandler streamHandler)
    {
        _streamHandler = streamHandler;
    }

    public override Stream Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var bytes = Encoding.UTF8.GetBytes(reader.GetString() ?? string.Empty);
        var stream = _streamHandler.CreateStream(bytes.Length);
        stream.Write(bytes);
        stream.Position = 0;
        return stream;
    }

    public override void Write(Utf8JsonWriter writer, Stream value, JsonSerializerOptions options)
    {
        value.Position = 0;
        using var reader = new StreamReader(value, new UTF8Encoding(false), false, 4096, true);
        writer.WriteStringValue(reader.ReadToEnd());
    }
}
