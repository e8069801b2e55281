/*
 * JSON wrapper that holds a single ImageFileId string.
 */
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class ImageFileDTO
{
    [JsonPropertyName("ImageFileId")]
    public string ImageFileId { get; set; }
}
