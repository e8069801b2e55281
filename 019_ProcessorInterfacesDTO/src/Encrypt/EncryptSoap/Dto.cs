using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Processor.Interfaces.DTO.Encrypt.EncryptSoap;

public class InputDto : EncryptInputDto
{
    [JsonPropertyName("publicKeysArrayBase64Sender")]
    public List<string> PublicKeysArrayBase64Sender { get; set; }
    [JsonPropertyName("publicKeysArrayThumbSender")]
    public List<string> PublicKeysArrayThumbSender { get; set; }
}

public class OutputDto : EncryptOutputDto
{
}
