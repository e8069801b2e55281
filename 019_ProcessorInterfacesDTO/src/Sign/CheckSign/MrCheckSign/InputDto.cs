/*
 * Request body for a signature check: the content comes in as a Stream through StreamConverter,
 * and the signature as the plain string sgn_content.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSign;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("content")]
    [StreamConverter]
    public Stream Content { get; set; }

    [JsonPropertyName("sgn_content")]
    public string SignContent { get; set; }

    /// <summary>
    /// Closes the content stream that this DTO owns; a null Content is skipped.
    /// </summary>
    public void Dispose()
    {
        Content?.Dispose();
    }
}
