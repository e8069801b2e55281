/*
 * Signing outcome for one package inside a PackageSignResultDTO.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class PackageSignResult
{
    [JsonPropertyName("PackageId")]
    public Guid PackageId { get; set; }
    /// <summary>
    /// Written as the name Signed or WaitingForAdditionalSign, not as 0 or 1.
    /// </summary>
    [JsonPropertyName("SignStatus")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SignStatus SignStatus { get; set; }
}
