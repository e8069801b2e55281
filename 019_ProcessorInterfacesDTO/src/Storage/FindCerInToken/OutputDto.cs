/*
 * Search outcome, returned as one result string.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Storage.FindCerInToken;

public class OutputDto
{
    [JsonPropertyName("result")]
    public string Result { get; set; }
}
