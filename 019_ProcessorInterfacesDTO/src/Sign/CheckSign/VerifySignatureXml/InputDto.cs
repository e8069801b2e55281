/*
 * Request for the VerifySignatureXml check; the signed content arrives as one owned Stream under
 * contentB64.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureXml;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("contentB64")]
    [StreamConverter]
    public Stream ContentB64 { get; set; }

    /// <summary>
    /// Disposing the DTO closes that stream, so read the stream before disposal.
    /// </summary>
    public void Dispose()
    {
        ContentB64?.Dispose();
    }
}
