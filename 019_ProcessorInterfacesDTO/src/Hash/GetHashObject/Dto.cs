using System.Text.Json.Serialization;
using System;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Hash.GetHashObject;

public class InputDto : MinimalInputUniversalObjectDto
{
}

public class OutputDto
{
    [JsonPropertyName("hashObjectKey")]
    public Guid HashObjectKey { get; set; }
}
