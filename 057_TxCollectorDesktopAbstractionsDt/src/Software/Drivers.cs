/*
 * Holds one object per token driver, and each stays null when its JSON key is missing.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class Drivers {
    [JsonPropertyName("rutoken")]
    public Rutoken Rutoken { get; set; }
    [JsonPropertyName("jacarta")]
    public JaCarta JaCarta { get; set; }
  }
}
