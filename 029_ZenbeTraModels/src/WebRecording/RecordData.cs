/*
 * One recording entry: the properties with JSON names map the fields read by System.Text.Json,
 * while the [Reactive] ones, which carry no JSON name, hold cache and thumbnail state that
 * notifies bound views when set.
 */
using System;
using System.Text.Json.Serialization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace ZenbeTra.Models.WebRecording;

public class RecordData : ReactiveObject
{
    [JsonPropertyName("id")]
    public int Id { get; set; }
    [JsonPropertyName("resolution")]
    public string Resolution { get; set; }
    [JsonPropertyName("bitrate")]
    public long Bitrate { get; set; }
    [JsonPropertyName("framerate")]
    public int Framerate { get; set; }
    [JsonPropertyName("size")]
    public long Size { get; set; }
    [JsonPropertyName("duration")]
    public double Duration { get; set; }
    /// <summary>
    /// Parsed with System.Text.Json's DateTime handling, so the JSON field must hold an ISO 8601
    /// date string.
    /// </summary>
    [JsonPropertyName("startedRecordingAt")]
    public DateTime StartedRecordingAt { get; set; }
    [JsonPropertyName("storageKey")]
    public string StorageKey { get; set; }
    [JsonPropertyName("thumbnailUrl")]
    public string ThumbnailUrl { get; set; }
    [Reactive] public bool HasCache { get; set; }
    [Reactive] public string PathThumbnail { get; set; }
    [Reactive] public byte[] DataThumbnail { get; set; }
    [Reactive] public bool IsOpenPreview { get; set; }
}
