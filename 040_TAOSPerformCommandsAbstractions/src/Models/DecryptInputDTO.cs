/*
 * Decryption job that IRequestClient.GetDecryptInput returns and
 * IDecryptPayloadProcessor.ProcessPayload consumes; SessionId and CertificateThumbprint correspond
 * by name to the sessionId and certThumbprint parameters of
 * IDecryptPackageProcessor.ProcessPackage.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptInputDTO
{
    [JsonPropertyName("PackageChainId")]
    public Guid PackageChainId { get; set; }
    [JsonPropertyName("SessionId")]
    public string SessionId { get; set; }
    [JsonPropertyName("CertificateThumbprint")]
    public string CertificateThumbprint { get; set; }
    [JsonPropertyName("PackagesForDecrypt")]
    public IEnumerable<DecryptPackage> PackagesForDecrypt { get; set; }
}
