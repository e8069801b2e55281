/*
 * Describes one crypto storage as JSON and nests a TokenInfo object under the "tokenInfo" key.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.CryptoStorage {
  public class CryptoStorage {
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("type")]
    public int Type { get; set; }

    [JsonPropertyName("shortName")]
    public string ShortName { get; set; }

    [JsonPropertyName("hasSpace")]
    public bool HasSpace { get; set; }

    [JsonPropertyName("volumeLabel")]
    public string VolumeLabel { get; set; }

    /// <summary>
    /// Has no default value, so it stays null whenever the JSON omits "tokenInfo" or sets it to
    /// null.
    /// </summary>
    [JsonPropertyName("tokenInfo")]
    public TokenInfo TokenInfo { get; set; }
  }
}
