/*
 * JSON settings of one video stream: an enabled flag, compression and resolution as text, frame
 * rate and bitrate as integers.
 */
using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

public class StreamInfo
{
    [JsonPropertyName("enable")]
    public bool Enable { get; set; }
    [JsonPropertyName("compression")]
    public string Compression { get; set; }
    [JsonPropertyName("resolution")]
    public string Resolution { get; set; }
    [JsonPropertyName("framerate")]
    public int Framerate { get; set; }
    [JsonPropertyName("bitrate")]
    public int Bitrate { get; set; }
}
