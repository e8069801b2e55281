/*
 * Certificate data carried as JSON; the attribute names, not the property names, fix the keys, so
 * renaming a property keeps the format.
 */
using System;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Cert {
  public class CertInfo {
    [JsonPropertyName("CN")]
    public string CN { get; set; }

    [JsonPropertyName("thumbPrint")]
    public string ThumbPrint { get; set; }

    /// <summary>
    /// Both dates are nullable, so an absent or null value stays null instead of becoming
    /// DateTime.MinValue.
    /// </summary>
    [JsonPropertyName("startedAt")]
    public DateTime? StartedAt { get; set; }

    [JsonPropertyName("endedAt")]
    public DateTime? EndedAt { get; set; }

    [JsonPropertyName("publicKey")]
    public string PublicKey { get; set; }

    [JsonPropertyName("storedAt")]
    public string StoredAt { get; set; }
  }
}
