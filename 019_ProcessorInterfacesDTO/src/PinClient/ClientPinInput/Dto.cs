using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.PinClient.ClientPinInput;

/// <summary>The PIN prompt sent to the client over the socket (camel case).</summary>
public class InputDto
{
    public int InputTryLeft { get; set; }
    public uint MaxPinLen { get; set; }
    public int MaxTryCount { get; set; }
    public bool WrongLastInput { get; set; }
}

/// <summary>The client's answer to the PIN prompt.</summary>
public class OutputDto
{
    [JsonPropertyName("pinResponse")]
    public string PinResponse { get; set; }
    [JsonPropertyName("userCancelled")]
    public bool UserCancelled { get; set; }
}

public class OperationCancelledDto
{
    public string Response { get; set; }
}
