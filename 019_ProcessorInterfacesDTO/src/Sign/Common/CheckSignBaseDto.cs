/*
 * Shared result of the signature checks. SignsCount is set on its own, and nothing here keeps it
 * equal to SignsInfo.Count.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Sign.Common;

public class CheckSignBaseDto
{
    [JsonPropertyName("sgnsCount")]
    public int SignsCount { get; set; }

    [JsonPropertyName("isSignOK")]
    public bool IsSignOk { get; set; }

    [JsonPropertyName("sgnsInfo")]
    public List<Signs> SignsInfo { get; set; }
}
