/*
 * Error reply with a message, a category, optional extra info and an optional ErrorCodes value.
 */
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.Enums;

namespace Processor.Interfaces.DTO;

public class UniversalErrorResultDto
{
    [JsonPropertyName("error")]
    public string Error { get; set; }
    [JsonPropertyName("category")]
    public string Category { get; set; }
    [JsonPropertyName("errorInfo")]
    public string? ErrorInfo { get; set; }

    /// <summary>
    /// Written by enum name through JsonStringEnumConverter; it is null when errorCode is absent.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("errorCode")]
    public ErrorCodes? ErrorCode { get; set; }
}
