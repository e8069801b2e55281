using System.Text.Json.Serialization;

namespace QuataVik.DTO.Propojka;

/// <summary>Acknowledgement the daemon sends the hub on taking a realtime command.</summary>
public sealed class DaemonCommandAckDto
{
    [JsonPropertyName("MessageId")]
    public string MessageId { get; set; } = string.Empty;
    [JsonPropertyName("CommandType")]
    public string CommandType { get; set; } = string.Empty;
    [JsonPropertyName("Status")]
    public string Status { get; set; } = string.Empty;
    [JsonPropertyName("TimestampUtc")]
    public DateTime TimestampUtc { get; set; }
}
