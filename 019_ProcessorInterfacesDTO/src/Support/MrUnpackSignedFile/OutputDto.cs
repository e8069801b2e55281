/*
 * Unpacked data returned as an owned Stream; whoever ends up holding the DTO disposes it, which
 * closes that stream.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Support.MrUnpackSignedFile;

public class OutputDto : IDisposable
{
    [JsonPropertyName("unpack_data")]
    [StreamConverter]
    public Stream UnpackData { get; set; }
    public void Dispose()
    {
        UnpackData?.Dispose();
    }
}
