/*
 * Request for the VerifySignatureAttachedPkcs7 check: the content and the signature both arrive as
 * Streams through StreamConverter, and the DTO owns both.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureAttachedPkcs7;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("contentB64")]
    [StreamConverter]
    public Stream? ContentB64 { get; set; }

    [JsonPropertyName("signContentB64")]
    [StreamConverter]
    public Stream SignContentB64 { get; set; }

    /// <summary>
    /// Disposes each of the two streams only if it is set, so a missing contentB64 causes no error.
    /// </summary>
    public void Dispose()
    {
        ContentB64?.Dispose();
        SignContentB64?.Dispose();
    }
}
