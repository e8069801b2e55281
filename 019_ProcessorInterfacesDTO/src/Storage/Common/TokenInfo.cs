/*
 * Token descriptions keyed by slotId: a basic TokenInfo with algorithm support flags, and
 * TokenInfoExtended, which the FindCerInToken and GetStoragesInfo DTOs carry.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Storage.Common;

public class TokenInfo
{
    /// <summary>
    /// This is a ulong, so a negative or fractional JSON number fails deserialization.
    /// </summary>
    [JsonPropertyName("slotId")]
    public ulong SlotId { get; set; }

    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }

    [JsonPropertyName("model")]
    public string Model { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("supportAlgorithm")]
    public TokenSupportAlgorithm SupportAlgorithm { get; set; }
}

public class TokenInfoExtended
{
    [JsonPropertyName("slotId")]
    public ulong SlotId { get; set; }

    /// <summary>
    /// This is a uint, so values outside 0 to 4294967295 fail deserialization.
    /// </summary>
    [JsonPropertyName("tokenType")]
    public uint TokenType { get; set; }

    [JsonPropertyName("formatType")]
    public string FormatType { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; } 

    [JsonPropertyName("errorMessage")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Defaults to true, so a payload that omits isSupportToEnrol reads as supported; only an
    /// explicit false clears it.
    /// </summary>
    [JsonPropertyName("isSupportToEnrol")]
    public bool IsSupportToEnrol { get; set; } = true;
}

/// <summary>
/// Two independent algorithm flags; each one is false when its key is missing.
/// </summary>
public class TokenSupportAlgorithm
{
    [JsonPropertyName("magma")]
    public bool Magma { get; set; }

    [JsonPropertyName("kuznechick")]
    public bool Kuznechick { get; set; }
}
