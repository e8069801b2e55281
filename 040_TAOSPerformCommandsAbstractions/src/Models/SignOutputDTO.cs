/*
 * Signing result that IRequestClient.SendSignPayloadResult sends, and which the server answers
 * with a PackageSignResultDTO; SignedPackages holds SignPackageOut items.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignOutputDTO
{
    [JsonPropertyName("PackageChainId")]
    public Guid PackageChainId { get; set; }
    [JsonPropertyName("SessionId")]
    public string SessionId { get; set; }
    [JsonPropertyName("SignedPackages")]
    public IEnumerable<SignPackageOut> SignedPackages { get; set; }
}
