/*
 * Base signing result that holds the signature as an owned Stream and closes it on Dispose;
 * several OutputDto types inherit it unchanged.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.Common;

public class SignResultDto : IDisposable
{
    [JsonPropertyName("sign_content")]
    [StreamConverter]
    public Stream SignContent { get; set; }

    public void Dispose()
    {
        SignContent?.Dispose();
    }
}
