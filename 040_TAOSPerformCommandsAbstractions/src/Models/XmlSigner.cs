/*
 * Signer entry listed in CertificateDTO.XmlSigners; all fields are strings whose JSON keys equal
 * the property names.
 */
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class XmlSigner
{
    [JsonPropertyName("Actor")]
    public string Actor { get; set; }
    [JsonPropertyName("Id")]
    public string Id { get; set; }
    [JsonPropertyName("Thumb")]
    public string Thumb { get; set; }
    [JsonPropertyName("AuthorityGuid")]
    public string AuthorityGuid { get; set; }
}
