using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Encrypt.EncryptData;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("base64Content")]
    public Stream Base64Content { get; set; }
    [JsonPropertyName("recipientCertificateThumbprint")]
    public string RecipientCertificateThumbprint { get; set; }
    [JsonPropertyName("recipientCertificateSerialNumber")]
    public string RecipientCertificateSerialNumber { get; set; }
    [JsonPropertyName("base64ConRecipientCertificateData")]
    public string Base64ConRecipientCertificateData { get; set; }
    [JsonPropertyName("senderCertificateThumbprint")]
    public string SenderCertificateThumbprint { get; set; }
    [JsonPropertyName("senderCertificateSerialNumber")]
    public string SenderCertificateSerialNumber { get; set; }
    public void Dispose() => Base64Content?.Dispose();
}

public class OutputDto : IDisposable
{
    [StreamConverter]
    [JsonPropertyName("base64EncryptedData")]
    public Stream Base64EncryptedData { get; set; }
    [JsonPropertyName("base64SessionKey")]
    public string Base64SessionKey { get; set; }
    [JsonPropertyName("base64InitializationVector")]
    public string Base64InitializationVector { get; set; }
    public void Dispose() => Base64EncryptedData?.Dispose();
}
