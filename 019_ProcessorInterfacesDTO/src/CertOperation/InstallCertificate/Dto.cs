using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.CertOperation.InstallCertificate;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("base64Cert")]
    public string Base64Cert { get; set; }
    [JsonPropertyName("containerNameBase64")]
    public string ContainerNameBase64 { get; set; }
    [JsonPropertyName("localCspType")]
    public int LocalCspType { get; set; }
    [JsonPropertyName("password")]
    public string Password { get; set; }
    [JsonPropertyName("removeOtherFromToken")]
    public bool RemoveOtherFromToken { get; set; }
    [JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("callBackResult")]
    public string CallBackResult { get; set; }
}
