/*
 * Signing result: the signature as an owned Stream under base64Signature, plus the sender public
 * key as a string. Dispose closes only the stream.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.SignData;

public class OutputDto : IDisposable
{
    [JsonPropertyName("base64Signature")]
    [StreamConverter]
    public Stream Base64Signature { get; set; }

    [JsonPropertyName("base64SenderPublicKey")]
    public string Base64SenderPublicKey { get; set; }

    public void Dispose()
    {
        Base64Signature?.Dispose();
    }
}
