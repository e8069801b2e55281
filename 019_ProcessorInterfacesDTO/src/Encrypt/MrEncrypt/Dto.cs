using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.Enums;

namespace Processor.Interfaces.DTO.Encrypt.MrEncrypt;

public class InputDto : EncryptInputDto
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("encodingType")]
    public EncodingType EncodingType { get; set; }
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("cryptoAlgorithmType")]
    public CryptoAlgorithmType CryptoAlgorithmType { get; set; }
}

public class OutputDto : EncryptOutputDto
{
}
