using System.Text.Json.Serialization;
using System;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Hash.ReleaseHash;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("hashObjectKey")]
    public Guid HashObjectKey { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("result")]
    public bool Result { get; set; }
}
