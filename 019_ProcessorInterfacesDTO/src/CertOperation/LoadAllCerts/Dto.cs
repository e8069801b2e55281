using System.Text.Json.Serialization;
using System.Collections.Generic;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.CertOperation.LoadAllCerts;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("serverTime")]
    public long ServerTime { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("certDescriptions")]
    public List<CertDescription> CertDescriptions { get; set; }
}

/// <summary>A certificate of the store; dates are ISO 8601 ("O") text.</summary>
public class CertDescription
{
    [JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }
    [JsonPropertyName("authorityKeyIdentifier")]
    public string AuthorityKeyIdentifier { get; set; }
    [JsonPropertyName("cn")]
    public string Cn { get; set; }
    [JsonPropertyName("cnIssuer")]
    public string CnIssuer { get; set; }
    [JsonPropertyName("gn")]
    public string Gn { get; set; }
    [JsonPropertyName("dtNotAfter")]
    public string DtNotAfter { get; set; }
    [JsonPropertyName("dtNotBefore")]
    public string DtNotBefore { get; set; }
    [JsonPropertyName("inn")]
    public string Inn { get; set; }
    [JsonPropertyName("org")]
    public string Org { get; set; }
    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }
    [JsonPropertyName("sn")]
    public string Sn { get; set; }
    [JsonPropertyName("snils")]
    public string Snils { get; set; }
    [JsonPropertyName("subject")]
    public string Subject { get; set; }
    [JsonPropertyName("thumb")]
    public string Thumb { get; set; }
}
