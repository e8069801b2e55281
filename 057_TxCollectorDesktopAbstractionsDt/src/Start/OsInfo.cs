using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Start {
  public class OsInfo {
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("architecture")]
    public string Architecture { get; set; }
  }
}
