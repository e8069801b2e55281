using System.Text.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Encrypt;

/// <summary>Content to encrypt and the recipients' certificates (base64 bodies or thumbprints).</summary>
public class EncryptInputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("content")]
    public Stream Content { get; set; }
    [JsonPropertyName("publicKeysArrayBase64")]
    public List<string> PublicKeysArrayBase64 { get; set; }
    [JsonPropertyName("publicKeysArrayThumb")]
    public List<string> PublicKeysArrayThumb { get; set; }
    public void Dispose() => Content?.Dispose();
}

public class EncryptOutputDto : IDisposable
{
    [StreamConverter]
    [JsonPropertyName("enc_content")]
    public Stream EncContent { get; set; }
    public void Dispose() => EncContent?.Dispose();
}
