/*
 * Carries one string, DiagNumber, under the shorter JSON key "diagNum".
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Start {
  public class PreparedInfo {
    [JsonPropertyName("diagNum")]
    public string DiagNumber { get; set; }
  }
}
