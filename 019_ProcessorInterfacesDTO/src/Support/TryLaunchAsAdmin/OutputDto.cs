/*
 * Success flag plus an optional reason, which is null when not given.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Support.TryLaunchAsAdmin;

public class OutputDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}
