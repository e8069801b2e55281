/*
 * Version and licence data of one crypto provider; the version is split into three string parts,
 * and InstallDate is not nullable, so a JSON null fails to deserialize.
 */
using System;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class CryptoPro {
    [JsonPropertyName("installDate")]
    public DateTime InstallDate { get; set; }

    [JsonPropertyName("major")]
    public string Major { get; set; }

    [JsonPropertyName("minor")]
    public string Minor { get; set; }

    [JsonPropertyName("build")]
    public string Build { get; set; }

    [JsonPropertyName("license")]
    public License License { get; set; }
  }
}
