/*
 * One package of a SignInputDTO, handled by ISignPackageProcessor.ProcessPackage, with its
 * certificates and images to sign.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignPackage
{
    [JsonPropertyName("PackageId")]
    public Guid PackageId { get; set; }
    [JsonPropertyName("Certificates")]
    public IEnumerable<CertificateDTO> Certificates { get; set; }
    /// <summary>
    /// The JSON key is Images, while the property is ImagesForSign.
    /// </summary>
    [JsonPropertyName("Images")]
    public IEnumerable<SignImage> ImagesForSign { get; set; }
}
