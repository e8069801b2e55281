/*
 * Signing job that IRequestClient.GetSignInput returns and ISignPayloadProcessor.ProcessPayload
 * consumes; SessionId corresponds to the sessionId parameter of
 * ISignPackageProcessor.ProcessPackage.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Abstractions.Models;

public class SignInputDTO
{
    [JsonPropertyName("PackageChainId")]
    public Guid PackageChainId { get; set; }
    [JsonPropertyName("SessionId")]
    public string SessionId { get; set; }
    [JsonPropertyName("PackagesForSign")]
    public IEnumerable<SignPackage> PackagesForSign { get; set; }
}
