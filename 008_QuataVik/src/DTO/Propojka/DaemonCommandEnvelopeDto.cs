/*
 * Carries one command to a daemon as JSON whose names equal the property names: routing
 * identifiers, command type, origin, UTC timestamp and an untyped payload.
 */
using System;
using System.Text.Json.Serialization;

namespace QuataVik.DTO.Propojka;

public sealed class DaemonCommandEnvelopeDto
{
    [JsonPropertyName("SchemaVersion")]
    public string SchemaVersion { get; set; }

    [JsonPropertyName("MessageId")]
    public string MessageId { get; set; }

    [JsonPropertyName("CorrelationId")]
    public string CorrelationId { get; set; }

    [JsonPropertyName("TenantId")]
    public Guid TenantId { get; set; }

    [JsonPropertyName("Origin")]
    public string Origin { get; set; }

    [JsonPropertyName("CommandType")]
    public string CommandType { get; set; }

    [JsonPropertyName("TimestampUtc")]
    public DateTime TimestampUtc { get; set; }

    /// <summary>
    /// Because it is typed as object, System.Text.Json reads it back as a JsonElement, not as a
    /// concrete type.
    /// </summary>
    [JsonPropertyName("Payload")]
    public object? Payload { get; set; }
}
