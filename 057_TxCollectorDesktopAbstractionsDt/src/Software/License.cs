/*
 * Licence state: an active flag plus optional extended data under "extendData".
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class License {
    [JsonPropertyName("isActive")]
    public bool IsActive { get; set; }

    [JsonPropertyName("extendData")]
    public LicenseExtendData ExtendData { get; set; }
  }
}
