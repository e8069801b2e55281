/*
 * Describes one installed antivirus product: its name, its version, two status enums defined
 * outside this assembly, and a nested AntivirusType flag object.
 */
using System.Text.Json.Serialization;
using Telbenix.SystemData.Abstractions.Enums;

namespace TxCollector.Desktop.Abstractions.Dto.Software {
  public class AntivirusInfo {
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    /// <summary>
    /// JsonStringEnumConverter writes the enum member name, not its number, so renaming a member
    /// changes the JSON.
    /// </summary>
    [JsonPropertyName("realTimeStatus")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public RealTimeStatus RealTimeStatus { get; set; }

    [JsonPropertyName("signatureStatus")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SignatureStatus SignatureStatus { get; set; }

    [JsonPropertyName("typeOf")]
    public AntivirusType AntivirusType { get; set; }
  }
}
