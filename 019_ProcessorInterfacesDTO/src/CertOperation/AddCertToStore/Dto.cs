using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.CertOperation.AddCertToStore;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("content")]
    public string Content { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("result")]
    public bool Result { get; set; }
}
