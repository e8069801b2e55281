using System.Text.Json.Serialization;
using System.Collections.Generic;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.CertOperation.Common;

namespace Processor.Interfaces.DTO.CertOperation.GetUninstalledTokenCertificates;

public class InputDto : MinimalInputUniversalObjectDto
{
}

public class OutputDto
{
    [JsonPropertyName("certificates")]
    public List<TokenCertDesc> Certificates { get; set; }
}

/// <summary>A certificate found on a token, with the key container it sits in.</summary>
public class TokenCertDesc : CertDescExt
{
    [JsonPropertyName("containerName")]
    public string ContainerName { get; set; }
}
