/*
 * One image to decrypt inside a DecryptPackage; it carries both inline Image text and an
 * ImageFileId reference.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptImage
{
    [JsonPropertyName("Id")]
    public Guid Id { get; set; }
    [JsonPropertyName("Image")]
    public string Image { get; set; }
    [JsonPropertyName("ImageFileId")]
    public string ImageFileId { get; set; }
    /// <summary>
    /// Converted with JsonStringEnumMemberConverter, while DecryptImageOut uses
    /// JsonStringEnumConverter for the same enum.
    /// </summary>
    [JsonPropertyName("DecryptType")]
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public DecryptType DecryptType { get; set; }
}
