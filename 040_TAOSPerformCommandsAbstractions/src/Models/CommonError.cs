/*
 * Error body with an API error code and a status code; when either numeric field is absent from
 * the JSON, it deserializes to 0.
 */
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class CommonError
{
    [JsonPropertyName("Details")]
    public string Details { get; set; }
    [JsonPropertyName("ApiErrorCode")]
    public int ApiErrorCode { get; set; }
    [JsonPropertyName("CommonDescription")]
    public string CommonDescription { get; set; }
    [JsonPropertyName("StatusCode")]
    public int StatusCode { get; set; }
}
