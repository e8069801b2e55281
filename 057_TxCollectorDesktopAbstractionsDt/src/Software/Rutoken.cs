/*
 * Holds only the driver version, as a free-form string.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class Rutoken {
    [JsonPropertyName("version")]
    public string Version { get; set; }
  }
}
