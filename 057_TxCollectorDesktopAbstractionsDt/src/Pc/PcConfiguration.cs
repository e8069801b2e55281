/*
 * Groups hardware data, with CPU and RAM objects plus a list of disks, each stored under a short
 * JSON key such as "ram".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Pc {
  public class PcConfiguration {
    [JsonPropertyName("cpu")]
    public CpuInfo CpuInfo { get; set; }

    [JsonPropertyName("ram")]
    public RamInfo RamInfo { get; set; }

    [JsonPropertyName("disks")]
    public List<DiskInfo> DiskInfos { get; set; }
  }
}
