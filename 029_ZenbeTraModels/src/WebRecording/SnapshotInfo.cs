using System;
using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

/// <summary>
/// One snapshot of a snapshot payload.
/// </summary>
public class SnapshotInfo
{
    [JsonPropertyName("channel")]
    public int Channel { get; set; }
    [JsonPropertyName("takenAt")]
    public DateTime TakenAt { get; set; }
    [JsonPropertyName("url")]
    public string Url { get; set; }
}
