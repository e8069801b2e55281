using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.CertOperation.GetCertificateType;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("cert")]
    public string Cert { get; set; }
}

/// <summary>1 for a GOST R 34.11-2012 256-bit hash, 2 for 512-bit, 0 for any other.</summary>
public class OutputDto
{
    [JsonPropertyName("type")]
    public int Type { get; set; }
}
