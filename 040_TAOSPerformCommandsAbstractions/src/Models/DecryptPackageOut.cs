/*
 * Result type of IDecryptPackageProcessor.ProcessPackage; it groups DecryptImageOut items under
 * the key DecryptedImages by PackageId.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptPackageOut
{
    [JsonPropertyName("PackageId")]
    public Guid PackageId { get; set; }
    [JsonPropertyName("DecryptedImages")]
    public IEnumerable<DecryptImageOut> DecryptedImages { get; set; }
}
