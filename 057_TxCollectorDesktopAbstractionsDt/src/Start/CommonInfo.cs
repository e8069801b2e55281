/*
 * Fields shared by start requests; StartBody inherits this class, so these keys also appear in its
 * payload.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Start {
  public class CommonInfo {
    [JsonPropertyName("product")]
    public ProductInfo ProductInfo { get; set; }

    [JsonPropertyName("swId")]
    public string SwId { get; set; }
  }
}
