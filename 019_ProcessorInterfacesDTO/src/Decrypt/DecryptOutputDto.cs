using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Decrypt;

public class DecryptInputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("content")]
    public Stream Content { get; set; }
    public void Dispose() => Content?.Dispose();
}

public class DecryptOutputDto : IDisposable
{
    [StreamConverter]
    [JsonPropertyName("dec_content")]
    public Stream DecContent { get; set; }
    public void Dispose() => DecContent?.Dispose();
}
