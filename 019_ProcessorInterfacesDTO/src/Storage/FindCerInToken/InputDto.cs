/*
 * Identifies the token to search through a TokenInfoExtended under tokenInfo; it is null if the
 * key is absent.
 */
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.Storage.FindCerInToken;

public class InputDto : MinimalInputUniversalObjectDto
{
    [System.Text.Json.Serialization.JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }
}
