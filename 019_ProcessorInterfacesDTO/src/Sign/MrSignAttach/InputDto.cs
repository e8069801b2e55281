/*
 * Request for attached signing: the content as an owned Stream and an optional cert_thumb. Unlike
 * MrSign, it has no sign_format.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.MrSignAttach;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("content")]
    [StreamConverter]
    public Stream Content { get; set; }

    [JsonPropertyName("cert_thumb")]
    public string? CertThumb { get; set; }

    /// <summary>
    /// Content can't be used after this call.
    /// </summary>
    public void Dispose()
    {
        Content?.Dispose();
    }
}
