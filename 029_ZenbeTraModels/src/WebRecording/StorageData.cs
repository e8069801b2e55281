using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

/// <summary>
/// Cloud storage use of one device under a subscription, as the recording service reports it.
/// </summary>
public class StorageData
{
    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }
    [JsonPropertyName("usedBytes")]
    public long UsedBytes { get; set; }
    [JsonPropertyName("totalBytes")]
    public long TotalBytes { get; set; }
}
