/*
 * Outcome of the delete, returned as a single result string.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Storage.DeleteContainerFromCsp;

public class OutputDto
{
    [JsonPropertyName("result")]
    public string Result { get; set; }
}
