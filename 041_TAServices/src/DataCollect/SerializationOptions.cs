/*
 * Supplies the JSON settings for collector output: camelCase names, indented text, non-ASCII text
 * such as Cyrillic left unescaped, and enums written as strings. Every access builds a new options
 * object, so no caller can change what another caller sees.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TA.Services.DataCollect;

public class SerializationOptions
{
    public static JsonSerializerOptions BaseConverterSerializerOptions =>
        new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumMemberConverter() }
        };
}
