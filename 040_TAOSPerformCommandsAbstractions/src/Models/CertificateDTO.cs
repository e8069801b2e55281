/*
 * Certificate description carried in SignPackage.Certificates, together with the XmlSigner entries
 * tied to it.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class CertificateDTO
{
    [JsonPropertyName("Thumbprint")]
    public string Thumbprint { get; set; }
    [JsonPropertyName("SerialNumber")]
    public string SerialNumber { get; set; }
    /// <summary>
    /// Nullable, so a missing or null value stays null; otherwise the converter writes the member
    /// name (for example Gost2012_256Bytes, not 1).
    /// </summary>
    [JsonPropertyName("CertificateType")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public CertType? CertificateType { get; set; }
    [JsonPropertyName("XmlSigners")]
    public IEnumerable<XmlSigner> XmlSigners { get; set; }
    [JsonPropertyName("AuthorityGuid")]
    public string AuthorityGuid { get; set; }
}
