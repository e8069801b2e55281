/*
 * Token slot and token type as unsigned numbers, so a negative JSON value fails to deserialize.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.CryptoStorage {
  public class TokenInfo {
    [JsonPropertyName("slotId")]
    public ulong SlotId { get; set; }

    [JsonPropertyName("tokenType")]
    public uint TokenType { get; set; }
  }
}
