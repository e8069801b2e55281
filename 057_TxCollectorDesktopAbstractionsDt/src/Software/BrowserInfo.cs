using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class BrowserInfo {
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("isDefault")]
    public bool IsDefault { get; set; }

    [JsonPropertyName("installIn")]
    public string InstallIn { get; set; }
  }
}
