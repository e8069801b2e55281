using System.Text.Json.Serialization;
using System;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Hash.GetHashTyped;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("hashObjectKey")]
    public Guid HashObjectKey { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("hash")]
    public string Hash { get; set; }
}
