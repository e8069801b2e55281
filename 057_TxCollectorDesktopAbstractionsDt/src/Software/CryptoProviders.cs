/*
 * Pairs the two provider objects; either one stays null when its key is absent.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class CryptoProviders {
    [JsonPropertyName("cryptoPro")]
    public CryptoPro CryptoPro { get; set; }

    [JsonPropertyName("vipnet")]
    public Vipnet Vipnet { get; set; }
  }
}
