/*
 * Request to delete a named container, with localCspType as an integer that is 0 when the key is
 * absent.
 */
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Storage.DeleteContainerFromCsp;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("localCspType")]
    public int LocalCspType { get; set; }

    [JsonPropertyName("containerName")]
    public string ContainerName { get; set; }
}
