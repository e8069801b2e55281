/*
 * One package of a DecryptInputDTO, the unit that IDecryptPackageProcessor.ProcessPackage handles.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptPackage
{
    [JsonPropertyName("PackageId")]
    public Guid PackageId { get; set; }
    /// <summary>
    /// The JSON key is Images, while the property is ImagesForDecrypt.
    /// </summary>
    [JsonPropertyName("Images")]
    public IEnumerable<DecryptImage> ImagesForDecrypt { get; set; }
}
