/*
 * Request to list storages; besides the base fields, it carries only an integer localCspType.
 */
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Storage.GetStoragesInfo;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("localCspType")]
    public int LocalCspType { get; set; }
}
