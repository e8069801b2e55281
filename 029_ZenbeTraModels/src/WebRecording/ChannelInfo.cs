using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

/// <summary>
/// One channel of a capability payload with its stream settings.
/// </summary>
public class ChannelInfo
{
    [JsonPropertyName("channel")]
    public int Channel { get; set; }
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("streams")]
    public StreamInfo[] Streams { get; set; }
}
