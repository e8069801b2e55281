/*
 * One item to sign inside a SignPackage, where SignType selects the kind of signing.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignImage
{
    [JsonPropertyName("Id")]
    public Guid Id { get; set; }
    [JsonPropertyName("SignType")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SignType SignType { get; set; }
    [JsonPropertyName("Image")]
    public string Image { get; set; }
    [JsonPropertyName("ImageFileId")]
    public string ImageFileId { get; set; }
    /// <summary>
    /// Serialized as a JSON object whose property names are the dictionary keys.
    /// </summary>
    [JsonPropertyName("TypedHashes")]
    public Dictionary<string, string> TypedHashes { get; set; }
}
