/*
 * Diagnostic request: optional certificates to check, a checkCp flag and localCspType.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Support.TestMethod;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("base64Certs")]
    public List<CertDescription>? Base64Certs { get; set; }

    [JsonPropertyName("checkCp")]
    public bool CheckCp { get; set; }

    /// <summary>
    /// This is a string, unlike the integer localCspType of the storage requests, so a bare JSON
    /// number does not bind here.
    /// </summary>
    [JsonPropertyName("localCspType")]
    public string? LocalCspType { get; set; }
}
