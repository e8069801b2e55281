/*
 * Root of the software report, covering providers, drivers, browsers and antiviruses; the list
 * property Antiviruses is written under the singular key "antivirus".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class SoftwareConfiguration {
    [JsonPropertyName("cryptoProviders")]
    public CryptoProviders CryptoProviders { get; set; }
    [JsonPropertyName("drivers")]
    public Drivers Drivers { get; set; }
    [JsonPropertyName("browsers")]
    public List<BrowserInfo> Browsers { get; set; }
    [JsonPropertyName("antivirus")]
    public List<AntivirusInfo> Antiviruses { get; set; }
  }
}
