using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Processor.Interfaces.DTO.Decrypt.DecryptSoap;

public class InputDto : DecryptInputDto
{
    [JsonPropertyName("publicKeysArrayBase64")]
    public List<string> PublicKeysArrayBase64 { get; set; }
    [JsonPropertyName("publicKeysArrayThumb")]
    public List<string> PublicKeysArrayThumb { get; set; }
}

public class OutputDto : DecryptOutputDto
{
}
