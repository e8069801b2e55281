/*
 * Request to sign data given as a Stream under base64content; it names the signer certificate by
 * thumbprint and, optionally, by serial number.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.SignData;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("base64content")]
    [StreamConverter]
    public Stream Base64Content { get; set; }

    [JsonPropertyName("signerCertificateSerialNumber")]
    public string? SignerCertificateSerialNumber { get; set; }

    [JsonPropertyName("signerCertificateThumbprint")]
    public string SignerCertificateThumbprint { get; set; }

    /// <summary>
    /// Closes only Base64Content, the single owned resource; a null stream is skipped.
    /// </summary>
    public void Dispose()
    {
        Base64Content?.Dispose();
    }
}
