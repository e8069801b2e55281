/*
 * Hash-signing request. Unlike the other signing inputs, its content is a plain string rather than
 * a Stream, so the DTO owns nothing and does not implement IDisposable.
 */
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Sign.Common;

namespace Processor.Interfaces.DTO.Sign.MrSignByHash;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("cert_thumb")]
    public string? CertThumb { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("sign_format")]
    public SignFormat SignFormat { get; set; }
}
