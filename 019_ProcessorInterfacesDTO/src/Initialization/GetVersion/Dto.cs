using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Initialization.GetVersion;

public class InputDto : MinimalInputUniversalObjectDto
{
}

public class OutputDto
{
    [JsonPropertyName("version")]
    public string Version { get; set; }
}
