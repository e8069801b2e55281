/*
 * Request to unpack signed data passed as an owned Stream under sgn_data.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Support.MrUnpackSignedFile;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("sgn_data")]
    [StreamConverter]
    public Stream SignData { get; set; }

    /// <summary>
    /// Closes SignData, so read it before disposing.
    /// </summary>
    public void Dispose()
    {
        SignData?.Dispose();
    }
}
