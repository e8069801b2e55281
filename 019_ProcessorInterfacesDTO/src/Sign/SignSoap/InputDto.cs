/*
 * SOAP signing request: the message as an owned Stream plus an optional xml_signers string.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.SignSoap;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("contentB64")]
    [StreamConverter]
    public Stream ContentB64 { get; set; }
    
    /// <summary>
    /// This is a string, while XmlSignerInfo uses the same key for a list of XmlSigner objects.
    /// </summary>
    [JsonPropertyName("xml_signers")]
    public string? XmlSigners { get; set; }
    
    public void Dispose()
    {
        ContentB64?.Dispose();
    }
}
