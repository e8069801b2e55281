using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Decrypt.MrDecrypt;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("enc_content")]
    public Stream EncContent { get; set; }
    [JsonPropertyName("cert_thumb")]
    public string CertThumb { get; set; }
    public void Dispose() => EncContent?.Dispose();
}

public class OutputDto : DecryptOutputDto
{
}
