/*
 * Recipients as pairs of serialNumber and issuer strings; Recipients is null if its key is absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Support.GetRecipientInfo;

public class OutputDto
{
    [JsonPropertyName("recipients")]
    public List<RecipientInfo> Recipients { get; set; }
}

public class RecipientInfo
{
    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }

    [JsonPropertyName("issuer")]
    public string Issuer { get; set; }
}
