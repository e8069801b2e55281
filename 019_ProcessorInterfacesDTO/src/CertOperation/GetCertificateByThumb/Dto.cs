using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.CertOperation.GetCertificateByThumb;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("selectedThumb")]
    public string SelectedThumb { get; set; }
}

/// <summary>The certificate's body; TokenInfo for a token's certificate, else the storage holding its key.</summary>
public class OutputDto
{
    [JsonPropertyName("certContentInB64")]
    public string CertContentInB64 { get; set; }
    [JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }
    [JsonPropertyName("storageName")]
    public string StorageName { get; set; }
}
