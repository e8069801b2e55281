/*
 * Wrapper for an xml_signers list, where each XmlSigner holds optional thumb, actor, id and
 * authorityGuid strings.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Sign.SignSoap;

public class XmlSignerInfo
{
    [JsonPropertyName("xml_signers")]
    public List<XmlSigner> XmlSigners { get; set; }
}

public class XmlSigner
{
    /// <summary>
    /// All four fields are nullable, and each one stays null when its key is missing.
    /// </summary>
    [JsonPropertyName("thumb")]
    public string? Thumb { get; set; }

    [JsonPropertyName("actor")]
    public string? Actor { get; set; }

    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("authorityGuid")]
    public string? AuthorityGuid { get; set; }
}
