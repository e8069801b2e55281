/*
 * Result type of both ISignPayloadProcessor.ProcessPayload and
 * IRequestClient.SendSignPayloadResult; it holds PackageSignResult entries for one chain.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class PackageSignResultDTO
{
    [JsonPropertyName("PackageChainId")]
    public Guid PackageChainId { get; set; }
    [JsonPropertyName("PackageSignResults")]
    public IEnumerable<PackageSignResult> PackageSignResults { get; set; }
}
