/*
 * XAdES signing request: the content as an owned Stream under contentToSignB64, a non-nullable
 * certThumb string and an optional blockId.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Sign.SignXades;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    /// <summary>
    /// The property name drops the B64 suffix that the JSON key carries.
    /// </summary>
    [JsonPropertyName("contentToSignB64")]
    [StreamConverter]
    public Stream ContentToSign { get; set; }

    [JsonPropertyName("certThumb")]
    public string CertThumb { get; set; }
    
    [JsonPropertyName("blockId")]
    public string? BlockId { get; set; }
    
    /// <summary>
    /// Closes ContentToSign if it is set; the string fields need no cleanup.
    /// </summary>
    public void Dispose()
    {
        ContentToSign?.Dispose();
    }
}
