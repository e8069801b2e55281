/*
 * JSON shape pairing a serial number, here a JSON number, with its snapshot list.
 */
using System.Text.Json.Serialization;

namespace ZenbeTra.Models.WebRecording;

public class SnapshotData
{
    [JsonPropertyName("serialNumber")]
    public int SerialNumber { get; set; }
    [JsonPropertyName("snapshots")]
    public SnapshotInfo[] Snapshots { get; set; }
}
