/*
 * Signing request: the content as an owned Stream, an optional cert_thumb string and the requested
 * SignFormat.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Sign.Common;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.MrSign;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("content")]
    [StreamConverter]
    public Stream Content { get; set; }

    [JsonPropertyName("cert_thumb")]
    public string? CertThumb { get; set; }

    /// <summary>
    /// JsonStringEnumConverter reads and writes the enum by member name; if sign_format is absent,
    /// the value stays default(SignFormat).
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("sign_format")]
    public SignFormat SignFormat { get; set; }

    public void Dispose()
    {
        Content?.Dispose();
    }
}
