/*
 * Free and total memory in megabytes, using the same JSON keys as DiskInfo.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Pc {
  public class RamInfo {
    [JsonPropertyName("availableMb")]
    public double AvailableMb { get; set; }

    [JsonPropertyName("fullMb")]
    public double FullMb { get; set; }
  }
}
