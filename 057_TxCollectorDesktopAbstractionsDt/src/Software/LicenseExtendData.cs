/*
 * Extended licence terms; ExpDate is nullable, so a missing or null expiry date stays null.
 */
using System;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class LicenseExtendData {
    [JsonPropertyName("isPerpetual")]
    public bool IsPerpetual { get; set; }

    [JsonPropertyName("expDate")]
    public DateTime? ExpDate { get; set; }
  }
}
