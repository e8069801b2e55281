using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Hash.HashData;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("hashObjectKey")]
    public Guid HashObjectKey { get; set; }
    [StreamConverter]
    [JsonPropertyName("data")]
    public Stream Data { get; set; }
    public void Dispose() => Data?.Dispose();
}

public class OutputDto
{
    [JsonPropertyName("result")]
    public bool Result { get; set; }
}
