/*
 * Numeric result; the JSON key is result, even though the property is named Number.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Token.TokenInitialize;

public class OutputDto
{
    [JsonPropertyName("result")]
    public int Number { get; set; }
}
