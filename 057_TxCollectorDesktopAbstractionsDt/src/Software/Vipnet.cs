/*
 * Only a presence flag, serialized under the key "contains".
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class Vipnet {
    [JsonPropertyName("contains")]
    public bool Contains { get; set; }
  }
}
