/*
 * Version reply: a name and three ulong parts, each of which is 0 when its key is absent.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Support.GetCspVersion;

public class OutputDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("major")]
    public ulong Major { get; set; }

    [JsonPropertyName("minor")]
    public ulong Minor { get; set; }

    [JsonPropertyName("build")]
    public ulong Build { get; set; }
}
