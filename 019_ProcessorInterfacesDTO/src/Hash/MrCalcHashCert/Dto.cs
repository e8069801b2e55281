using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Hash.MrCalcHashCert;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("content")]
    public Stream Content { get; set; }
    [JsonPropertyName("cert")]
    public string Cert { get; set; }
    [JsonPropertyName("cert_thumb")]
    public string CertThumb { get; set; }
    public void Dispose() => Content?.Dispose();
}

public class OutputDto
{
    [JsonPropertyName("hash_content")]
    public string HashContent { get; set; }
}
