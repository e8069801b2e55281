using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.CertOperation.MrGetCertificate;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("thumbPrint")]
    public string ThumbPrint { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("certContentInB64")]
    public string CertContentInB64 { get; set; }
}
