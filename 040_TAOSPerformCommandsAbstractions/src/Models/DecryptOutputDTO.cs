/*
 * Decryption result that IRequestClient.SendDecryptionPayloadResult sends; like DecryptInputDTO it
 * carries the chain and session ids, alongside DecryptPackageOut items.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptOutputDTO
{
    [JsonPropertyName("PackageChainId")]
    public Guid PackageChainId { get; set; }
    [JsonPropertyName("SessionId")]
    public string SessionId { get; set; }
    [JsonPropertyName("DecryptedPackages")]
    public IEnumerable<DecryptPackageOut> DecryptedPackages { get; set; }
}
