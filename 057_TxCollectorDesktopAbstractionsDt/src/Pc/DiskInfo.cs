/*
 * One disk entry of PcConfiguration's list: a root path, a main-disk flag, and free and total
 * space in megabytes as doubles, so fractions survive.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Pc {
  public class DiskInfo {
    [JsonPropertyName("mainDisk")]
    public bool MainDisk { get; set; }

    [JsonPropertyName("rootPath")]
    public string RootPath { get; set; }

    [JsonPropertyName("availableMb")]
    public double AvailableMb { get; set; }

    [JsonPropertyName("fullMb")]
    public double FullMb { get; set; }
  }
}
