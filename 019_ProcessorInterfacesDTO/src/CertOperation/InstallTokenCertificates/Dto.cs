using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.CertOperation.InstallTokenCertificates;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("certInfo")]
    public TokenCertInfo CertInfo { get; set; }
}

/// <summary>A certificate of a token container to put in the store.</summary>
public class TokenCertInfo
{
    [JsonPropertyName("thumb")]
    public string Thumb { get; set; }
    [JsonPropertyName("publicKey")]
    public string PublicKey { get; set; }
    [JsonPropertyName("containerName")]
    public string ContainerName { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("certThumb")]
    public string CertThumb { get; set; }
    [JsonPropertyName("installStatus")]
    public bool InstallStatus { get; set; }
    [JsonPropertyName("errorText")]
    public string ErrorText { get; set; }
}
