/*
 * Result type of ISignPackageProcessor.ProcessPackage; it groups SignImageOut items under the
 * package's PackageId.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignPackageOut
{
    [JsonPropertyName("PackageId")]
    public Guid PackageId { get; set; }
    [JsonPropertyName("SignedImages")]
    public IEnumerable<SignImageOut> SignedImages { get; set; }
}
