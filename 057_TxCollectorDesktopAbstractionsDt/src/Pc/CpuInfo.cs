/*
 * Holds only the processor's full name, under the "fullName" key.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Pc {
  public class CpuInfo {
    [JsonPropertyName("fullName")]
    public string FullName { get; set; }
  }
}
