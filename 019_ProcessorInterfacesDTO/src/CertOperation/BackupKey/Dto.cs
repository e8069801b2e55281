using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.CertOperation.BackupKey;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("containerNameBase64")]
    public string ContainerNameBase64 { get; set; }
    [JsonPropertyName("localCspType")]
    public int LocalCspType { get; set; }
    [JsonPropertyName("senderPwd")]
    public string SenderPwd { get; set; }
    [JsonPropertyName("responderPwd")]
    public string ResponderPwd { get; set; }
    [JsonPropertyName("backupCount")]
    public int BackupCount { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("callbackResult")]
    public string CallbackResult { get; set; }
}
