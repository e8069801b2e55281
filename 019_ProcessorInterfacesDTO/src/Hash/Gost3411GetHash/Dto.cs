using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Hash.Gost3411GetHash;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("data")]
    public string Data { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("hash")]
    public string Hash { get; set; }
}
