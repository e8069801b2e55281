/*
 * Independent boolean flags for the kinds of protection a product covers; several can be true at
 * once, and AntivirusInfo nests the object under "typeOf".
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class AntivirusType {
    [JsonPropertyName("firewall")]
    public bool Firewall { get; set; }

    [JsonPropertyName("antivirus")]
    public bool Antivirus { get; set; }

    [JsonPropertyName("antispyware")]
    public bool Antispyware { get; set; }
    [JsonPropertyName("internetSettings")]
    public bool InternetSettings { get; set; }
    [JsonPropertyName("userAccountControl")]
    public bool UserAccountControl { get; set; }
  }
}
