/*
 * Request that passes encrypted content as an owned Stream to get its recipients; Dispose closes
 * that stream.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.Support.GetRecipientInfo;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [JsonPropertyName("base64encryptedContent")]
    [StreamConverter]
    public Stream Base64EncryptedContent { get; set; }

    /// <summary>
    /// Read the stream before disposing, because Dispose closes it.
    /// </summary>
    public void Dispose()
    {
        Base64EncryptedContent?.Dispose();
    }
}
