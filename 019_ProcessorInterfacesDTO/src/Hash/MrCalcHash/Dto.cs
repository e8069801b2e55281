using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Hash.MrCalcHash;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("content")]
    public Stream Content { get; set; }
    public void Dispose() => Content?.Dispose();
}

public class OutputDto
{
    [JsonPropertyName("hash_content")]
    public string HashContent { get; set; }
}
