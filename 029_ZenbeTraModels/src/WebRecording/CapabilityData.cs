/*
 * JSON shape pairing a text serial number with its channel list.
 */
using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

public class CapabilityData
{
    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }
    [JsonPropertyName("channels")]
    public ChannelInfo[] Channels { get; set; }
}
