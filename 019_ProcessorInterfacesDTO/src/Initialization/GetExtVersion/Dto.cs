using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Initialization.GetExtVersion;

public class InputDto : MinimalInputUniversalObjectDto
{
}

public class OutputDto
{
    [JsonPropertyName("result")]
    public string Result { get; set; }
}
