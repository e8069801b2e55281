using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Decrypt.DecryptData;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("base64EncryptedContent")]
    public Stream Base64EncryptedContent { get; set; }
    [JsonPropertyName("base64SessionKey")]
    public string Base64SessionKey { get; set; }
    [JsonPropertyName("base64InitializationVector")]
    public string Base64InitializationVector { get; set; }
    [JsonPropertyName("recipientCertificateThumbprint")]
    public string RecipientCertificateThumbprint { get; set; }
    [JsonPropertyName("senderCertificateThumbprint")]
    public string SenderCertificateThumbprint { get; set; }
    [JsonPropertyName("senderCertificateData")]
    public string SenderCertificateData { get; set; }
    public void Dispose() => Base64EncryptedContent?.Dispose();
}

public class OutputDto : IDisposable
{
    [StreamConverter]
    [JsonPropertyName("decryptedData")]
    public Stream DecryptedData { get; set; }
    public void Dispose() => DecryptedData?.Dispose();
}
