/*
 * XML signing request: the content as an owned Stream plus optional cert_thumb and authorityGuid
 * strings.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.SignXml;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("contentB64")]
    [StreamConverter]
    public Stream ContentB64 { get; set; }

    /// <summary>
    /// The JSON keys here mix snake case (cert_thumb) and camel case (authorityGuid), so each key
    /// is sent exactly as written.
    /// </summary>
    [JsonPropertyName("cert_thumb")]
    public string? CertThumb { get; set; }

    [JsonPropertyName("authorityGuid")]
    public string? AuthorityGuid { get; set; }
    
    public void Dispose()
    {
        ContentB64?.Dispose();
    }
}
