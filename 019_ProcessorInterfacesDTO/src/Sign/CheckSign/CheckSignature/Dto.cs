using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.CheckSign.CheckSignature;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("base64Content")]
    public Stream Base64Content { get; set; }
    [JsonPropertyName("base64Signature")]
    public string Base64Signature { get; set; }
    [JsonPropertyName("signerCertificateThumbprint")]
    public string SignerCertificateThumbprint { get; set; }
    public void Dispose() => Base64Content?.Dispose();
}

public class OutputDto
{
    [JsonPropertyName("correct")]
    public bool Correct { get; set; }
}
