/*
 * Carries a daemon's answer to a command as JSON. It has the identifier and command-type fields
 * also found in DaemonCommandEnvelopeDto, plus a success flag, an optional message, an untyped
 * payload and a completion time.
 */
using System;
using System.Text.Json.Serialization;

namespace QuataVik.DTO.Propojka;

public sealed class DaemonCommandResultEnvelopeDto
{
    [JsonPropertyName("SchemaVersion")]
    public string SchemaVersion { get; set; }

    [JsonPropertyName("MessageId")]
    public string MessageId { get; set; }

    [JsonPropertyName("CorrelationId")]
    public string CorrelationId { get; set; }

    [JsonPropertyName("TenantId")]
    public Guid TenantId { get; set; }

    [JsonPropertyName("CommandType")]
    public string CommandType { get; set; }

    [JsonPropertyName("Success")]
    public bool Success { get; set; }

    [JsonPropertyName("Message")]
    public string? Message { get; set; }

    [JsonPropertyName("Payload")]
    public object? Payload { get; set; }

    /// <summary>
    /// This is non-nullable, so JSON without this key deserializes to DateTime.MinValue.
    /// </summary>
    [JsonPropertyName("CompletedAtUtc")]
    public DateTime CompletedAtUtc { get; set; }
}
