using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

/// <summary>
/// Error report sent to the API. Ids are strings, so a chain-level error can leave PackageId null.
/// </summary>
public class PerformErrorDTO
{
    /// <summary>
    /// Идентификатор пакета.
    /// </summary>
    [JsonPropertyName("PackageId")]
    public string PackageId { get; set; }

    /// <summary>
    /// Описание ошибки.
    /// </summary>
    [JsonPropertyName("ErrorMessage")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Идентификатор цепочки пакетов.
    /// </summary>
    [JsonPropertyName("PackageChainId")]
    public string PackageChainId { get; set; }
}
