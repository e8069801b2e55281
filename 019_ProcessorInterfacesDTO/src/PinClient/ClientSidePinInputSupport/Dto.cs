using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.PinClient.ClientSidePinInputSupport;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("clientPinInputSupported")]
    public bool ClientPinInputSupported { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("textResponse")]
    public string TextResponse { get; set; }
}
