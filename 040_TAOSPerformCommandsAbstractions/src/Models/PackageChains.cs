/*
 * Same JSON shape as PackageChainDTO: a PackageChainIds array of Guids.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class PackageChains
{
    [JsonPropertyName("PackageChainIds")]
    public IEnumerable<Guid> PackageChainIds { get; set; }
}
