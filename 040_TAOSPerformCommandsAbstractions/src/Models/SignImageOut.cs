/*
 * Signing result for one image, returned inside a SignPackageOut; Signature and SignatureSign each
 * have a matching file-id field.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignImageOut
{
    /// <summary>
    /// Serialized under the key ImageId, while SignImage uses Id for its Guid.
    /// </summary>
    [JsonPropertyName("ImageId")]
    public Guid Id { get; set; }
    [JsonPropertyName("Signature")]
    public string Signature { get; set; }
    [JsonPropertyName("SignatureFileId")]
    public string SignatureFileId { get; set; }
    [JsonPropertyName("SignatureSign")]
    public string SignatureSign { get; set; }
    [JsonPropertyName("SignatureSignFileId")]
    public string SignatureSignFileId { get; set; }
    [JsonPropertyName("SignType")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SignType SignType { get; set; }
}
