using System;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class JaCarta {
    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("installDate")]
    public DateTime? InstallDate { get; set; }

    [JsonPropertyName("installPath")]
    public string InstallPath { get; set; }
  }
}
