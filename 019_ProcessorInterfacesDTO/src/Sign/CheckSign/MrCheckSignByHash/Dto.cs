using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Sign.Common;

namespace Processor.Interfaces.DTO.Sign.CheckSign.MrCheckSignByHash;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("hash_content")]
    public string HashContent { get; set; }
    [JsonPropertyName("sign_content")]
    public string SignContent { get; set; }
}

public class OutputDto : CheckSignBaseDto
{
    public static OutputDto Convert(CheckSignBaseDto dto)
    {
        return new OutputDto
        {
            IsSignOk = dto.IsSignOk,
            SignsCount = dto.SignsCount,
            SignsInfo = dto.SignsInfo
        };
    }

}
