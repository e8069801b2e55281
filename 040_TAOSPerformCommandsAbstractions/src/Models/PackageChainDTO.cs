/*
 * Pending chain ids that IRequestClient.GetPendingPackageChains returns, as a Guid array.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class PackageChainDTO
{
    [JsonPropertyName("PackageChainIds")]
    public IEnumerable<Guid> PackageChainIds { get; set; }
}
