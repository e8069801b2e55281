using System.Text.Json.Serialization;
using System;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Hash.GetHashObjectByHash;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("hashAlgorithm")]
    public string HashAlgorithm { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("hashObjectKey")]
    public Guid HashObjectKey { get; set; }
}
