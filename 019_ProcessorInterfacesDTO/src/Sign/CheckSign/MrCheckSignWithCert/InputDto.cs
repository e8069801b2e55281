/*
 * Request for a signature check that can carry public keys: the content as an owned Stream, the
 * signature as a string, plus lists of key thumbprints and Base64 key bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSignWithCert;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("sgn_content")]
    public string SignContent { get; set; }

    [JsonPropertyName("content")]
    [StreamConverter]
    public Stream Content { get; set; }
    
    /// <summary>
    /// Stays null when the key is absent from the JSON, while [] gives an empty list; the Base64
    /// list below behaves the same way.
    /// </summary>
    [JsonPropertyName("publicKeysArrayThumb")]
    public List<string>? PublicKeysArrayThumb { get; set; }
    
    [JsonPropertyName("publicKeysArrayBase64")]
    public List<string>? PublicKeysArrayBase64 { get; set; }

    /// <summary>
    /// Closes Content if it is set; the string lists need no cleanup.
    /// </summary>
    public void Dispose()
    {
        Content?.Dispose();
    }
}
