/*
 * Decrypted image returned inside a DecryptPackageOut.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class DecryptImageOut
{
    /// <summary>
    /// Serialized under the key ImageId, while the input DecryptImage uses Id for its Guid.
    /// </summary>
    [JsonPropertyName("ImageId")]
    public Guid Id { get; set; }
    [JsonPropertyName("Image")]
    public string Image { get; set; }
    [JsonPropertyName("ImageFileId")]
    public string ImageFileId { get; set; }
    [JsonPropertyName("DecryptType")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public DecryptType DecryptType { get; set; }
}
